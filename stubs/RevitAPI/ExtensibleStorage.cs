// Stand-in for Revit's RevitAPI.dll: extensible storage (schemas, entities, data storage elements).
// Written for this project from its callers; not Autodesk code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>
    /// A registered schema. The registry is process-wide, like Revit's: Schema.Lookup finds what
    /// SchemaBuilder.Finish registered. As in Revit, a SchemaBuilder refuses a GUID that is already registered.
    /// </summary>
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registry = new Dictionary<Guid, Schema>();
        private static readonly object RegistryLock = new object();
        private readonly List<Field> fields;

        internal Schema(Guid guid, IEnumerable<Field> fields)
        {
            GUID = guid;
            this.fields = fields.ToList();
        }

        /// <summary>
        /// The GUID is internal in this stub, whereas Revit's Schema exposes GUID as a public
        /// property.
        /// </summary>
        internal Guid GUID { get; }

        public static Schema Lookup(Guid guid)
        {
            lock (RegistryLock)
            {
                return Registry.TryGetValue(guid, out Schema schema) ? schema : null;
            }
        }

        internal Field GetField(string fieldName)
        {
            return fields.FirstOrDefault(f => f.FieldName == fieldName);
        }

        internal static Schema Register(Schema schema)
        {
            lock (RegistryLock)
            {
                if (Registry.TryGetValue(schema.GUID, out Schema existing))
                {
                    return existing;
                }
                Registry.Add(schema.GUID, schema);
                return schema;
            }
        }
    }

    internal class Field
    {
        internal Field(string fieldName, Type valueType)
        {
            FieldName = fieldName;
            ValueType = valueType;
        }

        public string FieldName { get; }

        public Type ValueType { get; }
    }

    public class FieldBuilder
    {
        internal FieldBuilder(string fieldName, Type valueType)
        {
            FieldName = fieldName;
            ValueType = valueType;
        }

        internal string FieldName { get; }

        internal Type ValueType { get; }

    }

    /// <summary>Builds a schema; the name must start with a letter and contain letters, digits and '_' only.</summary>
    public class SchemaBuilder
    {
        /// <summary>
        /// Revit also accepts UV among its simple field types, but this list has no UV, so
        /// AddSimpleField rejects it here.
        /// </summary>
        private static readonly Type[] SimpleTypes =
        {
            typeof(bool), typeof(short), typeof(int), typeof(float), typeof(double), typeof(byte),
            typeof(string), typeof(Guid), typeof(ElementId), typeof(XYZ),
        };

        private readonly Guid guid;
        private readonly List<FieldBuilder> fields = new List<FieldBuilder>();
        private string schemaName;

        public SchemaBuilder(Guid guid)
        {
            if (guid == Guid.Empty)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The schema GUID must not be empty.", nameof(guid));
            }
            if (Schema.Lookup(guid) != null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A schema with this GUID already exists.", nameof(guid));
            }
            this.guid = guid;
        }

        public SchemaBuilder SetSchemaName(string name)
        {
            if (string.IsNullOrEmpty(name) || !char.IsLetter(name[0]) || !name.All(c => char.IsLetterOrDigit(c) || c == '_'))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The schema name is not valid.", nameof(name));
            }
            schemaName = name;
            return this;
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            if (string.IsNullOrEmpty(fieldName) || fields.Any(f => f.FieldName == fieldName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The field name is empty or already used.", nameof(fieldName));
            }
            if (!SimpleTypes.Contains(fieldType))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The field type is not a supported simple type.", nameof(fieldType));
            }
            FieldBuilder field = new FieldBuilder(fieldName, fieldType);
            fields.Add(field);
            return field;
        }

        public Schema Finish()
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The schema has no name.");
            }
            return Schema.Register(new Schema(guid, fields.Select(f => new Field(f.FieldName, f.ValueType))));
        }
    }

    /// <summary>Values of one schema's fields. new Entity() is invalid; Get of an unset field gives the type's default.</summary>
    public class Entity
    {
        private readonly Dictionary<string, object> values;

        public Entity()
        {
            values = new Dictionary<string, object>();
        }

        public Entity(Schema schema)
            : this()
        {
            Schema = schema ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(schema));
        }

        private Entity(Schema schema, Dictionary<string, object> values)
        {
            Schema = schema;
            this.values = values;
        }

        internal Schema Schema { get; }

        public bool IsValid()
        {
            return Schema != null;
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            Field field = CheckField(fieldName, typeof(FieldType));
            return values.TryGetValue(field.FieldName, out object value) ? (FieldType)value : (typeof(FieldType) == typeof(string) ? (FieldType)(object)string.Empty : default(FieldType));
        }

        public void Set<FieldType>(string fieldName, FieldType value)
        {
            Field field = CheckField(fieldName, typeof(FieldType));
            if (value == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(value));
            }
            values[field.FieldName] = value;
        }

        internal Entity Copy()
        {
            return new Entity(Schema, new Dictionary<string, object>(values));
        }

        private Field CheckField(string fieldName, Type type)
        {
            if (Schema == null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The entity is not valid.");
            }
            Field field = Schema.GetField(fieldName);
            if (field == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The schema has no field named \"" + fieldName + "\".", nameof(fieldName));
            }
            if (field.ValueType != type)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The field \"" + fieldName + "\" holds " + field.ValueType.Name + ", not " + type.Name + ".", nameof(fieldName));
            }
            return field;
        }
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>An element that only carries extensible storage.</summary>
    public class DataStorage : Element
    {
        internal DataStorage(Document document)
            : base(document, BuiltInCategory.INVALID, string.Empty)
        {
        }

        public static DataStorage Create(Document document)
        {
            if (document == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            }
            document.EnsureModifiable();
            DataStorage storage = new DataStorage(document);
            document.AddElement(storage);
            return storage;
        }
    }
}
