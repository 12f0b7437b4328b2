// Stand-in for Revit's RevitAPI.dll: the document, an in-memory element registry with transactions,
// family loading from the host's family catalogue, deletion and saving.
// Written for this project from its callers; not Autodesk code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.StandIn;

namespace Autodesk.Revit.DB
{
    public class SaveAsOptions
    {
        public SaveAsOptions()
        {
        }

        public bool OverwriteExistingFile { get; set; }

        public bool Compact { get; set; }

        public ElementId PreviewViewId { get; set; } = ElementId.InvalidElementId;
    }

    /// <summary>
    /// A project or family document held in memory. Model changes need an open Transaction
    /// (ModificationOutsideTransactionException otherwise) unless the host turns EnforceTransactions off;
    /// Transaction/TransactionGroup RollBack restores a snapshot of every element (parameters, locations,
    /// types, connectors and links, extensible storage) and of the document-level data.
    /// </summary>
    public class Document
    {
        private SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        private int nextId = 1;
        private int hostDepth;
        private View activeView;
        private FamilyDefinition familyDefinition;

        internal Document(Autodesk.Revit.ApplicationServices.Application application, string pathName, string title, bool isFamilyDocument)
        {
            Application = application;
            PathName = pathName ?? string.Empty;
            Title = title;
            IsFamilyDocument = isFamilyDocument;
            Create = new Autodesk.Revit.Creation.Document(this);
            ParameterBindings = new BindingMap(this);
            TraySizes = new CableTraySizes(this);
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }

        public Autodesk.Revit.Creation.Document Create { get; }

        public Settings Settings { get; } = new Settings();

        public BindingMap ParameterBindings { get; }

        public bool IsFamilyDocument { get; }

        /// <summary>Family editor API; null for a project document.</summary>
        public FamilyManager FamilyManager { get; private set; }

        /// <summary>The family being edited; null for a project document.</summary>
        public Family OwnerFamily { get; private set; }

        public string PathName { get; private set; }

        /// <summary>The file name including its extension (e.g. "Busbar.rfa"); for an unsaved document the given title.</summary>
        public string Title { get; private set; }

        public View ActiveView => activeView != null && activeView.IsValidObject ? activeView : null;

        internal bool IsModifiable => OpenTransaction != null;

        public Element GetElement(ElementId id)
        {
            if (id == null)
            {
                return null;
            }
            return elements.TryGetValue(id.IntegerValue, out Element element) ? element : null;
        }

        public Element GetElement(Reference reference)
        {
            return reference == null ? null : GetElement(reference.ElementId);
        }

