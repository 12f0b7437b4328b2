/*
 * Walks depth-first through every element reachable by connector links from a starting family
 * instance. For each non-utility connector of a family instance that has an element attached, it
 * sets the docking parameter chosen by the connector's description to 0. The visited list starts
 * empty, so the start element is entered a second time when a neighbour points back to it. Its
 * parameters are then set to the same 0 again.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvavan.Meltaria.Tools.Busbar.Cmd
{
    class RemoveDockingMonoblockRecurcive : IOperation
    {
        private readonly Document doc;
        private readonly FamilyInstance straight;

        public RemoveDockingMonoblockRecurcive(Document doc, FamilyInstance straight)
        {
            this.doc = doc;
            this.straight = straight;

        }

        public Status Set()
        {
            List<Element> curves = new List<Element>();
            GetCablesRecurcive(straight, ref curves);
            return Status.Run();
        }
        /// <summary>
        /// Elements are recorded as visited before recursing into them, which stops endless loops
        /// in cyclic networks.
        /// </summary>
        private void GetCablesRecurcive(Element straight, ref List<Element> curves)
        {
            var connectors = Util.GetConnectors(straight);

            foreach (var item in connectors)
            {
                var el = Util.GetReferenceOfConnector(item);
                if (el != null)
                {
                    var curr = straight as FamilyInstance;
                    if (curr != null && !item.Utility)
                    {
                        // The value is applied to the current element for each of its connected,
                        // non-utility connectors.
                        SetVisibleDocking(item, curr, 0);
                    }
                    if (curves.FirstOrDefault(e => e.Id == el.Id) == null)
                    {
                        curves.Add(el);
                        GetCablesRecurcive(el, ref curves);
                    }
                }
            }
        }
        /// <summary>
        /// The connector description, "1" to "4", picks the matching docking parameter. Any
        /// other description changes nothing, but the document is still regenerated.
        /// </summary>
        private void SetVisibleDocking(Connector cn, FamilyInstance curr, int value)
        {
            // Through the null-conditional call, an instance without the matching parameter is
            // passed over instead of failing.
            if (cn.Description == "1")
                curr.get_Parameter(M_ParameterSet.DockingMonoblock_1.Guid)?.Set(value);

            else if (cn.Description == "2")
                curr.get_Parameter(M_ParameterSet.DockingMonoblock_2.Guid)?.Set(value);

            else if (cn.Description == "3")
                curr.get_Parameter(M_ParameterSet.DockingMonoblock_3.Guid)?.Set(value);

            else if (cn.Description == "4")
                curr.get_Parameter(M_ParameterSet.DockingMonoblock_4.Guid)?.Set(value);
            doc.Regenerate();
        }
    }
}
