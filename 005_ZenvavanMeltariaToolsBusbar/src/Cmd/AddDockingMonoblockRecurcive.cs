using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace Zenvavan.Meltaria.Tools.Busbar.Cmd
{
    /// <summary>
    /// Class walking recursively through all elements connected to the entered busbar
    /// and setting the visibility of the docking monoblocks.
    /// </summary>
    internal class AddDockingMonoblockRecurcive : IOperation
    {
        /// <summary>
        /// Current document.
        /// </summary>
        private readonly Document doc;

        /// <summary>
        /// Entered busbar.
        /// </summary>
        private readonly FamilyInstance straight;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="straight">Entered busbar</param>
        public AddDockingMonoblockRecurcive(Document doc, FamilyInstance straight)
        {
            this.doc = doc;
            this.straight = straight;
        }

        /// <summary>
        /// Run operation.
        /// </summary>
        /// <returns>
        /// Status of operation.
        /// </returns>
        public Status Set()
        {
            // The visited list begins with the starting busbar, so the walk does not come back to it.
            List<Element> cabels = new List<Element> { straight };
            GetCablesRecurcive(straight, ref cabels);
            // The walk's result is not checked; Run is always returned.
            return Status.Run();
        }

        /// <summary>
        /// Getting recursively all elements connected to the current element.
        /// </summary>
        /// <param name="current">Current element in recurcive.</param>
        /// <param name="curves">Out element is list of founded elements</param>
        void GetCablesRecurcive(Element current, ref List<Element> curves)
        {
            foreach (Connector cn in current.GetConnectors())
            {
                Element next = cn.GetReferenceOfConnector();

                if (next != null)
                {
                    // Only unvisited elements are recursed into, which ends the walk on closed
                    // loops.
                    var exist = curves.FirstOrDefault(e => e.Id == next.Id);
                    if (exist == null)
                    {
                        CheckDockingMonoblock(current, next, cn);
                        curves.Add(next);
                        GetCablesRecurcive(next, ref curves);
                    }
                    else if (!cn.Utility)
                    {
                        // The walk came here from that neighbour, whose side holds the block at
                        // this joint, so this side's block is hidden.
                        SetVisibleDocking(cn, current, 0);
                    }
                }
                else
                {
                    // A connector with no neighbour is an open end, and its docking block is
                    // hidden.
                    SetVisibleDocking(cn, current, 0);
                }
            }
        }

        void CheckDockingMonoblock(Element current, Element el, Connector cn)
        {
            if (current is FamilyInstance curr)
            {
                // Utility connectors are skipped and keep their current docking visibility.
                if (!cn.Utility)
                {
                    if (el is FamilyInstance next)
                    {
                        BusbarType type = SetMonoblock(cn, curr, next);
                        int tp = curr.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger();
                    }
                    else
                    {
                        // When the neighbour is not a family instance, such as a cable tray, the
                        // docking block is shown.
                        SetVisibleDocking(cn, curr, 1);
                    }
                }
            }
        }

        BusbarType SetMonoblock(Connector cn, FamilyInstance curr, FamilyInstance next)
        {
            BusbarType nextType = (BusbarType)next.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger();

            // Types 102 and 103 skip the sub-component check: 102 hides the block and 103 leaves
            // it unchanged.
            if (nextType != BusbarType._102 && nextType != BusbarType._103)
            {
                ICollection<ElementId> subMono = next.GetSubComponentIds();
                bool isExist = false;

                if (subMono != null && subMono.Count() > 0)
                {
                    foreach (ElementId item in subMono)
                    {
                        Element ele = doc.GetElement(item);

                        if (ele is FamilyInstance sub)
                        {
                            // A sub-component lying within 0.01 feet of the connector counts as a
                            // monoblock already present there, so this side's block is hidden.
                            bool tr = sub.GetTotalTransform().Origin.IsAlmostEqualTo(cn.Origin, 0.01);

                            if (tr == true)
                            {
                                isExist = true;
                            }
                        }
                    }
                }

                if (!isExist)
                {
                    SetVisibleDocking(cn, curr, 1);
                }
                else
                {
                    SetVisibleDocking(cn, curr, 0);
                }
            }
            else if (nextType == BusbarType._102)
            {
                SetVisibleDocking(cn, curr, 0);
            }

            return nextType;
        }

        void SetVisibleDocking (Connector cn, Element curr, int value)
        {
            // The connector description, "1" to "4", selects which docking parameter is set; any
            // other description changes nothing but still triggers a regeneration.
            if (cn.Description == "1")
            {
                curr.get_Parameter(M_ParameterSet.DockingMonoblock_1.Guid)?.Set(value);
            }
            else if (cn.Description == "2")
            {
                curr.get_Parameter(M_ParameterSet.DockingMonoblock_2.Guid)?.Set(value);
            }
            else if (cn.Description == "3")
            {
                curr.get_Parameter(M_ParameterSet.DockingMonoblock_3.Guid)?.Set(value);
            }
            else if (cn.Description == "4")
            {
                curr.get_Parameter(M_ParameterSet.DockingMonoblock_4.Guid)?.Set(value);
            }

            // Regenerating after every single parameter change makes the walk cost one
            // regeneration per connector.
            doc.Regenerate();
        }
    }
}
