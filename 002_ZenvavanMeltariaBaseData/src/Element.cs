/*
 * Entity for a stored element that hosts parameters; each Parameter points back here through its
 * HostedElement foreign key.
 */
namespace Zenvavan.Meltaria.Base.Data {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel.DataAnnotations.Schema;

  using Zenvavan.Meltaria.Base.Data.Model;

  public class Element {
    public int Id { get; set; }

    public ElementType ElementType { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Each new instance gets a random GUID string, and the private setter stops code outside the
    /// class from replacing it.
    /// </summary>
    public string Guid { get; private set; } = System.Guid.NewGuid().ToString();

    public string Description { get; set; }

    public DateTime Timestamp { get; set; }

    [InverseProperty(nameof(Parameter.HostedElement))]
    public ICollection<Parameter> HostedParameters { get; set; }
  }
}
