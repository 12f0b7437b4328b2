/*
 * Selects the given conduit in the active UI and queues Revit's Element Properties command so the
 * user can edit it. Set returns Run as soon as the command is queued.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class AddConduit : IOperation
    {
        private readonly Documents docs;
        private readonly Conduit cable;
        private readonly string nameLines;

        public AddConduit(Documents docs, Conduit cable, string nameLines)
        {
            this.docs = docs;
            this.cable = cable;
            this.nameLines = nameLines;
        }

        public Status Set()
        {
            docs.Selection.SetElementIds(new List<Autodesk.Revit.DB.ElementId>() {cable.Id});
            RevitCommandId editLineStyleCommandId =
                RevitCommandId.LookupPostableCommandId(PostableCommand.ElementProperties);
            // PostCommand only queues the command, and Revit runs it after the current command
            // returns, so Set cannot see its outcome.
            docs.Uiapp.PostCommand(editLineStyleCommandId);
            return Status.Run();
        }
    }
}