        /// <summary>Deletes the element and what depends on it (symbols of a family, instances of a type); returns all deleted ids.</summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            return Delete(new[] { elementId });
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            if (elementIds == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(elementIds));
            }
            List<Element> targets = new List<Element>();
            foreach (ElementId id in elementIds)
            {
                Element element = GetElement(id);
                if (element == null)
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The element " + id + " does not exist in the document.", nameof(elementIds));
                }
                targets.Add(element);
            }
            EnsureModifiable();
            List<ElementId> deleted = new List<ElementId>();
            foreach (Element element in targets)
            {
                if (ContainsElement(element))
                {
                    RemoveElementTree(element, deleted);
                }
            }
            return deleted;
        }

        /// <summary>
        /// Loads the family whose definition the host catalogue has for this path (see FamilyCatalogue); the
        /// family is named after the file. Returns false (family null) when the path resolves to nothing.
        /// When a family of that name is already loaded, options.OnFamilyFound decides whether it is reloaded
        /// (new types added, type parameter values overwritten when asked, connector layouts refreshed).
        /// </summary>
        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            family = null;
            if (familyLoadOptions == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyLoadOptions));
            }
            if (IsFamilyDocument)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Loading a family into a family document is not supported by the stand-in.");
            }
            EnsureModifiable();
            if (!Application.FamilyCatalogue.TryResolve(filename, out FamilyDefinition definition))
            {
                return false;
            }
            string familyName = Path.GetFileNameWithoutExtension(filename.Replace('\\', '/'));
            return LoadDefinition(definition, familyName, familyLoadOptions, out family);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Revit, which regenerates the model so that geometry
        /// and dependent values reflect earlier changes.
        /// </summary>
        public void Regenerate()
        {
        }

        /// <summary>
        /// Writes the document to a file (a small stand-in file). For a family document the saved family
        /// (with the FamilyManager's current values and formulas) is registered so LoadFamily can load the file
        /// or a copy of it. The document then takes the new path and title.
        /// </summary>
        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The path is empty.", nameof(filepath));
            }
            if (OpenTransaction != null || OpenGroups.Count > 0)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document cannot be saved while a transaction or transaction group is open.");
            }
            // Only OverwriteExistingFile is read; Compact and PreviewViewId have no effect in this
            // stub, whereas Revit uses them to compact the saved file and to choose the view for
            // its preview.
            bool overwrite = options?.OverwriteExistingFile ?? false;
            bool samePath = string.Equals(Path.GetFullPath(filepath), string.IsNullOrEmpty(PathName) ? null : Path.GetFullPath(PathName), StringComparison.Ordinal);
            if (File.Exists(filepath) && !overwrite && !samePath)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The file already exists and OverwriteExistingFile is not set.");
            }
            if (IsFamilyDocument)
            {
                Application.FamilyCatalogue.WriteFile(filepath, BuildSavedDefinition(filepath));
            }
            else
            {
                File.WriteAllText(filepath, "# Revit stand-in project file\ntitle=" + Title + "\n");
            }
            PathName = filepath;
            Title = Path.GetFileName(filepath);
        }

        public override string ToString()
        {
            return (IsFamilyDocument ? "Family document " : "Project document ") + Title;
        }

        #region Stand-in host side (not Revit API)

        /// <summary>
        /// Stand-in host side: when true (the default, as in Revit) model changes outside an open Transaction
        /// throw ModificationOutsideTransactionException.
        /// </summary>
        public bool EnforceTransactions { get; set; } = true;

        /// <summary>Stand-in host side: runs the action as the host (no transaction needed).</summary>
        public void RunAsHost(Action action)
        {
            hostDepth++;
            try
            {
                action();
            }
            finally
            {
                hostDepth--;
            }
        }

        /// <summary>Stand-in host side: loads a family definition directly (named after definition.Name); symbols start inactive.</summary>
        public Family AddFamily(FamilyDefinition definition)
        {
            Family family = null;
            RunAsHost(() => LoadDefinition(definition, definition.Name, null, out family));
            return family;
        }

        /// <summary>Stand-in host side: places an instance of the symbol with the given transform (no activation or transaction needed).</summary>
        public FamilyInstance PlaceInstance(FamilySymbol symbol, Transform transform)
        {
            FamilyInstance instance = null;
            RunAsHost(() => instance = CreateInstance(symbol, transform, LevelBelow(transform.Origin.Z)));
            return instance;
        }

        public FamilyInstance PlaceInstance(FamilySymbol symbol, XYZ point)
        {
            return PlaceInstance(symbol, Transform.CreateTranslation(point));
        }

        /// <summary>Stand-in host side: a new cable tray type (with the default-fitting parameters).</summary>
        public CableTrayType AddCableTrayType(string name)
        {
            CableTrayType type = CableTrayType.CreateInternal(this, name);
            AddElement(type);
            return type;
        }

        /// <summary>Stand-in host side: a new view (View3D for ThreeD, else a ViewPlan).</summary>
        public View AddView(ViewType viewType, string name)
        {
            View view = viewType == ViewType.ThreeD ? (View)new View3D(this, name) : new ViewPlan(this, viewType, name);
            AddElement(view);
            if (activeView == null)
            {
                activeView = view;
            }
            return view;
        }

        /// <summary>Stand-in host side: a new level.</summary>
        public Level AddLevel(string name, double elevation)
        {
            Level level = new Level(this, elevation, name);
            AddElement(level);
            return level;
        }

        #endregion

        internal Transaction OpenTransaction { get; set; }

        internal Stack<TransactionGroup> OpenGroups { get; } = new Stack<TransactionGroup>();

        internal ConnectionGraph Connections { get; } = new ConnectionGraph();

        internal CableTraySizes TraySizes { get; }

        internal void SetActiveView(View view)
        {
            activeView = view;
        }

        internal void EnsureModifiable()
        {
            if (EnforceTransactions && hostDepth == 0 && OpenTransaction == null)
            {
                throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException();
            }
        }

        internal bool ContainsElement(Element element)
        {
            return element != null && element.Id != null && elements.TryGetValue(element.Id.IntegerValue, out Element found) && ReferenceEquals(found, element);
        }

        internal IEnumerable<Element> AllElements()
        {
            return elements.Values.ToList();
        }

        internal IEnumerable<T> ElementsOf<T>()
            where T : Element
        {
            return elements.Values.OfType<T>();
        }

        internal void AddElement(Element element)
        {
            element.Id = new ElementId(nextId++);
            elements.Add(element.Id.IntegerValue, element);
            ParameterBindings.ApplyAll(element);
        }

        internal void RemoveElementTree(Element element, List<ElementId> deleted = null)
        {
            foreach (Element dependent in element.GetDependents())
            {
                if (ContainsElement(dependent))
                {
                    RemoveElementTree(dependent, deleted);
                }
            }
            if (element is IConnectorOwner owner)
            {
                foreach (Connector connector in owner.OwnedConnectors)
                {
                    Connections.DisconnectAll(connector);
                }
            }
            elements.Remove(element.Id.IntegerValue);
            deleted?.Add(element.Id);
        }

        /// <summary>Elevation of the level with that id, or of the lowest level, or 0.</summary>
        internal double ReferenceElevation(ElementId levelId)
        {
            if (GetElement(levelId) is Level level)
            {
                return level.Elevation;
            }
            Level first = ElementsOf<Level>().OrderBy(l => l.Elevation).FirstOrDefault();
            return first?.Elevation ?? 0;
        }

        /// <summary>The highest level at or below the elevation (else the lowest level, else none).</summary>
        internal ElementId LevelBelow(double z)
        {
            List<Level> levels = ElementsOf<Level>().OrderBy(l => l.Elevation).ToList();
            Level level = levels.LastOrDefault(l => l.Elevation <= z + 1e-9) ?? levels.FirstOrDefault();
            return level?.Id ?? ElementId.InvalidElementId;
        }

        internal Line CheckRun(XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            if (startPoint == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(startPoint));
            }
            if (endPoint == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(endPoint));
            }
            if (!(GetElement(levelId) is Level))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The level id is not a level of this document.", nameof(levelId));
            }
            if (startPoint.DistanceTo(endPoint) < Curve.ShortCurveTolerance)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The start and end points are too close.", nameof(endPoint));
            }
            return Line.CreateBound(startPoint, endPoint);
        }

        internal FamilyInstance CreateInstance(FamilySymbol symbol, Transform transform, ElementId levelId)
        {
            if (symbol == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(symbol));
            }
            if (!ReferenceEquals(symbol.Document, this) || !symbol.IsValidObject)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The symbol is not in this document.", nameof(symbol));
            }
            FamilyInstance instance = new FamilyInstance(this, symbol, transform, levelId);
            instance.Initialize();
            AddElement(instance);
            return instance;
        }

        internal DocumentSnapshot Capture()
        {
            return new DocumentSnapshot
            {
                Elements = elements.Values.ToList(),
                States = elements.Values.ToDictionary(e => e, e => e.CaptureState()),
                Connections = Connections.Capture(),
                Bindings = ParameterBindings.Capture(),
                TraySizes = TraySizes.Sizes.ToList(),
                FamilyManager = FamilyManager?.Capture(),
                ActiveView = activeView,
            };
        }

        internal void Restore(DocumentSnapshot snapshot)
        {
            elements = new SortedDictionary<int, Element>(snapshot.Elements.ToDictionary(e => e.Id.IntegerValue, e => e));
            foreach (KeyValuePair<Element, ElementState> pair in snapshot.States)
            {
                pair.Key.RestoreState(pair.Value);
            }
            Connections.Restore(snapshot.Connections);
            ParameterBindings.Restore(snapshot.Bindings);
            TraySizes.Sizes = snapshot.TraySizes.ToList();
            if (FamilyManager != null)
            {
                FamilyManager.Restore(snapshot.FamilyManager);
            }
            activeView = snapshot.ActiveView;
        }

        /// <summary>Sets up a family document from a definition (called by Application.CreateFamilyDocument).</summary>
        internal void InitializeFamilyDocument(FamilyDefinition definition)
        {
            familyDefinition = definition.Clone();
            List<string> typeNames = familyDefinition.Symbols.Select(s => s.Name).ToList();
            FamilyManager manager = new FamilyManager(this, typeNames);
            foreach (ParameterTemplate template in familyDefinition.InstanceParameters)
            {
                FamilyParameter parameter = new FamilyParameter(template.Clone(), true);
                foreach (string typeName in typeNames)
                {
                    parameter.Values[typeName] = Parameter.Coerce(template.StorageType, template.Value);
                }
                manager.Add(parameter);
            }
            foreach (FamilySymbolDefinition symbol in familyDefinition.Symbols)
            {
                foreach (ParameterTemplate template in symbol.TypeParameters)
                {
                    FamilyParameter parameter = manager.Parameters.FirstOrDefault(p => p.Template.SameKeyAs(template));
                    if (parameter == null)
                    {
                        parameter = new FamilyParameter(template.Clone(), false);
                        manager.Add(parameter);
                    }
                    parameter.Values[symbol.Name] = Parameter.Coerce(template.StorageType, template.Value);
                }
            }
            if (manager.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION) == null)
            {
                manager.Add(new FamilyParameter(ParameterTemplate.BuiltIn(BuiltInParameter.ALL_MODEL_DESCRIPTION, StorageType.String), false));
            }
            FamilyManager = manager;

            Family owner = new Family(this, familyDefinition.Name, familyDefinition);
            owner.AddBuiltInParameter(BuiltInParameter.FAMILY_ALWAYS_VERTICAL, StorageType.Integer, familyDefinition.AlwaysVertical ? 1 : 0);
            AddElement(owner);
            OwnerFamily = owner;
        }

        private bool LoadDefinition(FamilyDefinition definition, string familyName, IFamilyLoadOptions options, out Family family)
        {
            Family existing = ElementsOf<Family>().FirstOrDefault(f => f.Name == familyName);
            if (existing == null)
            {
                family = new Family(this, familyName, definition.Clone());
                AddElement(family);
                foreach (FamilySymbolDefinition symbolDefinition in family.Definition.Symbols)
                {
                    AddSymbol(family, symbolDefinition);
                }
                return true;
            }

            bool inUse = existing.Symbols.Any(s => ElementsOf<FamilyInstance>().Any(i => ReferenceEquals(i.Symbol, s)));
            bool overwrite = true;
            if (options != null && !options.OnFamilyFound(inUse, out overwrite))
            {
                family = existing;
                return false;
            }
            FamilyDefinition fresh = definition.Clone();
            existing.Definition = fresh;
            foreach (FamilySymbolDefinition symbolDefinition in fresh.Symbols)
            {
                FamilySymbol symbol = existing.Symbols.FirstOrDefault(s => s.Name == symbolDefinition.Name);
                if (symbol == null)
                {
                    AddSymbol(existing, symbolDefinition);
                    continue;
                }
                symbol.Layout = symbolDefinition;
                foreach (ParameterTemplate template in symbolDefinition.TypeParameters)
                {
                    Parameter parameter = template.Guid.HasValue ? symbol.get_Parameter(template.Guid.Value) : symbol.get_Parameter(template.BuiltInParameter);
                    if (parameter == null)
                    {
                        symbol.AddParameter(template.CreateOn(symbol));
                    }
                    else if (overwrite)
                    {
                        parameter.RawValue = Parameter.Coerce(template.StorageType, template.Value);
                    }
                }
            }
            family = existing;
            return true;
        }

        private void AddSymbol(Family family, FamilySymbolDefinition symbolDefinition)
        {
            FamilySymbol symbol = new FamilySymbol(this, family, symbolDefinition.Name, symbolDefinition);
            foreach (ParameterTemplate template in symbolDefinition.TypeParameters)
            {
                symbol.AddParameter(template.CreateOn(symbol));
            }
            AddElement(symbol);
        }

        private FamilyDefinition BuildSavedDefinition(string filepath)
        {
            FamilyDefinition saved = familyDefinition.Clone();
            saved.Name = Path.GetFileNameWithoutExtension(filepath.Replace('\\', '/'));
            saved.AlwaysVertical = (OwnerFamily?.get_Parameter(BuiltInParameter.FAMILY_ALWAYS_VERTICAL)?.AsInteger() ?? 0) != 0;
            saved.InstanceParameters.Clear();
            foreach (FamilySymbolDefinition symbol in saved.Symbols)
            {
                symbol.TypeParameters.Clear();
            }
            foreach (FamilyParameter parameter in FamilyManager.Parameters)
            {
                if (parameter.IsInstance)
                {
                    ParameterTemplate template = parameter.Template.Clone();
                    template.Value = FamilyManager.ValueFor(parameter, FamilyManager.CurrentTypeName);
                    template.Formula = parameter.Formula;
                    saved.InstanceParameters.Add(template);
                    continue;
                }
                foreach (FamilySymbolDefinition symbol in saved.Symbols)
                {
                    ParameterTemplate template = parameter.Template.Clone();
                    template.Value = FamilyManager.ValueFor(parameter, symbol.Name);
                    template.Formula = parameter.Formula;
                    symbol.TypeParameters.Add(template);
                }
            }
            return saved;
        }
    }

    internal class DocumentSnapshot
    {
        public List<Element> Elements;
        public Dictionary<Element, ElementState> States;
        public object Connections;
        public object Bindings;
        public List<MEPSize> TraySizes;
        public object FamilyManager;
        public View ActiveView;
    }
}
