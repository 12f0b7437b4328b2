using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Returns the stored settings of the named busbar line, or null when the document has no such
    /// line.
    /// </summary>
    public class GetBusbarLine : IOperation<BusbarLine>
    {
        private readonly Document doc;
        private readonly string lineName;

        public GetBusbarLine(Document doc, string lineName)
        {
            this.doc = doc;
            this.lineName = lineName;
        }

        public Status Set(out BusbarLine param)
        {
            new GetBusBarData(doc, BusbarLine.Guid).Set(out var lines);
            param = lines.FirstOrDefault(l => l.LineName == lineName);
            return Status.Run();
        }
    }
}
