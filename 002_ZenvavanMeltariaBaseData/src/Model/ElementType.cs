/*
 * Element kinds; Rfa is zero and so is the default.
 */
namespace Zenvavan.Meltaria.Base.Data.Model {
  public enum ElementType {
    Rfa,
    Rte
  }
}
