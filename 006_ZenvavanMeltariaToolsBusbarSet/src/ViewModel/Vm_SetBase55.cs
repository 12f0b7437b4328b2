/*
 * Adds a busbar section of a chosen type to a Revit model and copies busbar line data onto it.
 * SelectCommand loads the family for the chosen type and lets the user place instances. It then
 * passes each newly placed cable tray fitting to SetInfoToFitting. SetInfoToFitting searches a
 * small box around each connector for a cable tray or another fitting and takes line data from
 * whichever it finds; it may also call IsInfoFromFitting and CheckFittings to shift or rotate the
 * section. Every step shares the pool operator and runs inside one transaction group, which is
 * kept or rolled back as a whole.
 */
using Autodesk.Revit.DB;
using static Zenvavan.CachedDocs;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.Rotate.Cmd;
using Zenvavan.Operation;
using Zenvavan.Service;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Zenvavan.Meltaria.Tools.BusbarSet.ViewModel;
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DataElement = Zenvavan.Meltaria.Base.Data.Element;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    /// <summary>
    /// Subclasses fill Items through Init and may replace NameTransaction and SetType in their own
    /// constructors. The inherited SetType, SelAmpIn, SelAmpOn and IsIgnoreTypeBusbar decide how
    /// amperage is set and whether line checks apply.
    /// </summary>
    public abstract class Vm_SetBase55 : Vm_SetBase
    {
        /// <summary>
        /// Called from the base constructor, so it runs before a derived constructor's body does.
        /// It must fill Items without relying on anything that body sets.
        /// </summary>
        protected internal abstract void Init();

        /// <summary>
        /// Shared by SelectCommand and the helpers. RunOperation calls chain, and each result is
        /// handed on through an out parameter, as in SelectCommand.
        /// </summary>
        protected internal IOperator pool = new Operator();

        /// <summary>
        /// В конструкторе задается Items и NameTransaction
        /// </summary>
        public Vm_SetBase55()
        {
            Init();
            // Default undo caption. Derived constructors run after this line and may overwrite it,
            // as both transformer view models do.
            NameTransaction = "Добавить секцию";
        }
        /// <summary>
        /// Заголовок транзакции при добавлении разных типов ввода
        /// </summary>
        protected string NameTransaction { get; set; }

        /// <summary>
        /// Each get builds a new command, and its integer parameter is treated as a BusbarType
        /// value.
        /// </summary>
        public override RelayCommand<int> SelectCommand
        {
            get
            {
                return new RelayCommand<int>((int obj) =>
                {
                    CachedDocs.RunExt((Documents docs) =>
                            {

                                var repository = SimpleIoc.Default.GetInstance<IRepository>();
                                // Broadcasts a close action to windows registered for
                                // Action<Window> messages, so the window is gone before placement
                                // starts.
                                Messenger.Default.Send<Action<Window>>(w => w.Close());
                    FamilySymbol fs = null;
                                bool isNeedRollback = false;

                                // Gathers the family load and all placement edits into one undo
                                // entry named NameTransaction. Assimilate keeps them; RollBack
                                // discards them all when isNeedRollback was set.
                                using (TransactionGroup transG = new TransactionGroup(docs.Doc, NameTransaction))
                                {
                                    transG.Start();
                        using (Transaction t = new Transaction(docs.Doc, "add"))
                                    {
                                        t.Start();

                                        DataElement targetModel;
                                        IEnumerable<ElementId> fsIds;

                                        // Looks up the base model for the chosen type in the
                                        // repository, then loads its family into the document.
                                        // Only the first resulting symbol is used for placement.
                                        pool.RunOperation(new GetBaseBusbar(repository, (BusbarType)obj), out targetModel)
                                             .RunOperation(new LoadFamilyAndGetItSymbolIds(docs.Doc, new DataElement[] { targetModel }), out fsIds);

                                        if (fsIds != null)
                                        {
                                            fs = docs.Doc.GetElement(fsIds.FirstOrDefault()) as FamilySymbol;
                                        }

                                        // Committed before placement, because Revit does not allow
                                        // PromptForFamilyInstancePlacement while a transaction is
                                        // open.
                                        t.Commit();

                                        // Snapshot of the existing cable tray fittings, used below
                                        // to tell which fittings the placement added.
                                        IList<Element> elsBefore = new FilteredElementCollector(docs.Doc).OfCategory(BuiltInCategory.OST_CableTrayFitting).ToElements();

                                        // добавление
                                        if (fs != null)
                                        {
                                            // Placement continues until the user cancels, which
                                            // ends in an exception. That exception is swallowed,
                                            // so the instances placed so far are still processed.
                                            try
                                            {
                                                docs.Uidoc.PromptForFamilyInstancePlacement(fs);
                                            }
                                            catch { }

                                            // The committed transaction object is started again to
                                            // hold the parameter and connection edits.
                                            t.Start();
                                            foreach (Element e in new FilteredElementCollector(docs.Doc).OfCategory(BuiltInCategory.OST_CableTrayFitting).ToElements())
                                            {
                                                if (isNeedRollback == true) break;

                                                // Skips fittings that existed before placement,
                                                // comparing them by integer id.
                                                if (elsBefore.FirstOrDefault(el => el.Id.IntegerValue == e.Id.IntegerValue) != null) continue;

                                                if (e is FamilyInstance fi)
                                                {
                                                    // isNeedRollback becomes true when a neighbouring
                                                    // line is cast. The loop then stops at the next
                                                    // element, and the whole group is rolled back.
                                                    FamilyInstance fff = SetInfoToFitting(docs, fi, obj, ref isNeedRollback);
                                                    if (fff != null && isNeedRollback == false)
                                                    {
                                                        // Each successful fitting commits its edits and
                                                        // opens a fresh transaction for CheckFittings. A
                                                        // later group RollBack still undoes these commits.
                                                        t.Commit();
                                                        t.Start();
                                                        CheckFittings(docs, fff, fi);
                                                    }
                                                }
                                            }
                                            t.Commit();
                                        }
                                    }

                                    if (isNeedRollback == false)
                                    {
                                        transG.Assimilate();
                                    }
                                    else
                                        transG.RollBack();
                                }

                                pool = null;
                            });
                }, false);
            }
        }

        #region Установка параметров
        /// <summary>
        /// Установка параметров на добавленные фитинги ввода
        /// </summary>
        private FamilyInstance SetInfoToFitting(Documents docs, FamilyInstance fi, int type, ref bool isNeedRollback)
        {
            // Returns the fitting from GetNonStraightWithLineName when a cable tray lies near a
            // connector; in every other case it returns null, possibly after writing line
            // parameters onto fi. A null result makes the caller skip CheckFittings. A fitting
            // whose connectors cannot be read is left untouched.
            List<Connector> connectors = null;
            try
            {
                connectors = Util.GetConnectors(fi);
            }
            catch
            {
                return null;
            }

            string lineName = string.Empty;

            Transform fiT = fi.GetTotalTransform();

            bool isFind = false;

            // Applies only with exactly two connectors and the first one free. Each connector's
            // search box is scanned for a cable tray, and any free tray connector lying at either
            // end of the fitting, within 1e-9, is joined to it.
            if (connectors[0].IsConnected == false && connectors.Count == 2)
            {
                for (int i = 0; connectors.Count > i; i++)
                {
                    BoundingBoxXYZ eps = GetBoundingBox(connectors[i].Origin);

                    BoundingBoxIntersectsFilter f = new BoundingBoxIntersectsFilter(new Outline(eps.Min, eps.Max));

                    ICollection<ElementId> ids = new FilteredElementCollector(docs.Doc).WherePasses(f).ToElementIds();

                    Element e_d = new FilteredElementCollector(docs.Doc, ids).OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTray)).ToElements().FirstOrDefault();
                    if (e_d != null)
                    {
                        // The assignment passes a cast-line result to the caller through the ref
                        // flag before returning.
                        if (isNeedRollback = IsLineNonCorrect(docs.Doc, type, e_d))
                            return null;

                        foreach (Connector c in Util.GetConnectors(e_d))
                        {
                            if (c.IsConnected == false && c.Origin.IsAlmostEqualTo(connectors.First().Origin, 0.000000001))
                            {
                                c.ConnectTo(connectors.First());
                            }

                            if (c.IsConnected == false && c.Origin.IsAlmostEqualTo(connectors.Last().Origin, 0.000000001))
                            {
                                c.ConnectTo(connectors.Last());
                            }
                        }
                    }
                }
            }

            // Stops after the first neighbouring fitting that IsInfoFromFitting accepts. lineName
            // keeps the value from the last connector examined, and that value drives the block
            // after the loop.
            for (int i = 0; connectors.Count > i; i++)
            {
                if (isFind == true) break;

                BoundingBoxXYZ ep = GetBoundingBox(connectors[i].Origin);

                BoundingBoxIntersectsFilter f = new BoundingBoxIntersectsFilter(new Outline(ep.Min, ep.Max));

                ICollection<ElementId> ids = new FilteredElementCollector(docs.Doc).WherePasses(f).ToElementIds();

                Element e = new FilteredElementCollector(docs.Doc, ids).OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTray)).ToElements().FirstOrDefault();
                if (e != null)
                {
                    // A cable tray next to the connector supplies the line name, and that line is
                    // passed to SetParametersToBusbar for fi before GetNonStraightWithLineName is
                    // tried.
                    lineName = e.get_Parameter(M_ParameterSet.LineName.Guid)?.AsString();
                    if (string.IsNullOrEmpty(lineName) == false)
                    {
                        BusbarLine busbarLine;
                        pool.RunOperation(new GetBusbarLine(docs.Doc, lineName), out busbarLine);
                        // A name with no stored line gives no parameters to copy.
                        if (busbarLine != null)
                            pool.RunOperation(new SetParametersToBusbar(fi, busbarLine));
                    }

                    FamilyInstance fiRes = null;
                    pool.RunOperation(new GetNonStraightWithLineName(docs, fi),
                        out fiRes);

                    // A non-null result ends the method; otherwise the search moves on to the next
                    // connector.
                    if (fiRes != null)
                        return fiRes;
                }
                else
                {
                    // With no tray nearby, the first other cable tray fitting in the box becomes
                    // the source; fi itself is excluded.
                    Element ele = new FilteredElementCollector(docs.Doc, ids).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_CableTrayFitting).ToElements().FirstOrDefault(el => el.Id.IntegerValue != fi.Id.IntegerValue);
                    if (ele != null)
                    {
                        if (isNeedRollback = IsLineNonCorrect(docs.Doc, type, ele))
                            return null;

                        lineName = ele.get_Parameter(M_ParameterSet.LineName.Guid)?.AsString();
                        FamilyInstance flyIns = ele as FamilyInstance;

                        isFind = IsInfoFromFitting(docs, fi, type, connectors[i], flyIns, fiT);
                    }

                }
            }

            // Writes the line's data onto fi: the line name, 1 or 0 for cast and for copper, the
            // protection type as an integer, and an amperage.
            if (string.IsNullOrEmpty(lineName) == false)
            {
                BusbarLine busbarLine1;
                pool.RunOperation(new GetBusbarLine(docs.Doc, lineName), out busbarLine1);
                // A name with no stored line gives no parameters, as in IsInfoFromFitting.
                if (busbarLine1 == null) return null;
                fi.get_Parameter(M_ParameterSet.LineName.Guid).Set(busbarLine1.LineName);
                fi.get_Parameter(M_ParameterSet.CastBusbar.Guid)
                            ?.Set(busbarLine1.SerialType == SerialType.Cast ? 1 : 0);
                fi.get_Parameter(M_ParameterSet.Copper.Guid)
                            ?.Set(busbarLine1.MaterialType == MaterialType.Copper ? 1 : 0);
                fi.get_Parameter(M_ParameterSet.IpType.Guid)
                            ?.Set((int)busbarLine1.ProtectionType);

                if (SetType == SetType.Box55)
                {
                    // With type 615, 615 % 610 is 5, so SelAmpIn applies. With type 632, 632 % 610
                    // is 22 and 632 % 630 is 2, so SelAmpOn applies. Any value below 10 also
                    // passes the first test.
                    if (type % 610 < 10)
                    {
                        fi.get_Parameter(M_ParameterSet.Amperage.Guid).Set(SelAmpIn);
                    }
                    else if (type % 630 < 10)
                    {
                        fi.get_Parameter(M_ParameterSet.Amperage.Guid).Set(SelAmpOn);
                    }
                }
                else
                {
                    // For other set types, the amperage is the line's AmperageType taken as a
                    // number.
                    fi.get_Parameter(M_ParameterSet.Amperage.Guid)?.Set((double)(int)busbarLine1.AmperageType);
                }

                // The method returns null even after writing parameters, so the caller does not
                // run CheckFittings for this fitting.
                return null;
            }
            return null;
        }

        internal virtual bool IsLineNonCorrect(Document doc, int selectedType, Element el)
        {
            // Returns true only when IsIgnoreTypeBusbar is off and el's line name resolves to a
            // cast line, after warning the user. A missing name or an unknown line counts as
            // correct.
            if (!IsIgnoreTypeBusbar)
            {
                string lineName = el.get_Parameter(M_ParameterSet.LineName.Guid)?.AsString();
                if (string.IsNullOrEmpty(lineName) == false)
                {
                    BusbarLine busbarLine;
                    pool.RunOperation(new GetBusbarLine(doc, lineName), out busbarLine);
                    if (busbarLine != null && busbarLine.SerialType == SerialType.Cast)
                    {
                        MessageBox.Show("Данная секция не предназначена для литого шинопровода IP68.", "Внимание!");
                        return true;
                    }
                }
                return false;
            }
            else return false;
        }


        /// <summary>
        /// Присвоение параметров на секции по информации из фитингов
        /// </summary>
        /// <param name="fit">фитинг с информацией</param>
        /// <param name="t">Трансформация найденного узла</param>
        private bool IsInfoFromFitting(Documents docs, FamilyInstance fi, int type, Connector c, FamilyInstance fit, Transform t)
        {
            // Nothing is written unless the fitting has a line name. The method returns true,
            // ending the connector search, only when that name has a stored line.
            string lineName_fit = fit.get_Parameter(M_ParameterSet.LineName.Guid)?.AsString();
            if (string.IsNullOrEmpty(lineName_fit) == false)
            {
                if (SetType == SetType.Box55)
                {
                    if (type % 610 < 10)
                    {
                        fi.get_Parameter(M_ParameterSet.Amperage.Guid).Set(SelAmpIn);
                    }
                    else if (type % 630 < 10)
                    {
                        fi.get_Parameter(M_ParameterSet.Amperage.Guid).Set(SelAmpOn);
                    }
                }

                BusbarLine busbarLine;
                // This lookup uses a fresh Operator rather than pool.
                new Operator().RunOperation(new GetBusbarLine(docs.Doc, lineName_fit), out busbarLine);
                if (busbarLine != null)
                {
                    fi.get_Parameter(M_ParameterSet.LineName.Guid).Set(lineName_fit);

                    // For 680, 680 % 680 is 0, so the line's amperage is used. For 700, 700 % 680
                    // is 20 and 700 % 600 is 100, so it enters the branch below.
                    if (type % 680 < 10)
                    {
                        fi.get_Parameter(M_ParameterSet.Amperage.Guid).Set((double)(int)busbarLine.AmperageType);
                    }
                    else if (type % 600 > 99)
                    {
                        //осмотр коннекторов фитинга трансформатора, 
                        //создание пробелов между штепселями трансформатора в зависимости от амперности присоединяемой секции
                        fi.get_Parameter(M_ParameterSet.Amperage.Guid).Set(0);
                        // Frees fi's connector c from the fitting and remembers the fitting
                        // connector it was joined to.
                        List<Connector> conns = Util.GetConnectors(fit);
                        Connector oppConnector = default;
                        foreach (Connector cc in conns)
                        {
                            if (c.IsConnectedTo(cc))
                            {
                                c.DisconnectFrom(cc);
                                oppConnector = cc;
                            }
                        }

                        if (oppConnector != null)
                        {
                            // Regenerating around the amperage change updates connector positions,
                            // so the move vector reflects the resized section. Then fi is moved so
                            // that c lands on the remembered connector, and the two are rejoined.
                            docs.Doc.Regenerate();
                            fi.get_Parameter(M_ParameterSet.Amperage.Guid).Set((double)(int)busbarLine.AmperageType);
                            docs.Doc.Regenerate();
                            XYZ tt = oppConnector.Origin - c.Origin;
                            // Normalize times length gives back tt itself. For example, (3,4,0)
                            // has length 5 and unit vector (0.6,0.8,0), which gives (3,4,0) again;
                            // with c at the origin and the other connector at (1,0,0), fi moves by
                            // (1,0,0).
                            XYZ mvv = tt.Normalize() * tt.GetLength();

                            ElementTransformUtils.MoveElement(docs.Doc, fi.Id, mvv);
                            oppConnector.ConnectTo(c);
                        }

                        // fit is passed first, so only fi can be rotated.
                        CheckFittings(docs, fit, fi);
                    }
                    return true;
                }
            }
            return false;
        }

        private void CheckFittings(Documents docs, FamilyInstance first, FamilyInstance second)
        {
            // Rotates second, never first, until CheckNORMAL reports the pair as normal,
            // regenerating after each turn. After 20 turns it stops, whatever the result.
            bool isNormal;

            pool.RunOperation(new CheckNORMAL(docs, first, second), out isNormal);
            if (isNormal == false)
            {
                IRepository repoit = SimpleIoc.Default.GetInstance<IRepository>();

                for (int i = 0; 20 > i; i++)
                {
                    if (isNormal) break;
                    pool.RunOperation(new RotateFittingElement(docs, repoit, second));
                    docs.Doc.Regenerate();
                    pool.RunOperation(new CheckNORMAL(docs, first, second), out isNormal);
                }
            }
        }
        #endregion
        #region Util methods
        /// <summary>
        /// Получение MaxMinBoundingBox для коннектора 
        /// </summary>
        private BoundingBoxXYZ GetBoundingBox(XYZ c)
        {
            // Builds an axis-aligned cube centred on c, with half-side Util.MmToFoot(125) along X,
            // Y and Z. The BoundingBoxIntersectsFilter built from it then matches elements whose
            // boxes touch the cube.
            BoundingBoxXYZ result = new BoundingBoxXYZ();

            double searchRadius = Util.MmToFoot(125);
            result.Max = c + (XYZ.BasisX * searchRadius) + (XYZ.BasisY * searchRadius) + (XYZ.BasisZ * searchRadius);
            result.Min = c + ((XYZ.BasisX * searchRadius).Negate() + (XYZ.BasisY * searchRadius).Negate() + (XYZ.BasisZ * searchRadius).Negate());
            return result;
        }
        #endregion
    }
}
