/*
 * Turns a flange-combination busbar fitting by a quarter turn and swaps its family type between
 * the vertical and horizontal variants. Rotate90 rotates the element about the unit's axis and
 * replaces its type through GetElementIdForFlange while keeping its connection. If a non-straight
 * element sharing its line is found, it keeps rotating until CheckNORMAL reports the two aligned.
 * The four subclasses only choose which variant to switch to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Service;
using Zenvavan.Meltaria.Base.Repository;

namespace Zenvavan.Meltaria.Tools.Rotate.Unit
{
    public class FlangeKombi : UnitBusbar
    {
        /// <summary>
        /// Must be set before Rotate90 runs, because Rotate90 reads busbarType.Value. Each subclass
        /// sets it to the opposite orientation.
        /// </summary>
        protected internal BusbarType? busbarType;

        public FlangeKombi(FamilyInstance fi) : base(fi)
        {
        }

        public override void Rotate90(Zenvavan.CachedDocs.Documents docs, IOperator pool, IRepository repo)
        {
            var tr = currentBusbar.GetTotalTransform();
            var line = GetAxis();
            ElementTransformUtils.RotateElement(docs.Doc, currentBusbar.Id, line, Math.PI / 2);
            //отсоединить и прицепить фланцы соединения
            GetElementIdForFlange(docs, pool, repo, currentBusbar, busbarType.Value);

            // After the type change, the non-straight element on the same line, if there is one,
            // is used to check alignment.
            FamilyInstance fiNonStraight; pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.GetNonStraightWithLineName(docs, currentBusbar), out fiNonStraight);
            if (fiNonStraight != null)
            {
                bool isNormal; pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.CheckNORMAL(docs, fiNonStraight, currentBusbar), out isNormal);

                if (!isNormal)
                {
                    // Allows at most 20 extra turns, each followed by Regenerate so that
                    // CheckNORMAL sees the new position. If CheckNORMAL never reports true, the
                    // loop still ends.
                    for (int i = 0; i < 20; i++)
                    {
                        if (isNormal)
                            break;
                        pool.RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.RotateFittingElement(docs, repo, currentBusbar));
                        docs.Doc.Regenerate();

                        pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.CheckNORMAL(docs, fiNonStraight, currentBusbar), out isNormal);
                    }
                }
            }
        }

        /// <summary>
        /// Disconnects, retypes and reconnects in the same order as the command class, then calls
        /// Regenerate so later checks read updated geometry.
        /// </summary>
        private void GetElementIdForFlange(Zenvavan.CachedDocs.Documents docs, IOperator pool, IRepository repo, FamilyInstance fi, BusbarType type)
        {
            var cons = fi.GetConnectors();
            Connector con1 = null;
            Connector con2 = null;
            bool isExit = false;
            foreach (var item in cons)
            {
                if (isExit)
                {
                    break;
                }
                if (item.IsConnected)
                {
                    var el = item.GetReferenceOfConnector();
                    if (el != null)
                    {
                        foreach (var c in el.GetConnectors())
                        {
                            if (item.IsConnectedTo(c))
                            {
                                item.DisconnectFrom(c);

                                con1 = item;
                                con2 = c;
                                isExit = true;
                                break;
                            }
                        }
                    }
                }
            }

            pool
                .RunOperation(new Zenvavan.Meltaria.Tools.Cmd.GetBaseBusbar(repo, type), out Base.Data.Element bEle)
                .RunOperation(new Zenvavan.Meltaria.Tools.Cmd.LoadFamilyAndGetItSymbolIds(docs.Doc, new List<Zenvavan.Meltaria.Base.Data.Element> { bEle }), out IEnumerable<ElementId> cIDs);

            if (cIDs.Count() > 0)
            {
                fi.ChangeTypeId(cIDs.FirstOrDefault());
            }

            if (con1 != null)
            {
                con1.ConnectTo(con2);
            }

            docs.Doc.Regenerate();
        }
    }

    /// <summary>
    /// Each subclass names the opposite variant. LeftVertical switches to LeftHorisontal and back
    /// again, and the right-hand pair does the same.
    /// </summary>
    public class FlangeKombiLeftVertical : FlangeKombi
    {
        public FlangeKombiLeftVertical(FamilyInstance fi) : base(fi)
        {
            busbarType = BusbarType.FlangeKombiLeftHorisontal;
        }
    }
    public class FlangeKombiLeftHorisontal : FlangeKombi
    {
        public FlangeKombiLeftHorisontal(FamilyInstance fi) : base(fi)
        {
            busbarType = BusbarType.FlangeKombiLeftVertical;
        }
    }
    public class FlangeKombiRightVertical : FlangeKombi
    {
        public FlangeKombiRightVertical(FamilyInstance fi) : base(fi)
        {
            busbarType = BusbarType.FlangeKombiRightHorisontal;
        }
    }
    public class FlangeKombiRightHorisontal : FlangeKombi
    {
        public FlangeKombiRightHorisontal(FamilyInstance fi) : base(fi)
        {
            busbarType = BusbarType.FlangeKombiRightVertical;
        }
    }
}
