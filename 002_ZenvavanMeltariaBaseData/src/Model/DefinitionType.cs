/*
 * Definition kinds; INVALID is -1, so TXT takes the zero value.
 */
namespace Zenvavan.Meltaria.Base.Data.Model {
  public enum DefinitionType {
    INVALID = -1,
    TXT,
    BYTE,
    BusbarType,
    AxisToConductor
  }
}
