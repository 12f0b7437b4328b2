/*
 * Entity for a parameter definition, linking a built-in parameter number and a definition kind to
 * its parameters.
 */
namespace Zenvavan.Meltaria.Base.Data {
  using System.Collections.Generic;

  using Zenvavan.Meltaria.Base.Data.Model;

  public class Definition {
    public int Id { get; set; }

    public int BuiltInParameter { get; set; }

    /// <summary>
    /// Defaults to TXT, since zero is that member's value.
    /// </summary>
    public DefinitionType DefinitionType { get; set; } = 0;

    public ICollection<Parameter> Parameters { get; private set; }
  }
}
