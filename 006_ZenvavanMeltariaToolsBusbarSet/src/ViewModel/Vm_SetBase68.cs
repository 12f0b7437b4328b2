/*
 * Adds a line check for 68-series sets: a section is refused, with a warning box, when its line's
 * serial type is Serial55.
 */
using System;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;
using System.Windows;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public abstract class Vm_SetBase68 : Vm_SetBase55
    {
        internal override bool IsLineNonCorrect(Document doc, int selectedType, Element el)
        {
            if (IsIgnoreTypeBusbar) return false;
            // A missing parameter or an empty line name yields false, so elements without a line
            // name pass.
            var busbarLineName = el.get_Parameter(M_ParameterSet.LineName.Guid)?.AsString();

            if (!string.IsNullOrEmpty(busbarLineName))
            {
                pool.RunOperation(new GetBusbarLine(doc, busbarLineName), out BusbarLine busbarLine);
                // A lookup that finds no line also yields false. The method returns true only
                // after the warning box has been shown.
                if (busbarLine != null && busbarLine.SerialType == SerialType.Serial55)
                {
                    MessageBox.Show($"Данная секция не предназначена для литого шинопровода IP54, IP55, IP66.", "Внимание!");
                    return true;
                }

            }
            return false;
        }
    }
}
