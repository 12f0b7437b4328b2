/*
 * Drives a WPF dialog that lays out a busbar line in Revit. It holds the user's choices of series,
 * configuration, material, rating, protection, position, start offset and line name, and keeps the
 * rating and protection lists consistent through messenger handlers that rebuild them when series
 * or material change. The Revit document and the existing lines arrive through callbacks sent from
 * the constructor. On OK it creates and hides a temporary cable tray with bend fittings from
 * loaded families, then posts Revit's convert-to-cable-tray-run command. When that command ends,
 * the new trays and fittings get the line's parameters, the line record is stored in the
 * document's data, and the temporary tray is deleted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using static Zenvavan.CachedDocs;
using Zenvavan.Meltaria.Base.Data;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Busbar.Cmd;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.Rotate.Cmd;
using Zenvavan.Operation;
using Zenvavan.Script;
using Zenvavan.Service;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Element = Autodesk.Revit.DB.Element;
using DataElement = Zenvavan.Meltaria.Base.Data.Element;

namespace Zenvavan.Meltaria.Tools.Busbar.ViewModel
{
    /// <summary>
    /// The messenger handlers registered in the constructor stay attached to the static
    /// Messenger.Default until Cleanup runs, and the window is reached only through
    /// Action&lt;Window&gt; messages, so the view must register for those.
    /// </summary>
    public class Vm_BodyTools : ViewModelBase
    {

        /// <summary>
        /// Becomes false only when existing-line mode is chosen while stored lines exist; every
        /// other mode change sets it back to true.
        /// </summary>
        bool enableSelect = true;
        /// <summary>
        /// Set only if some recipient answers the Action&lt;Documents&gt; message sent by the
        /// constructor; every Revit call in the commands dereferences it.
        /// </summary>
        Documents docs;

        public List<BusbarLine> LineList { get; set; }

        BusbarLine selLine;
        public BusbarLine SelLine
        {
            get
            {
                // Falls back to the first stored line on first read and caches it; it stays null
                // when LineList is null or empty.
                selLine = selLine ?? LineList?.FirstOrDefault();
                return selLine;
            }
            set
            {
                // Runs before Set, so the dialog fields are reloaded even when the same line is
                // chosen again; a null value throws at value.LineName.
                SetExistLine(value);

                Set(ref selLine, value);
            }
        }
        /// <summary>
        /// Copies a stored line's settings into the selections by matching enum values; each
        /// FirstOrDefault yields null when nothing matches, for example a stored rating that is
        /// outside the list rebuilt for the line's series and material.
        /// </summary>
        private void SetExistLine(BusbarLine value)
        {
            LineName = value.LineName;
            SelectedSerial = SerialList.FirstOrDefault(e => e.Value == value.SerialType);
            // The setting applies the series and the material first so that the messenger handlers
            // rebuild the rating and protection lists before those values are matched.
            SelectedСonfig = СonfigList.FirstOrDefault(e => e.Value == value.ConfigType);
            // Setting the material sends a message whose handler rebuilds AmperageList and
            // ProtectionList and picks defaults, so the stored rating and protection can only be
            // matched on the next two lines.
            SelectedMaterial = MaterialList.FirstOrDefault(e => e.Value == value.MaterialType);
            SelectedAmperage = AmperageList.FirstOrDefault(e => e.Value == value.AmperageType);
            SelectedProtection = ProtectionList.FirstOrDefault(e => e.Value == value.ProtectionType);
        }

        /// <summary>
        /// Gives 125 mm for Type800 and 120 mm for every other series, in feet; it sets both the
        /// width and the height of the temporary tray and is also passed to the rotation check.
        /// </summary>
        double Width { get { return SelectedSerial.Value == SerialType.Type800 ? Util.MmToFoot(125) : Util.MmToFoot(120); } }


        public bool EnableSelect
        {
            get { return enableSelect; }
            set
            {
                
                Set(ref enableSelect, value);
            }
        }


        EnumLineType enumLineType;
        public EnumLineType EnumLineType
        {
            get { return enumLineType; }
            set
            {
                // An existing line is loaded only when there is one to load; otherwise the dialog
                // stays in free-entry state. Set runs last, so the reloaded fields already hold
                // their new values when the mode change is announced.
                if (value == EnumLineType.ExistLine)
                {
                    if (LineList?.Count() > 0)
                    {
                        EnableSelect = false;
                        SetExistLine(SelLine);
                    }
                    else
                    {
                        EnableSelect = true;
                    }
                }
                else
                {
                    EnableSelect = true;
                }

                Set(ref enumLineType, value);
            }
        }

        string _lineName;
        public string LineName
        {
            get { return _lineName; }
            set
            {

                Set(ref _lineName, value);
            }
        }


        double offset;

        public double Offset
        {
            get { return offset; }
            set { Set(ref offset, value); }
        }

        PositionType _position;
        public PositionType PositionType
        {
            get { return _position; }
            set { Set(ref _position, value); }
        }

        IEnumerable<Data<SerialType>> _serialList;
        public IEnumerable<Data<SerialType>> SerialList
        {
            // Built from the enum on first read and kept afterwards.
            get { return _serialList ?? (_serialList = GetDataFromEnum<SerialType>()); }
            set { Set(ref _serialList, value); }
        }

        Data<SerialType> _selSerial;
        public Data<SerialType> SelectedSerial
        {
            // The default picked here is stored without sending a message, so reading it never
            // rebuilds the dependent lists.
            get { return _selSerial ?? (_selSerial = SerialList.FirstOrDefault()); }
            set
            {
                // The message goes out before the field is stored; the serial handler takes the
                // series from the message itself and reads only the material from this object.
                Messenger.Default.Send(value);

                Set(ref _selSerial, value);
            }
        }

        /// <summary>
        /// No lazy default: stays null until a series or material handler fills it.
        /// </summary>
        IEnumerable<Data<ProtectionType>> _protectList;
        public IEnumerable<Data<ProtectionType>> ProtectionList
        {
            get { return _protectList; }
            set { Set(ref _protectList, value); }
        }

        Data<ProtectionType> _selProtect;
        public Data<ProtectionType> SelectedProtection
        {
            get { return _selProtect; }
            set { Set(ref _selProtect, value); }
        }

        /// <summary>
        /// Like ProtectionList, filled only by the series and material handlers.
        /// </summary>
        IEnumerable<Data<AmperageType>> _amperageList;
        public IEnumerable<Data<AmperageType>> AmperageList
        {
            get { return _amperageList; }
            set { Set(ref _amperageList, value); }
        }

        Data<AmperageType> _selAmperage;
        public Data<AmperageType> SelectedAmperage
        {
            get { return _selAmperage; }
            set { Set(ref _selAmperage, value); }
        }

        IEnumerable<Data<ConfigType>> _configList;
        public IEnumerable<Data<ConfigType>> СonfigList
        {
            get { return _configList ?? (_configList = GetDataFromEnum<ConfigType>()); }
            set { Set(ref _configList, value); }
        }

        Data<ConfigType> _selСonfig;
        public Data<ConfigType> SelectedСonfig
        {
            get { return _selСonfig ?? (_selСonfig = СonfigList.FirstOrDefault()); }
            set { Set(ref _selСonfig, value); }
        }

        IEnumerable<Data<MaterialType>> _materialList;
        public IEnumerable<Data<MaterialType>> MaterialList
        {
            get { return _materialList ?? (_materialList = GetDataFromEnum<MaterialType>()); }
            set { Set(ref _materialList, value); }
        }

        Data<MaterialType> _selMaterial;
        public Data<MaterialType> SelectedMaterial
        {
            get { return _selMaterial ?? (_selMaterial = MaterialList.FirstOrDefault()); }
            set
            {
                // Sent before storing; the material handler takes the material from the message
                // and reads the current series from SelectedSerial.
                Messenger.Default.Send(value);

                Set(ref _selMaterial, value);
            }
        }

        /// <summary>
        /// Order matters: the material is set while none of this instance's handlers is registered
        /// yet, then the serial handler is registered and setting SelectedSerial fires it, so the
        /// rating and protection lists exist before the material handler is added.
        /// </summary>
        public Vm_BodyTools()
        {
            try
            {
                SelectedMaterial = MaterialList.FirstOrDefault();
                //Subscribe to serial type change event
                Messenger.Default.Register<Data<SerialType>>(this, value =>
                {
                    // The previous choices are kept so they survive the rebuild. For example,
                    // moving from Type800 to Type1000 with Алюминиевый and a previous rating of
                    // Type400 gives a list from Type1000 to Type6300; Type400 is not in it, so the
                    // first entry, Type1000, is picked.
                    var ampTemp = SelectedAmperage?.Value;
                    var proTemp = SelectedProtection?.Value;
                    // Any series other than Type800 and Type1000 leaves both lists as they are and
                    // only reselects the rating.
                    if (value.Value == SerialType.Type800)
                    {
                        if (SelectedMaterial.Value == MaterialType.Каштановый)
                        {
                            AmperageList = GetDataFromEnum<AmperageType>().Where(e => e.Value <= AmperageType.Type6300);
                        }
                        else
                        {
                            AmperageList = GetDataFromEnum<AmperageType>().Where(e => e.Value >= AmperageType.Type400);
                        }
                        ProtectionList = GetDataFromEnum<ProtectionType>().Where(e => e.Value != ProtectionType.IP68);
                        // When the previous protection is not in the filtered list, the second
                        // entry of that list is picked.
                        SelectedProtection = ProtectionList.FirstOrDefault(e => e.Value == proTemp) ?? ProtectionList.ElementAt(1);
                    }
                    else if (value.Value == SerialType.Type1000)
                    {
                        if (SelectedMaterial.Value == MaterialType.Каштановый)
                        {
                            AmperageList = GetDataFromEnum<AmperageType>().Where(e => e.Value >= AmperageType.Type800 && e.Value <= AmperageType.Type5000);
                        }
                        else
                        {
                            AmperageList = GetDataFromEnum<AmperageType>().Where(e => e.Value >= AmperageType.Type1000 && e.Value <= AmperageType.Type6300);
                        }
                        // Type1000 allows IP68 only, so the protection is forced to it.
                        ProtectionList = GetDataFromEnum<ProtectionType>().Where(e => e.Value == ProtectionType.IP68);
                        SelectedProtection = ProtectionList.FirstOrDefault();
                    }

                    // Enum.GetValues returns values in ascending order, so the fallback is the
                    // lowest rating left after filtering.
                    SelectedAmperage = AmperageList.FirstOrDefault(e => e.Value == ampTemp) ?? AmperageList.FirstOrDefault();
                });

                SelectedSerial = SerialList.FirstOrDefault();
                //Subscribe to material type change event
                Messenger.Default.Register<Data<MaterialType>>(this, value =>
                {
                    var ampTemp = SelectedAmperage?.Value;
                    var proTemp = SelectedProtection?.Value;

                    if (value.Value == MaterialType.Каштановый)
                    {
                        // Same rule table as the serial handler, entered from the material side:
                        // the series is read from SelectedSerial, and any series other than
                        // Type800 takes the Type1000 branch.
                        if (SelectedSerial.Value == SerialType.Type800)
                        {
                            AmperageList = GetDataFromEnum<AmperageType>().Where(e => e.Value <= AmperageType.Type6300);
                            ProtectionList = GetDataFromEnum<ProtectionType>().Where(e => e.Value != ProtectionType.IP68);
                            SelectedProtection = ProtectionList.FirstOrDefault(e => e.Value == proTemp) ?? ProtectionList.ElementAt(1);
                        }
                        else
                        {
                            AmperageList = GetDataFromEnum<AmperageType>().Where(e => e.Value >= AmperageType.Type800 && e.Value <= AmperageType.Type5000);
                            ProtectionList = GetDataFromEnum<ProtectionType>().Where(e => e.Value == ProtectionType.IP68);
                            SelectedProtection = ProtectionList.FirstOrDefault();
                        }
                    }
                    else if (value.Value == MaterialType.Алюминиевый)
                    {
                        if (SelectedSerial.Value == SerialType.Type800)
                        {
                            AmperageList = GetDataFromEnum<AmperageType>().Where(e => e.Value >= AmperageType.Type400);
                            ProtectionList = GetDataFromEnum<ProtectionType>().Where(e => e.Value != ProtectionType.IP68);
                            SelectedProtection = ProtectionList.FirstOrDefault(e => e.Value == proTemp) ?? ProtectionList.ElementAt(1);
                        }
                        else
                        {
                            AmperageList = GetDataFromEnum<AmperageType>().Where(e => e.Value >= AmperageType.Type1000 && e.Value <= AmperageType.Type6300);
                            ProtectionList = GetDataFromEnum<ProtectionType>().Where(e => e.Value == ProtectionType.IP68);
                            SelectedProtection = ProtectionList.FirstOrDefault();
                        }
                    }

                    // Keeps the previous rating when the rebuilt list still has it, otherwise
                    // takes the lowest remaining one.
                    SelectedAmperage = AmperageList.FirstOrDefault(e => e.Value == ampTemp) ?? AmperageList.FirstOrDefault();
                });


                //Get document
                Messenger.Default.Send<Action<Documents>>(d =>
                {
                    // The messenger calls its recipients synchronously, so docs is set before the
                    // constructor continues, or stays null if nobody is registered.
                    docs = d;
                });

                //Get lines
                Messenger.Default.Send<Action<List<BusbarLine>>>(b =>
                {
                    // Same pattern as docs; LineList stays null when no recipient answers.
                    LineList = b;
                });


                // Assigned through the property, so selection is enabled as well.
                EnumLineType = EnumLineType.NewLine;
            }
            catch(Exception ex)
            {
                // Any failure in setup is only shown; the object is still created, with whatever
                // state was reached.
                MessageBox.Show($"{ex.GetBaseException()}{ex.Message}{ex.StackTrace}");
            }


        }

        /// <summary>
        /// Each call builds a new list of new Data objects, so selections are matched by Value and
        /// never by reference.
        /// </summary>
        List<Data<T>> GetDataFromEnum<T>() where T : struct, IConvertible
        {
            // One Data wrapper per enum value, in the order Enum.GetValues returns them; members
            // that are other names of one value give one entry.
            var values = from T enumValue in Enum.GetValues(typeof(T)).Cast<T>().Distinct() select new Data<T>(enumValue);
            return values.ToList();            
        }

        #region Начальные параметры

        /// <summary>
        /// Each read builds a new command. The dialog is hidden while the user picks a point on an
        /// element; the point's Z in internal feet becomes the offset in millimetres, rounded to 3
        /// decimals, so Z = 1 foot gives 304.8.
        /// </summary>
        public RelayCommand PointCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Messenger.Default.Send<Action<Window>>(w =>
                    {
                        w.Hide();
                        try
                        {
                            // Cancelling the pick throws, which the empty catch swallows; the
                            // offset then keeps its old value.
                            XYZ p1 = docs.Selection.PickObject(ObjectType.PointOnElement, "Укажите точку, что бы задать стартовое смещение").GlobalPoint;

                            double sO = Util.FootToMm(p1.Z);
                            Offset = Math.Round(sO, 3);
                        }
                        catch { }
                        finally
                        {
                            // ShowDialog in finally reopens the dialog modally whether or not the
                            // pick succeeded.
                            w.ShowDialog();
                        }
                    });
                });
            }
        }
        #endregion

        public virtual RelayCommand OkCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // IsNullOrWhiteSpace alone already covers the empty case.
                    if (string.IsNullOrEmpty(LineName) || string.IsNullOrWhiteSpace(LineName))
                    {
                        MessageBox.Show($"Заполните поле \"Название линии\". Поле не должно быть пустым или состоять из пробелов.", "Внимание!");
                        return;
                    }

                    // Duplicate names are rejected only for new lines; an existing line with the
                    // same name is replaced later in AddData.
                    if (EnumLineType == EnumLineType.NewLine)
                    {
                        if (LineList?.Count() > 0)
                        {
                            if (LineList.FirstOrDefault(e => e.LineName == LineName) != null)
                            {
                                MessageBox.Show($"В проекте уже имеется линия шинопровода с наименованием \"{LineName}\". Новая линия должна иметь уникальное наименование.", "Внимание!");
                                return;
                            }
                        }
                    }

                    using (var pool = new Operator())
                    {
                        try
                        {
                            // The record is built from the current selections before any model
                            // change; SelectedSerial, SelectedAmperage, SelectedConfig,
                            // SelectedMaterial and SelectedProtection must all be non-null here.
                            BusbarLine line = new BusbarLine()
                            {
                                LineName = LineName,
                                SerialType = SelectedSerial.Value,
                                AmperageType = SelectedAmperage.Value,
                                ConfigType = SelectedСonfig.Value,
                                MaterialType = SelectedMaterial.Value,
                                PositionType = PositionType,
                                ProtectionType= SelectedProtection.Value
                            };

                            // Hides the dialog so the user can watch the posted command.
                            Messenger.Default.Send<Action<Window>>(w =>
                            {
                                w.Hide();
                            });


                            CableTray cable = null;


                            // Assimilate merges the inner transaction into one undo entry named by
                            // the group.
                            using (TransactionGroup tg = new TransactionGroup(docs.Doc, "Сохранить настройки"))
                            {
                                tg.Start();
                                using (Transaction tr = new Transaction(docs.Doc, $"save"))
                                {
                                    tr.Start();
                                    // ClearModel runs before the temporary tray is created, inside
                                    // the same transaction.
                                    pool.RunOperation(new ClearModel(docs.Doc));
                                    cable = GetConduit(docs);
                                    pool.RunOperation(poo =>
                                    {
                                        var view = docs.Doc.ActiveView;
                                        // The temporary tray is hidden in the active view only
                                        // where Revit allows it.
                                        if (cable.CanBeHidden(view))
                                        {
                                            view.HideElements(new ElementId[] { cable.Id });
                                        }
                                    });
                                    tr.Commit();
                                }
                                tg.Assimilate();
                            }
                            
                            // Runs after the transaction group is closed; it only posts a command,
                            // and the tagging happens later in the CommandEnded handler.
                            PostAddConduit(docs, cable, line, pool);
                        }
                        catch (Exception ex)
                        {
                            // The finally block also sends a close request, so after an error the
                            // close message is sent twice.
                            MessageBox.Show($"{ex.GetBaseException()}{ex.Message}{ex.TargetSite}");
                            Messenger.Default.Send(new Action<Window>(w => { w.Close(); }));
                        }
                        finally
                        {
                            // This also closes the dialog on success, before the posted command
                            // has run.
                            Messenger.Default.Send(new Action<Window>(w => { w.Close(); }));
                        }
                    }


                });
            }
        }

        /// <summary>
        /// Chained steps: find the cache folder, then the shared parameter file, then bind the
        /// line-name parameter. Next it fetches two base busbar elements for the chosen position,
        /// loads their family for the symbol ids, and gets or creates the tray type. It then
        /// creates a tray whose width and height are both Width at the offset in feet, and assigns
        /// symbol ids 0 and 1 as the default horizontal bend and elbow. It returns the created
        /// tray.
        /// </summary>
        CableTray GetConduit(Documents Docs)
        {
            using (var pool = new Operator())
            {
                var repo = SimpleIoc.Default.GetInstance<IRepository>();
                var elements = new List<DataElement>();


                IEnumerable<ElementId> symbolIds = null;

                pool.RunOperation<string>(new GetApplicationCacheFolder(), out string foldPath)
                    .RunOperation<string>(new GetSharedParametersFile(foldPath), out string spPath)
                    .RunOperation(new SetParameterLineName(Docs, spPath, M_ParameterSet.LineName.Guid))
                    .RunOperation(poo =>
                    {
                        // The element added first becomes symbol 0 (horizontal bend) and the
                        // second becomes symbol 1 (elbow), assuming the loading step keeps list
                        // order.
                        if (PositionType == PositionType.Плашмя)
                        {
                            poo.RunOperation<DataElement>(new GetBaseBusbar(repo, BusbarType.Type12_Flat_200), out DataElement s).RunOperation<DataElement>(new GetBaseBusbar(repo, BusbarType.Type12_Flat_300), out DataElement f);
                            elements.Add(s);
                            elements.Add(f);
                        }
                        else
                        {
                            poo.RunOperation<DataElement>(new GetBaseBusbar(repo, BusbarType.Type10_Inverted_200), out DataElement s).RunOperation<DataElement>(new GetBaseBusbar(repo, BusbarType.Type10_Inverted_300), out DataElement f);
                            elements.Add(s);
                            elements.Add(f);
                        }
                    })
                    //Загружаем временное семейство, извлекаем из него все типоразмеры и возвращаем их ID
                    .RunOperation(poo =>
                    {
                        // Done in a lambda so the result lands in the captured variable before the
                        // later steps read it; symbolIds?.ElementAt passes null when nothing was
                        // loaded.
                        symbolIds = GetSymbolIds(Docs, elements);
                    })
                    .RunOperation<CableTrayType>(new GetOrCreateConduitType(Docs), out CableTrayType type)
                    .RunOperation<CableTray>(new CreateTempConduit(Docs, type, Width, Width, Util.MmToFoot(Offset)), out CableTray cable)
                    .RunOperation(new SetCurveTypeToCable(Docs, cable, BuiltInParameter.RBS_CURVETYPE_DEFAULT_HORIZONTAL_BEND_PARAM, symbolIds?.ElementAt(0)))
                    .RunOperation(new SetCurveTypeToCable(Docs, cable, BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM, symbolIds?.ElementAt(1)));

                return cable;
            }
        }


        /// <summary>
        /// Wraps the family-loading operation in its own operator and returns the ids it produces.
        /// </summary>
        IEnumerable<ElementId> GetSymbolIds(Documents Docs, List<DataElement> list)
        {
            using (var pool = new Operator())
            {
                pool.RunOperation<IEnumerable<ElementId>>(new LoadFamilyAndGetItSymbolIds(Docs.Doc, list), out IEnumerable<ElementId> symbolIds);
                return symbolIds;
            }
        }

        /// <summary>
        /// Takes a snapshot of every tray and tray fitting id before the conversion so the handler
        /// can tell which elements the command added. It then selects the temporary tray and posts
        /// ConvertToCableTrayRun. The monitor's CommandEnded event does the tagging, saving and
        /// deletion after Revit has run the command.
        /// </summary>
        void PostAddConduit(Documents docs, CableTray cable, BusbarLine line, IOperator pool)
        {
            ICollection<ElementId> old_cables = new FilteredElementCollector(docs.Doc)
                .OfCategory(BuiltInCategory.OST_CableTray)
                .OfClass(typeof(CableTray))
                .ToElementIds();

            ICollection<ElementId> old_fittings = new FilteredElementCollector(docs.Doc)
                .OfCategory(BuiltInCategory.OST_CableTrayFitting)
                .OfClass(typeof(FamilyInstance))
                .ToElementIds();

            docs.Selection.SetElementIds(new List<ElementId> { cable.Id });
            RevitCommandId command = RevitCommandId.LookupPostableCommandId(PostableCommand.ConvertToCableTrayRun);

            RevitCommandEndedMonitor monitor = new RevitCommandEndedMonitor(docs.Uiapp);
            // Runs only after the posted command ends, which is after this method has returned;
            // the line and cable are captured from this call.
            monitor.CommandEnded += new EventHandler((sender, eventArgs) =>
            {
                using (Transaction newtr = new Transaction(docs.Doc, "Назначить имя линии"))
                {
                    try
                    {

                        // ToElements returns a list, which allows the Remove call below.
                        var new_cables = new FilteredElementCollector(docs.Doc)
                                        .OfCategory(BuiltInCategory.OST_CableTray)
                                        .OfClass(typeof(CableTray))
                                        .ToElements();

                        // Lazy query; it is evaluated when PostProcessingBusbar enumerates it,
                        // inside the started transaction.
                        var new_fittings = new FilteredElementCollector(docs.Doc)
                                            .OfCategory(BuiltInCategory.OST_CableTrayFitting)
                                            .OfClass(typeof(FamilyInstance))
                                            .Cast<FamilyInstance>();


                        // Takes the temporary tray out of the after-list so it is neither tagged
                        // nor treated as part of the run.
                        new_cables.Remove(new_cables.FirstOrDefault(e => e.Id.IntegerValue == cable.Id.IntegerValue));

                        newtr.Start();

                        // Tagging and saving share one transaction, so a failure in either rolls
                        // back both.
                        PostProcessingBusbar(docs, pool, old_cables, old_fittings, new_cables, new_fittings);
                        AddData(docs, line);
                        newtr.Commit();

                    }
                    catch (Exception ex)
                    {
                        // Rolls back only a transaction that actually started, so a failure before
                        // Start does not cause a second error here.
                        if (newtr.GetStatus() == TransactionStatus.Started) newtr.RollBack();
                        MessageBox.Show($"{ex.GetBaseException()}{ex.Message}{ex.StackTrace}");
                    }
                    finally
                    {
                        // The temporary tray is deleted even when tagging fails; a failed tagging
                        // is rolled back first.
                        newtr.Start();
                        docs.Doc.Delete(cable.Id);
                        newtr.Commit();
                    }

                }
                // Sent after the temporary tray is deleted, once the posted command has finished.
                Messenger.Default.Send(new Action<Window>(w => { w.Close(); }));
            });


            docs.Uiapp.PostCommand(command);
        }


        /// <summary>
        /// Passes the before ids and after elements to GetNewCables and GetNewFittings and works
        /// only on what they return. Trays get the line name, while fittings get the full parameter
        /// set. Regenerate runs before the first fitting's height is read, so the value reflects
        /// the edits. The rotation check then runs from that first fitting with that height and
        /// Width, and is skipped when there are no new fittings.
        /// </summary>
        void PostProcessingBusbar(Documents docs, IOperator pool, IEnumerable<ElementId> o_cable, IEnumerable<ElementId> o_fitts, IEnumerable<Element> n_cables, IEnumerable<FamilyInstance> n_fitts)
        {

            pool.RunOperation<IEnumerable<Element>>(new GetNewCables(o_cable, n_cables), out IEnumerable<Element> cables)
                .RunOperation<IEnumerable<FamilyInstance>>(new GetNewFittings(o_fitts, n_fitts), out IEnumerable<FamilyInstance> fittings);


            foreach (var item in cables)
            {
                item.get_Parameter(M_ParameterSet.LineName.Guid).Set(LineName);
            }
            foreach (var item in fittings)
            {
                SetParameters(item);
            }

            docs.Doc.Regenerate();

            if (fittings.Count() > 0)
            {
                var line_z = fittings.FirstOrDefault().get_Parameter(M_ParameterSet.Height.Guid).AsDouble();
                var repo = SimpleIoc.Default.GetInstance<IRepository>();
                pool.RunOperation(new CheckAndRotateAllElements2(docs, pool, repo, fittings.FirstOrDefault(), line_z, Width));
            }

        }

        /// <summary>
        /// Writes the line name, CastBusbar as 1 for Type1000 and 0 otherwise, IpType as the
        /// protection enum's integer, and Amperage as the rating enum's integer converted to
        /// double.
        /// </summary>
        internal void SetParameters(FamilyInstance el)
        {
            el.get_Parameter(M_ParameterSet.LineName.Guid).Set(LineName);
            el.get_Parameter(M_ParameterSet.CastBusbar.Guid).Set(SelectedSerial.Value == SerialType.Type1000 ? 1 : 0);
            // The Copper parameter gets 1 for copper and 0 for aluminium.
            el.get_Parameter(M_ParameterSet.Copper.Guid).Set(SelectedMaterial.Value == MaterialType.Copper ? 1 : 0);
            el.get_Parameter(M_ParameterSet.IpType.Guid).Set((int)SelectedProtection.Value);
            el.get_Parameter(M_ParameterSet.Amperage.Guid).Set((double)(int)SelectedAmperage.Value);
        }

        /// <summary>
        /// Adds or replaces a line record in the document's data. With nothing stored it creates a
        /// one-item list; a record with the same name is replaced in place, otherwise the new one
        /// is appended. With duplicate names stored, only the first match is replaced.
        /// </summary>
        void AddData(Documents docs, BusbarLine line)
        {
            var oldData = docs.Doc.GetData<List<BusbarLine>>(BusbarLine.Guid);

            if (oldData == null)
            {

                docs.Doc.SetData(new List<BusbarLine>() { line }, BusbarLine.Guid);
                return;
            }

            var current = oldData.FirstOrDefault(e => e.LineName == line.LineName);

            if (current != null)
            {
                oldData[oldData.IndexOf(current)] = line;
                docs.Doc.EditData(oldData, BusbarLine.Guid);
                return;
            }

            oldData.Add(line);
            docs.Doc.EditData(oldData, BusbarLine.Guid);
        }



        /// <summary>
        /// Unregistering removes both selection handlers; without it the static messenger keeps
        /// this instance alive, and its handlers would still react to series and material messages.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            Messenger.Default.Unregister(this);

        }



    }
}
