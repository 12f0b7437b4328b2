/*
 * Connects newly placed busbar segments to each other and to the elements attached to the ends of
 * a cable element. It gathers connectors per instance and joins neighbours in list order where
 * their origins match within 1e-9. It then joins the elements found at the first and last cable
 * connectors to the first and last segments. The element that owns the cable connectors is deleted
 * along the way, and the per-instance connector lists are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using static Zenvavan.Service.Util;

namespace Zenvavan.Meltaria.Tools.DivideBusbar.Cmd
{
    class ConnectBusbars : IOperation<IEnumerable<IEnumerable<Connector>>>
    {
        private readonly IEnumerable<Connector> cableCons;
        private readonly IEnumerable<FamilyInstance> instances;

        public ConnectBusbars(IEnumerable<Connector> cableCons, IEnumerable<FamilyInstance> instances)
        {
            this.cableCons = cableCons;
            this.instances = instances;
        }

        public Status Set(out IEnumerable<IEnumerable<Connector>> param)
        {
            var connectors = new List<List<Connector>>();
            foreach (var inst in instances)
            {
                var cons = GetConnectors(inst);
                connectors.Add(cons);
            }

            if (instances.Count() > 1)
            {
                // Only adjacent lists are compared. With three instances, i runs 0 and 1, joining
                // segment 0 to 1 and segment 1 to 2.
                for (int i = 0, c = connectors.Count; c > i+1; i++)
                {
                    foreach (var con1 in connectors.ElementAt(i))
                    {
                        foreach (var con2 in connectors.ElementAt(i+1))
                        {
                            if (con1.Origin.IsAlmostEqualTo(con2.Origin, 0.000000001))
                            {
                                con1.ConnectTo(con2);
                            }
                        }
                    }
                }
            }

            // Both neighbours are read before the delete below, because the cable connectors
            // belong to the element being removed.
            var one = GetReferenceOfConnector(cableCons.First());
            var two = GetReferenceOfConnector(cableCons.Last());

            var trash = cableCons.First().Owner;
            trash.Document.Delete(trash.Id);

            Action<List<Connector>, List<Connector>> connect =
                (r_cons, b_cons) =>
                {
                    foreach (var b_con in b_cons)
                    {
                        foreach (var r_con in r_cons)
                        {
                            if (b_con.Origin.IsAlmostEqualTo(r_con.Origin, 0.000000001))
                            {
                                b_con.ConnectTo(r_con);
                            }
                        }
                    }
                };

            // A null reference leaves that end unconnected; connectors.First and Last need at
            // least one instance.
            if (one != null)
            {
                connect.Invoke(GetConnectors(one), connectors.First());
            }

            if (two != null)
            {
                connect.Invoke(GetConnectors(two), connectors.Last());
            }

            param = connectors;

            return Status.Run();
        }
    }
}
