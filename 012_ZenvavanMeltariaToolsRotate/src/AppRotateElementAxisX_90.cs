/*
 * Rotates one busbar fitting by a quarter turn, taking it from the existing selection or prompting
 * the user to pick one. After validation it rejects cabinet types through a parameter check, wraps
 * the fitting in a UnitBusbar and calls the virtual Rotate, which subclasses override for other
 * angles. Everything runs in one Transaction named by TrName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Rotate
{
    public class AppRotateElementAxisX_90 : AppBase
    {
        /// <summary>
        /// Name given to the transaction; subclasses overwrite it in their constructors before
        /// Execute runs.
        /// </summary>
        internal string TrName { get; set; } = "Повернуть элемент на 90";

        public AppRotateElementAxisX_90() : base() { }

        public override void Execute()
        {
            using (var pool = new Operator())
            {
                Zenvavan.CachedDocs.RunExt((docs) =>
                {
                    using (Transaction tr = new Transaction(docs.Doc, TrName))
                    {
                        tr.Start();
                        var eleExisting = docs.Selection.GetSelection2(docs.Doc);
                        Element element = eleExisting.FirstOrDefault();
                        // More than one preselected element is refused with a message before
                        // anything is changed.
                        if (eleExisting.Count > 1)
                        {
                            System.Windows.MessageBox.Show("Выберите один элемент шинопровода Meltaria для поворота!", "Внимание!");
                            return;
                        }
                        // With nothing preselected the user is asked to pick an element; with
                        // exactly one, that element is used as it is.
                        if(eleExisting.Count == 0)
                        {
                            pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.SelectFittingElement(docs, "Выделите элемент шинопровода для поворота"), out element);
                        }
                        // Set inside the lambda below so the outer code can tell a rejected
                        // cabinet type apart from other failures.
                        bool isExit = false;
                        pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.CheckIsValidSelectionBusbur(docs, element))
                            .RunOperation((poo) =>
                        {
                            var fi = element as FamilyInstance;
                            if (fi != null)
                            {
                                var p = fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid);
                                // The type parameter is taken modulo 700 and results under 100 are
                                // refused. For example, 705 gives 5 and is refused, 250 gives 250
                                // and passes, and 820 gives 120 and passes.
                                if (p != null && (p.AsInteger() % 700) < 100)
                                {
                                    System.Windows.MessageBox.Show("Выделенный элемент имеет тип \"Шкаф секционный\" или \"Шкаф кабельного подключения\". Операция не может быть продолжена с данным типом элемента. Выберите элемент шинопровода другого типа.");
                                    isExit = true;
                                }    
                            }
                        });
                        if (!isExit)
                        {
                            var fi = element as FamilyInstance;
                            // Covers both a failed check in the pool and a valid element that is
                            // not a FamilyInstance.
                            if (pool.GetState() != Zenvavan.Operation.Utility.State.Run || fi == null)
                            {
                                System.Windows.MessageBox.Show("Выберите для поворота элемент шинопровода Meltaria типа \"Соединительные детали кабельного лотка\".", "Внимание!");
                                tr.RollBack();
                                return;
                            }
                            var unit = Unit.UnitBusbar.Create(fi);
                            // This virtual call is where the 180-degree subclass substitutes its
                            // own turn.
                            Rotate(docs, pool, unit);

                            tr.Commit();
                        }
                        else
                        {
                            tr.RollBack();
                        }
                        
                    }
                });
            }
        }

        /// <summary>
        /// Default turn for this command, which delegates to the unit's Rotate90 with the
        /// repository.
        /// </summary>
        internal virtual void Rotate(Zenvavan.CachedDocs.Documents docs, Operator pool, Unit.UnitBusbar unit)
        {
            unit.Rotate90(docs, pool, Repo);
        }

        /// <summary>
        /// Detaches the first connected connector pair it finds and switches fi to the first symbol
        /// loaded for the family that matches type. It then reconnects the same pair so the retyped
        /// fitting stays joined to its neighbour.
        /// </summary>
        private void GetElementIdForFlange(Zenvavan.CachedDocs.Documents docs, Operator pool, FamilyInstance fi, BusbarType type)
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
                    Element el = item.GetReferenceOfConnector();
                    if (el != null)
                    {
                        foreach (Autodesk.Revit.DB.Connector c in el.GetConnectors())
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

            Zenvavan.Meltaria.Base.Data.Element bEle; IEnumerable<ElementId> cIDs; pool
                .RunOperation(new Zenvavan.Meltaria.Tools.Cmd.GetBaseBusbar(Repo, type), out bEle)
                .RunOperation(new Zenvavan.Meltaria.Tools.Cmd.LoadFamilyAndGetItSymbolIds(docs.Doc, new List<Zenvavan.Meltaria.Base.Data.Element> { bEle }), out cIDs);

            // If no symbol ids come back, the type is left unchanged, but the connection is still
            // restored.
            if (cIDs.Count() > 0)
            {
                fi.ChangeTypeId(cIDs.FirstOrDefault());
            }

            if (con1 != null)
            {
                con1.ConnectTo(con2);
            }

        }

        /// <summary>
        /// Builds the axis from t.Origin to the first connected connector that has a linked
        /// connector. When there is none, the axis runs one unit along t.BasisX from t.Origin.
        /// </summary>
        private Line GetAxis(FamilyInstance el, Transform t)
        {

            var cons = el.GetConnectors();

            Connector link = null;
            foreach (var item in cons)
            {
                if (item.IsConnected)
                {
                    if (item.GetMEPConnectorInfo().LinkedConnector != null)
                    {
                        link = item;
                        break;
                    }
                }
            }
            if (link != null)
            {
                return Line.CreateBound(t.Origin, link.Origin);
            }
            else
            {
                return Line.CreateBound(t.Origin, t.Origin + t.BasisX);
            }
        }
    }
}
