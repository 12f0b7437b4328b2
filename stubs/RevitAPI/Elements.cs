// Stand-in for Revit's RevitAPI.dll: element identity, the element base class, categories, locations,
// levels, views and sketch/model curves. Written for this project from its callers; not Autodesk code.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Value identity of an element. ==, !=, Equals and GetHashCode compare IntegerValue and are null-safe;
    /// new ElementId(BuiltInCategory.X).IntegerValue == (int)BuiltInCategory.X.
    /// </summary>
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public ElementId(BuiltInCategory id)
        {
            IntegerValue = (int)id;
        }

        public ElementId(BuiltInParameter id)
        {
            IntegerValue = (int)id;
        }

        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public int IntegerValue { get; }

        public bool Equals(ElementId other)
        {
            return !ReferenceEquals(other, null) && other.IntegerValue == IntegerValue;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ElementId);
        }

        public override int GetHashCode()
        {
            return IntegerValue.GetHashCode();
        }

        public int CompareTo(ElementId other)
        {
            return ReferenceEquals(other, null) ? 1 : IntegerValue.CompareTo(other.IntegerValue);
        }

        public static bool operator ==(ElementId left, ElementId right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(ElementId left, ElementId right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return IntegerValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Result of a pick: the element and point the host queued, see Selection.</summary>
    public class Reference
    {
        internal Reference(ElementId elementId, XYZ globalPoint)
        {
            ElementId = elementId;
            GlobalPoint = globalPoint;
        }

        public ElementId ElementId { get; }

        public XYZ GlobalPoint { get; }
    }

    /// <summary>A set of elements (the selection handed to an external command).</summary>
    public class ElementSet
    {
        public ElementSet()
        {
        }
    }

    public class Category
    {
        internal Category(BuiltInCategory builtInCategory)
        {
            Id = new ElementId(builtInCategory);
        }

        public ElementId Id { get; }
    }

    /// <summary>The document's categories, created on first use for each BuiltInCategory.</summary>
    public class Categories
    {
        private readonly Dictionary<BuiltInCategory, Category> items = new Dictionary<BuiltInCategory, Category>();

        internal Categories()
        {
        }

        public Category get_Item(BuiltInCategory categoryId)
        {
            if (categoryId == BuiltInCategory.INVALID)
            {
                return null;
            }
            if (!items.TryGetValue(categoryId, out Category category))
            {
                category = new Category(categoryId);
                items.Add(categoryId, category);
            }
            return category;
        }
    }

    public class Settings
    {
        internal Settings()
        {
        }

        public Categories Categories { get; } = new Categories();
    }

    /// <summary>
    /// Base of every model object: identity, document, category, parameter table, location and extensible
    /// storage. get_Parameter looks only at this element's own table (an instance's type parameters are on
    /// its Symbol). Every change needs an open Transaction (see Document.EnforceTransactions).
    /// </summary>
    public class Element
    {
        private readonly List<Parameter> parameters = new List<Parameter>();
        private Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        private string name;
        private BuiltInCategory category;

        internal Element(Document document, BuiltInCategory category = BuiltInCategory.INVALID, string name = "")
        {
            Document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            this.category = category;
            this.name = name ?? string.Empty;
        }

        public Document Document { get; }

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        /// <summary>False once the element is deleted or its creation rolled back.</summary>
        internal bool IsValidObject => Document.ContainsElement(this);

        public virtual Category Category => Document.Settings.Categories.get_Item(category);

        public virtual string Name
        {
            get => name;
            set
            {
                Document.EnsureModifiable();
                name = value ?? string.Empty;
            }
        }

        public virtual Location Location => null;

        public virtual ElementId GetTypeId()
        {
            return ElementId.InvalidElementId;
        }

        /// <summary>Swaps the element's type; only instances and MEP curves have one.</summary>
        public virtual ElementId ChangeTypeId(ElementId typeId)
        {
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("This element has no type that can be changed.");
        }

        /// <summary>This element's shared parameter with the given GUID, or null.</summary>
        public Parameter get_Parameter(Guid guid)
        {
            return parameters.FirstOrDefault(p => p.SharedGuid == guid);
        }

        /// <summary>This element's built-in parameter, or null.</summary>
        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return parameters.FirstOrDefault(p => p.BuiltInId == parameterId);
        }

        /// <summary>The entity of this schema stored on the element, or an invalid Entity when there is none.</summary>
        public Entity GetEntity(Schema schema)
        {
            if (schema == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(schema));
            }
            return entities.TryGetValue(schema.GUID, out Entity entity) ? entity.Copy() : new Entity();
        }

        /// <summary>Stores a copy of the entity (replacing one of the same schema).</summary>
        public void SetEntity(Entity entity)
        {
            if (entity == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(entity));
            }
            if (!entity.IsValid())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The entity is not valid.", nameof(entity));
            }
            Document.EnsureModifiable();
            entities[entity.Schema.GUID] = entity.Copy();
        }

        public bool DeleteEntity(Schema schema)
        {
            if (schema == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(schema));
            }
            if (!entities.ContainsKey(schema.GUID))
            {
                return false;
            }
            Document.EnsureModifiable();
            return entities.Remove(schema.GUID);
        }

        /// <summary>Model elements (instances, MEP curves, model lines) can be hidden in a view.</summary>
        public bool CanBeHidden(View view)
        {
            return view != null && IsModelElement;
        }

        /// <summary>The stand-in has no element geometry: always null.</summary>
        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            return null;
        }

        /// <summary>The stand-in has no solids: an instance yields one GeometryInstance with its transform, others nothing.</summary>
        public GeometryElement get_Geometry(Options options)
        {
            if (this is Instance instance)
            {
                return new GeometryElement(new GeometryObject[] { new GeometryInstance(instance.GetTotalTransform()) });
            }
            return new GeometryElement(Enumerable.Empty<GeometryObject>());
        }

        public override string ToString()
        {
            return GetType().Name + " " + Id + " '" + name + "'";
        }

        #region Stand-in host side (not Revit API)

        /// <summary>
        /// Stand-in host side: gives the element a shared parameter (by GUID) with a name, storage type and
        /// optional start value. Needs no transaction. Returns the existing one if the GUID is already there.
        /// </summary>
        public Parameter AddSharedParameter(Guid guid, string parameterName, StorageType storageType, object value = null)
        {
            Parameter existing = get_Parameter(guid);
            if (existing != null)
            {
                return existing;
            }
            Parameter parameter = Parameter.CreateShared(this, guid, parameterName, storageType, ParameterOrigin.Host);
            parameter.RawValue = Parameter.Coerce(storageType, value);
            AddParameter(parameter);
            return parameter;
        }

        /// <summary>Stand-in host side: gives the element a stored built-in parameter. Needs no transaction.</summary>
        public Parameter AddBuiltInParameter(BuiltInParameter parameterId, StorageType storageType, object value = null)
        {
            Parameter existing = get_Parameter(parameterId);
            if (existing != null)
            {
                return existing;
            }
            Parameter parameter = Parameter.CreateBuiltIn(this, parameterId, storageType, ParameterOrigin.Host);
            parameter.RawValue = Parameter.Coerce(storageType, value);
            AddParameter(parameter);
            return parameter;
        }

        #endregion

        internal List<Parameter> ParameterList => parameters;

        internal BuiltInCategory BuiltInCategory
        {
            get => category;
            set => category = value;
        }

        internal virtual bool IsModelElement => false;

        internal void AddParameter(Parameter parameter)
        {
            parameters.Add(parameter);
        }

        internal void RemoveParameter(Parameter parameter)
        {
            parameters.Remove(parameter);
        }

        /// <summary>Sets the name without the transaction check (creation, copies, host side).</summary>
        internal void SetNameInternal(string value)
        {
            name = value ?? string.Empty;
        }

        internal void CopyEntitiesFrom(Element source)
        {
            entities = source.entities.ToDictionary(pair => pair.Key, pair => pair.Value.Copy());
        }

        /// <summary>Called by Document when the element is removed; subclasses drop their dependents there.</summary>
        internal virtual IEnumerable<Element> GetDependents()
        {
            return Enumerable.Empty<Element>();
        }

        /// <summary>World-space connector frames of this element's connectors (MEP curves and instances).</summary>
        internal virtual Transform GetConnectorFrame(Connector connector)
        {
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The element has no connectors.");
        }

        /// <summary>Axis-aligned extents used by BoundingBoxIntersectsFilter; null when the element has none.</summary>
        internal virtual Outline GetExtents()
        {
            return null;
        }

        /// <summary>Applies a rigid (or mirroring) transform; used by ElementTransformUtils.</summary>
        internal virtual bool ApplyTransform(Transform transform)
        {
            return false;
        }

        /// <summary>Copy of this element in the same document (ElementTransformUtils.CopyElement).</summary>
        internal virtual Element CreateCopy()
        {
            return null;
        }

        internal ElementState CaptureState()
        {
            return new ElementState
            {
                Name = name,
                Category = category,
                Parameters = new List<Parameter>(parameters),
                Values = parameters.Select(p => p.RawValue).ToList(),
                Entities = entities.ToDictionary(pair => pair.Key, pair => pair.Value.Copy()),
                Extra = CaptureExtra(),
            };
        }

        internal void RestoreState(ElementState state)
        {
            name = state.Name;
            category = state.Category;
            parameters.Clear();
            parameters.AddRange(state.Parameters);
            for (int i = 0; i < parameters.Count; i++)
            {
                parameters[i].RawValue = state.Values[i];
            }
            entities = state.Entities.ToDictionary(pair => pair.Key, pair => pair.Value.Copy());
            RestoreExtra(state.Extra);
        }

        internal virtual object CaptureExtra()
        {
            return null;
        }

        internal virtual void RestoreExtra(object state)
        {
        }
    }

    /// <summary>Saved state of one element, used by transaction rollback.</summary>
    internal class ElementState
    {
        public string Name;
        public BuiltInCategory Category;
        public List<Parameter> Parameters;
        public List<object> Values;
        public Dictionary<Guid, Entity> Entities;
        public object Extra;
    }

    /// <summary>A type (family symbol, cable tray type, ...): holds the type parameters.</summary>
    public class ElementType : Element
    {
        internal ElementType(Document document, BuiltInCategory category, string name)
            : base(document, category, name)
        {
        }

        /// <summary>New type of the same kind with a copy of this type's parameters; the name must be unused.</summary>
        public ElementType Duplicate(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name must not be empty.", nameof(name));
            }
            if (IsNameTaken(name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name \"" + name + "\" is already in use.", nameof(name));
            }
            Document.EnsureModifiable();
            ElementType copy = CreateDuplicate(name);
            foreach (Parameter parameter in ParameterList)
            {
                copy.AddParameter(parameter.CloneFor(copy));
            }
            copy.CopyEntitiesFrom(this);
            Document.AddElement(copy);
            return copy;
        }

        internal virtual ElementType CreateDuplicate(string name)
        {
            return new ElementType(Document, BuiltInCategory, name);
        }

        /// <summary>Deleting a type deletes the elements of that type.</summary>
        internal override IEnumerable<Element> GetDependents()
        {
            return Document.AllElements().Where(e => !(e is ElementType) && e.GetTypeId() == Id).ToList();
        }

        internal virtual bool IsNameTaken(string name)
        {
            return Document.ElementsOf<ElementType>().Any(t => t.GetType() == GetType() && t.Name == name);
        }
    }

    /// <summary>Base of placed instances: their total transform.</summary>
    public abstract class Instance : Element
    {
        internal Instance(Document document, BuiltInCategory category, string name)
            : base(document, category, name)
        {
        }

        public abstract Transform GetTotalTransform();

        public abstract Transform GetTransform();
    }

    public abstract class Location
    {
    }

    /// <summary>Live view of an instance's position: setting Point moves the instance and its connectors.</summary>
    public class LocationPoint : Location
    {
        private readonly FamilyInstance owner;

        internal LocationPoint(FamilyInstance owner)
        {
            this.owner = owner;
        }

        public XYZ Point
        {
            get => owner.GetTotalTransform().Origin;
            set
            {
                owner.Document.EnsureModifiable();
                owner.ApplyTransform(Transform.CreateTranslation(value - Point));
            }
        }

    }

    /// <summary>Live view of a curve element's (cable tray, conduit, model line) curve.</summary>
    public class LocationCurve : Location
    {
        private readonly ICurveHolder owner;

        internal LocationCurve(ICurveHolder owner)
        {
            this.owner = owner;
        }

        public Curve Curve => owner.HeldCurve;
    }

    internal interface ICurveHolder
    {
        Curve HeldCurve { get; }
    }

    public class Level : Element
    {
        private double elevation;

        internal Level(Document document, double elevation, string name)
            : base(document, BuiltInCategory.OST_Levels, name)
        {
            this.elevation = elevation;
        }

        internal double Elevation => elevation;

        internal override object CaptureExtra()
        {
            return elevation;
        }

        internal override void RestoreExtra(object state)
        {
            elevation = (double)state;
        }
    }

    public enum ViewType
    {
        FloorPlan,
        ThreeD,
    }

    public class View : Element
    {
        internal View(Document document, ViewType viewType, string name)
            : base(document, BuiltInCategory.OST_Views, name)
        {
            ViewType = viewType;
        }

        public ViewType ViewType { get; }

        /// <summary>Checks that the elements can be hidden; the stand-in draws nothing, so it keeps no hidden state.</summary>
        public void HideElements(ICollection<ElementId> elementIds)
        {
            if (elementIds == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(elementIds));
            }
            foreach (ElementId id in elementIds)
            {
                Element element = Document.GetElement(id);
                if (element == null || !element.CanBeHidden(this))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("Element " + id + " cannot be hidden in this view.", nameof(elementIds));
                }
            }
            Document.EnsureModifiable();
        }
    }

    public class View3D : View
    {
        internal View3D(Document document, string name)
            : base(document, ViewType.ThreeD, name)
        {
        }
    }

    public class ViewPlan : View
    {
        internal ViewPlan(Document document, ViewType viewType, string name)
            : base(document, viewType, name)
        {
        }
    }

    public class SketchPlane : Element
    {
        private readonly Plane plane;

        internal SketchPlane(Document document, Plane plane)
            : base(document, BuiltInCategory.INVALID, string.Empty)
        {
            this.plane = plane;
        }

        public static SketchPlane Create(Document document, Plane plane)
        {
            if (plane == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(plane));
            }
            document.EnsureModifiable();
            SketchPlane sketchPlane = new SketchPlane(document, plane);
            document.AddElement(sketchPlane);
            return sketchPlane;
        }

        internal Plane GetPlane()
        {
            return plane;
        }
    }

    /// <summary>Model or detail line: holds a curve (its LocationCurve).</summary>
    public class CurveElement : Element, ICurveHolder
    {
        private Curve curve;

        internal CurveElement(Document document, Curve curve, BuiltInCategory category)
            : base(document, category, string.Empty)
        {
            this.curve = curve;
        }

        public Curve GeometryCurve => curve;

        public override Location Location => new LocationCurve(this);

        Curve ICurveHolder.HeldCurve => curve;

        internal override bool IsModelElement => true;

        internal override Outline GetExtents()
        {
            if (!curve.IsBound)
            {
                return null;
            }
            return new Outline(curve.GetEndPoint(0), curve.GetEndPoint(1));
        }

        internal override bool ApplyTransform(Transform transform)
        {
            curve = curve.Transformed(transform);
            return true;
        }

        internal override object CaptureExtra()
        {
            return curve;
        }

        internal override void RestoreExtra(object state)
        {
            curve = (Curve)state;
        }
    }

    public class ModelCurve : CurveElement
    {
        internal ModelCurve(Document document, Curve curve, SketchPlane sketchPlane)
            : base(document, curve, BuiltInCategory.OST_Lines)
        {
            SketchPlane = sketchPlane;
        }

        internal SketchPlane SketchPlane { get; }

        internal override Element CreateCopy()
        {
            return new ModelCurve(Document, GeometryCurve, SketchPlane);
        }
    }

    public class DetailCurve : CurveElement
    {
        internal DetailCurve(Document document, Curve curve)
            : base(document, curve, BuiltInCategory.OST_Lines)
        {
        }
    }

    public class DetailArc : DetailCurve
    {
        internal DetailArc(Document document, Arc arc)
            : base(document, arc)
        {
        }
    }
}
