/*
 * Storage kinds that select which Parameter value field Set and Get use.
 */
namespace Zenvavan.Meltaria.Base.Data.Model {
  public enum StorageType {
    None = 0,
    Integer = 1,
    Double = 2,
    String = 3,
    ElementId = 4,
    Byte = 5
  }
}
