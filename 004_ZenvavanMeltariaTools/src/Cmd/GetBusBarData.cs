using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Returns the busbar lines stored in the document under guid, or an empty list when there
    /// are none.
    /// </summary>
    public class GetBusBarData : IOperation<List<BusbarLine>>
    {
        private readonly Document doc;
        private readonly Guid guid;

        public GetBusBarData(Document doc, Guid guid)
        {
            this.doc = doc;
            this.guid = guid;
        }

        public Status Set(out List<BusbarLine> param)
        {
            param = doc.GetData<List<BusbarLine>>(guid) ?? new List<BusbarLine>();
            return Status.Run();
        }
    }
}
