/*
 * Entity for one typed value that an element holds under a definition, with both links being
 * required foreign keys. StorageType chooses the field that holds the value. Each Set overload
 * writes only when the storage kind accepts that input and does nothing otherwise. Get returns the
 * matching field boxed, or null. StorageType must therefore be set before any Set call.
 */
namespace Zenvavan.Meltaria.Base.Data {
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;

  using Zenvavan.Meltaria.Base.Data.Model;

  // ReSharper disable once ClassNeverInstantiated.Global
  public class Parameter {
    public int Id { get; set; }

    public StorageType StorageType { get; set; } = StorageType.None;

    public string AsString { get; set; }

    public int HostedElementId { get; set; }

    [Required]
    [ForeignKey(nameof(HostedElementId))]
    public Element HostedElement { get; set; }

    public int DefinitionId { get; set; }

    [Required]
    [ForeignKey(nameof(DefinitionId))]
    public Definition Definition { get; set; }

    public double AsDouble { get; private set; }

    public int AsInteger { get; private set; }

    public byte[] AsByte { get; private set; }

    public void Set(double value) {
      if (this.StorageType == StorageType.Double) {
        this.AsDouble = value;
      }
    }

    /// <summary>
    /// An int fits both Integer and ElementId, which are kept in AsInteger, and is widened for
    /// Double; for example, Set(3) on a Double parameter stores 3.0.
    /// </summary>
    public void Set(int value) {
      if (this.StorageType == StorageType.Integer) {
        this.AsInteger = value;
      } else if (this.StorageType == StorageType.Double) {
        this.AsDouble = value;
      } else if (this.StorageType == StorageType.ElementId) {
        this.AsInteger = value;
      }
    }

    public void Set(bool value) {
      if (this.StorageType == StorageType.Integer) {
        // A boolean is stored as 1 or 0, and only for Integer storage.
        this.AsInteger = value ? 1 : 0;
      }
    }

    public void Set(string value) {
      if (this.StorageType == StorageType.String) {
        this.AsString = value;
      }
    }

    public void Set(byte[] value) {
      if (this.StorageType == StorageType.Byte) {
        this.AsByte = value;
      }
    }

    /// <summary>
    /// ElementId values come back as the int in AsInteger, and None or any unmatched kind returns
    /// null.
    /// </summary>
    public object? Get() {
      return this.StorageType switch {
             StorageType.Integer   => this.AsInteger,
             StorageType.Double    => this.AsDouble,
             StorageType.ElementId => this.AsInteger,
             StorageType.String    => this.AsString,
             StorageType.Byte      => this.AsByte,
             _ => null,
      };
    }
  }
}
