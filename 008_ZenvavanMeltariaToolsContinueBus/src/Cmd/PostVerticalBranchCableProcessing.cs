/*
 * Rejoins connectors after new horizontal cables replace a deleted one at an intersection. First,
 * each unconnected connector of the new horizontal cables is joined to a connector at the same
 * origin on an element recorded as attached to the deleted cable. Then each unconnected tee
 * connector is joined to a new horizontal cable connector at the same origin.
 */
using Autodesk.Revit.DB;

using static Zenvavan.CachedDocs;

using Zenvavan.Meltaria.Tools.ContinueBusbar.Model;

using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd
{
    internal class PostVerticalBranchCableProcessing : IOperation
    {
        private readonly Documents docs;
        private readonly CableData data;
        public PostVerticalBranchCableProcessing(Documents docs, CableData data)
        {
            this.docs = docs;
            this.data = data;
        }
        public Status Set()
        {
            foreach (var c in data.NewHorisontalCableConnectors)
            {
                if (!c.IsConnected)
                {
                    foreach (var refId in data.IntersectionData.HorisontalCableRefElementIds)
                    {
                        var refElem = docs.Doc.GetElement(refId);
                        // An id whose element no longer exists yields null from GetElement and is
                        // skipped.
                        if (refElem != null)
                        {
                            foreach (Connector refC in Util.GetConnectors(refElem))
                            {
                                // The 1e-9 tolerance is in feet, so origins must coincide almost
                                // exactly.
                                if (c.Origin.IsAlmostEqualTo(refC.Origin, 1e-9))
                                {
                                    c.ConnectTo(refC);
                                    // The break exits only the inner connector loop. The loop over
                                    // reference ids goes on without rechecking IsConnected.
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            foreach (var c in data.TeeConnectors)
            {
                // Tee connectors that are already connected are left alone; the rest take the
                // first new horizontal connector at their origin.
                if (!c.IsConnected)
                {
                    foreach (var c2 in data.NewHorisontalCableConnectors)
                    {
                        if (c.Origin.IsAlmostEqualTo(c2.Origin, 1e-9))
                        {
                            c.ConnectTo(c2);
                            break;
                        }
                    }
                }
            }
            return Status.Run();
        }
    }
}
