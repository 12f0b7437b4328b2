/*
 * Reorders an element while it is detached from its neighbours. It first disconnects every
 * neighbour connector that shares an origin with one of the element's connectors. It then reorders
 * the element through UnitBusbar, regenerates, and reconnects the detached connectors by position.
 * Only the disConns list feeds the reconnection step. The conData map pairs each connector with
 * its partner, or with null when nothing is attached.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.RotateUnit;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System.Collections.Generic;
using System.Linq;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.PhaseOrder.Cmd
{
    internal class OrderAngleVerticalHorisontal : IOperation
    {
        internal readonly Documents docs;
        internal readonly FamilyInstance fi;
        internal readonly Base.Repository.IRepository repo;

        public OrderAngleVerticalHorisontal(Documents docs, IRepository repo, FamilyInstance fi)
        {
            this.docs = docs;
            this.repo = repo;
            this.fi = fi;
        }

        public Status Set()
        {
            using (Operator localPool = new Operator())
            {
                var conns = fi.GetConnectors();
                // Open connectors are recorded here with a null partner.
                Dictionary<Connector, Connector> conData = new Dictionary<Connector, Connector> { };
                var disConns = new List<Connector>();
                foreach (var conn in conns)
                {
                    var element = conn.GetReferenceOfConnector();
                    if (element is not null)
                    {
                        foreach (var subCon in element.GetConnectors())
                        {
                            // Partners are matched by origin within 1e-09, so only coincident
                            // connectors of the neighbour are detached.
                            if (conn.Origin.IsAlmostEqualTo(subCon.Origin, 1e-09))
                            {
                                conData.Add(conn, subCon);
                                disConns.Add(subCon);
                                conn.DisconnectFrom(subCon);
                            }
                        }
                    }
                    else conData.Add(conn, null);
                }

                var unitFI = UnitBusbar.Create(fi);
                unitFI.Order(repo);
                // Regenerate so the connector origins read below reflect the reorder.
                docs.Doc.Regenerate();
                foreach (var conn in fi.GetConnectors())
                {
                    foreach (var disconn in disConns)
                    {
                        // Each of the element's connectors is matched to a detached one by origin,
                        // so a connector that the reorder moved by more than the tolerance stays
                        // unconnected.
                        if (conn.Origin.IsAlmostEqualTo(disconn.Origin, 1e-09))
                        {
                            conn.ConnectTo(disconn);
                        }
                    }
                }
            }
            return Status.Run();
        }
    }
}
