using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Zenvavan.Meltaria.Tools.Busbar.Cmd;
using Zenvavan.Meltaria.Tools.Busbar.Model;
using Zenvavan.Meltaria.Tools.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Busbar.View;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Operation;
using Zenvavan.Service;
using GalaSoft.MvvmLight.Ioc;

namespace Zenvavan.Meltaria.Tools.Busbar.ViewModel
{
    /// <summary>
    /// View to modify the busbar, ask for all the data of the busbar.
    /// </summary>
    public class Vm_EditBusbar : Vm_BodyTools
    {
        /// <summary>
        /// the current Revit document.
        /// </summary>
        Document doc;
        
        /// <summary>
        /// The busbar's line busbar.
        /// </summary>
        private BusbarLine busBarLine;

        /// <summary>
        /// The selected busbar of the busbar line.
        /// </summary>
        private FamilyInstance element;

        /// <summary>
        /// Constructor, is defined the request for the registrations Busbar Line and busbar.
        /// </summary>
        public Vm_EditBusbar()
        {
            try
            {
                //ask to register a busbar line.
                Messenger.Default.Register<BusbarLine>(this, d =>
                {
                    busBarLine = d;

                    // Each selection stays null when no list entry matches the stored value, and
                    // OkCommand then reads .Value from these selections.
                    SelectedSerial = SerialList.FirstOrDefault(e => e.Value == busBarLine.SerialType);
                    SelectedMaterial = MaterialList.FirstOrDefault(e => e.Value == busBarLine.MaterialType);
                    SelectedAmperage = AmperageList.FirstOrDefault(e => e.Value == busBarLine.AmperageType);
                    SelectedProtection = ProtectionList.FirstOrDefault(e => e.Value == busBarLine.ProtectionType);
                });

                //ask to register a busbar.
                Messenger.Default.Register<FamilyInstance>(this, elem =>
                {
                    // This handler reads busBarLine, so the BusbarLine message must arrive before
                    // the FamilyInstance message.
                    element = elem;
                    doc = element.Document;
                    // The name shown starts as the stored line name, which IsBusbarLineNameExist
                    // and SaveBusbar later use to find this line.
                    LineName = busBarLine.LineName;
                });
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.GetBaseException() + e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// Define the command to finish editing the busbar line.
        /// </summary>
        public override RelayCommand OkCommand => new RelayCommand(() =>
        {
            #region checking if all fields were filled.

            // IsNullOrWhiteSpace already covers null and empty, so a name made only of spaces is
            // rejected too.
            if (String.IsNullOrEmpty(LineName) || String.IsNullOrWhiteSpace(LineName))
            {
                MessageBox.Show($"Заполните поле \"Наименование линии\". " +
                                $"Поле не должно быть пустым или состоять из пробелов.", "Внимание!");
                return;
            }

            // Renaming to a name held by another line is refused before any transaction starts, so
            // the document is left untouched.
            if (IsBusbarLineNameExist(doc, busBarLine))
            {
                MessageBox.Show($"В проекте уже имеется линия шинопровода с наименованием \"{LineName}\". " +
                                $"Наименование линии должно быть уникальным.", "Внимание!");
                return;
            }

            #endregion

            using (var _rc = new Operator())
            {
                //the view is hidden to make changes to the document.
                Messenger.Default.Send<Action<Window>>(w => w.Hide());

                try
                {
                    // The group is assimilated into one undo step, so the edit and the later
                    // move-up-and-back appear as a single action.
                    using (TransactionGroup tg = new TransactionGroup(doc, "Редактировать настройки"))
                    {
                        tg.Start();

                        using (Transaction t = new Transaction(doc, "edit"))
                        {
                            t.Start();
                    
                            IRepository _ioc = SimpleIoc.Default.GetInstance<IRepository>();

                            #region get data before the model was cleared.

                            IEnumerable<Element> busbarElements;
                            // The element list is taken right after ClearModel, within the same
                            // transaction, so it reflects the cleared model.
                            _rc
                                .RunOperation(new ClearModel(doc))
                                .RunOperation(new GetAllBusbarElements(doc, _ioc, element), out busbarElements);

                            // Only elements that carry the line-name parameter belong to the line;
                            // anything else is dropped.
                            busbarElements = busbarElements
                                .Where(e => e.get_Parameter(M_ParameterSet.LineName.Guid) != null);

                            // A fitting is a family instance whose type code modulo 600 is over
                            // 100; for example 163 and 310 qualify, while 600 and 700 give 0 and
                            // 100 and do not. A missing type parameter gives null and the element
                            // is skipped.
                            List<FamilyInstance> fits = busbarElements
                                .Where(e => e is FamilyInstance fi &&
                                            fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid)
                                                ?.AsInteger() % 600 > 100)
                                ?.Cast<FamilyInstance>()
                                .ToList();

                            // Cable trays are picked by category id, not by class, so the cast in
                            // the foreach below expects only CableTray instances.
                            IEnumerable<Element> cabletrays = busbarElements
                                .Where(e => e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTray);

                            int count = fits.Count();

                            //Fittings moved up and back to refresh the busbar line.
                            List<FamilyInstance> fiToMove = new List<FamilyInstance>();

                            #endregion

                            //Modify all fittings in the busbar line.
                            for (int i = 0; count > i; i++)
                            {
                                //set selected parameters to the busbars in the line.
                                SetParametersInFitting(fits, i);

                                fiToMove.Add(fits.ElementAt(i));
                            }

                            // The document is regenerated so the new fitting parameters take
                            // effect before tray placement uses them.
                            doc.Regenerate();

                            if (cabletrays != null && cabletrays.Count() > 0)
                            {
                                // Height is read from the selected busbar, and every tray is
                                // placed against that one value.
                                double height = element.get_Parameter(M_ParameterSet.Height.Guid).AsDouble();
                                // Depth follows the series: 120 mm for the 120 series and 125 mm
                                // for every other one, converted to feet for the Revit API.
                                double depth = SelectedSerial.Value == SerialType._120
                                    ? 120.0.MmToFoot()
                                    : 125.0.MmToFoot();
                                foreach (CableTray cabletray in cabletrays)
                                {
                                    cabletray.get_Parameter(M_ParameterSet.LineName.Guid).Set(LineName);
                                    _rc.RunOperation(new RotateCable(doc, cabletray, height, depth));
                                }
                            }

                            // Line settings are saved under the old name, which is the stored key,
                            // and the new name replaces it there.
                            SaveBusbar(doc, busBarLine);

                            t.Commit();

                            // After the commit, the first fitting is moved up one foot and back in
                            // a second transaction to refresh the whole line; with no fittings
                            // this step is skipped.
                            if (fiToMove.Count > 0)
                            {
                                t.Start();
                                ElementTransformUtils.MoveElement(doc, fiToMove.First().Id, XYZ.BasisZ);
                                ElementTransformUtils.MoveElement(doc, fiToMove.First().Id, XYZ.BasisZ.Negate());
                                t.Commit();
                            }
                        }

                        tg.Assimilate();
                    }
                }
                catch (System.Exception exception)
                {
                    MessageBox.Show(exception.GetBaseException() + exception.Message + exception.TargetSite);
                    // Close is also sent by finally, so on failure the window receives it twice.
                    Messenger.Default.Send<Action<Window>>(w => w.Close());
                }
                finally
                {
                    Messenger.Default.Send<Action<Window>>(w => w.Close());
                }
            }
        });

        /// <summary>
        /// Method for setting the selected data to the family parameters.
        /// </summary>
        /// <param name="fits"></param>
        /// <param name="i">a counter</param>
        private void SetParametersInFitting(IEnumerable<FamilyInstance> fits, int i)
        {
            //setting to busbar the serial type with index i.
            fits.ElementAt(i).get_Parameter(M_ParameterSet.CastBusbar.Guid)?.Set(
                SelectedSerial.Value == SerialType._120 ? 1 : 0);
            //setting to busbar the material (aluminum or copper) with index i.
            fits.ElementAt(i).get_Parameter(M_ParameterSet.Copper.Guid)?.Set(
                SelectedMaterial.Value == MaterialType.Copper ? 1 : 0);
            //setting to busbar the protection type with index i.
            fits.ElementAt(i).get_Parameter(M_ParameterSet.IpType.Guid)?.Set((int) SelectedProtection.Value);
            //setting to busbar the line name with index i.
            fits.ElementAt(i).get_Parameter(M_ParameterSet.LineName.Guid)?.Set(LineName);
            //setting to busbar the number amperage (50, 63, 100, 160, 250 amper).
            fits.ElementAt(i).get_Parameter(M_ParameterSet.Amperage.Guid)?.Set((double)(int) SelectedAmperage.Value);
        }

        /// <summary>
        /// Method for regenerating busbar types.
        /// </summary>
        /// <param name="busbarType">A selected in a control busbar.</param>
        /// <returns>True: busbar requires regeneration, False: busbar does not require regeneration.</returns>
        bool Regenerate(BusbarType busbarType)
        {
            // Only these type codes force a regeneration; every other code leaves the document as
            // it is.
            switch (busbarType)
            {
                case BusbarType._161:
                case BusbarType._163:
                case BusbarType._310:
                case BusbarType._321:
                case BusbarType._530:
                case BusbarType._533:
                    doc.Regenerate();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Method for search if the entered given name in a busbar exist among other busbars.
        /// </summary>
        /// <param name="doc">a Revit project.</param>
        /// <param name="busbarLine">busbar_line to ask of lineName.</param>
        /// <returns>True: line already exist; False: line doesn't exist.</returns>
        bool IsBusbarLineNameExist(Document doc, BusbarLine busbarLine)
        {
            // Keeping the current name is never a conflict, even though this line's stored entry
            // already has that name.
            if (LineName == busbarLine.LineName)
            {
                return false;
            }

            // The comparison is an exact, case-sensitive string match against every line stored in
            // the project.
            BusbarLine line = doc.GetData<List<BusbarLine>>(BusbarLine.Guid)
                .FirstOrDefault(e => e.LineName == LineName);

            if (line == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Method for override data in extensible storage.
        /// </summary>
        /// <param name="doc">a Revit project.</param>
        /// <param name="busbarLine">busbar_line for update data in extensible storage.</param>
        /// <returns>True: rewrite the data in extensible storage; False: Not rewrite.</returns>
        bool SaveBusbar(Document doc, BusbarLine busbarLine)
        {
            List<BusbarLine> data = doc.GetData<List<BusbarLine>>(BusbarLine.Guid);
            bool isNewInit = false;

            // The match is on the stored name, so the first entry with the old name is the one
            // rewritten.
            foreach (BusbarLine busbarLine1 in data)
            {
                if (busbarLine1.LineName == busbarLine.LineName)
                {
                    busbarLine1.LineName = LineName;
                    busbarLine1.AmperageType = SelectedAmperage.Value;
                    busbarLine1.SerialType = SelectedSerial.Value;
                    busbarLine1.MaterialType = SelectedMaterial.Value;
                    busbarLine1.ProtectionType = SelectedProtection.Value;

                    isNewInit = true;
                    break;
                }
            }

            // Storage is written only when a matching entry is found; otherwise nothing is saved
            // and the method returns false.
            if (isNewInit)
            {
                doc.EditData(data, BusbarLine.Guid);
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Unregistering stops later BusbarLine and FamilyInstance messages from reaching a
            // view model that is no longer in use.
            Messenger.Default.Unregister(this);
        }
    }
}
