/*
 * Contract for anything that can produce Revit ribbon item data.
 */
using Autodesk.Revit.UI;

namespace Zenvavan.RevitRibbonUtility.Button
{
    public interface IButtonData
    {
        RibbonItemData GetData();
    }
}
