/*
 * Exposes Util.GetConnectors for a cable tray as an operation. The connectors are returned in the
 * order that helper yields them, and other steps read that order as the first and last end of the
 * run.
 */
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using static Autodesk.Revit.UI.Selection.Selection;
using Autodesk.Revit.UI.Selection;

namespace Zenvavan.Meltaria.Tools.DivideBusbar.Cmd
{
    internal class GetCableConnectors : IOperation<IEnumerable<Connector>>
    {
        private readonly CableTray cable;
        public GetCableConnectors(CableTray cable)
        {
            this.cable = cable;
        }
        public Status Set(out IEnumerable<Connector> param)
        {
            param = Util.GetConnectors(cable);
            return Status.Run();
        }
    }
}
