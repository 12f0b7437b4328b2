// Stand-in for Revit's RevitAPI.dll, host side (not Revit API): in-memory family definitions that play the
// part of .rfa files, and the catalogue Document.LoadFamily reads them from.
// Written for this project; not Autodesk code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.StandIn
{
    /// <summary>
    /// Host side: a family "file". Instance parameters are family-wide; each symbol (type) has its own type
    /// parameters and connector templates.
    /// </summary>
    public class FamilyDefinition
    {
        public FamilyDefinition(string name, BuiltInCategory category)
        {
            Name = name;
            Category = category;
        }

        /// <summary>Family name used by Document.AddFamily; LoadFamily names the family after the file, as Revit does.</summary>
        public string Name { get; set; }

        public BuiltInCategory Category { get; }

        /// <summary>Value of the family's FAMILY_ALWAYS_VERTICAL parameter in a family document.</summary>
        public bool AlwaysVertical { get; set; }

        public List<ParameterTemplate> InstanceParameters { get; } = new List<ParameterTemplate>();

        public List<FamilySymbolDefinition> Symbols { get; } = new List<FamilySymbolDefinition>();

        public FamilyDefinition AddInstanceParameter(ParameterTemplate parameter)
        {
            InstanceParameters.Add(parameter);
            return this;
        }

        public FamilySymbolDefinition AddSymbol(string symbolName)
        {
            FamilySymbolDefinition symbol = new FamilySymbolDefinition(symbolName);
            Symbols.Add(symbol);
            return symbol;
        }

        /// <summary>Deep copy (parameters, symbols and templates).</summary>
        public FamilyDefinition Clone()
        {
            FamilyDefinition copy = new FamilyDefinition(Name, Category) { AlwaysVertical = AlwaysVertical };
            copy.InstanceParameters.AddRange(InstanceParameters.Select(p => p.Clone()));
            copy.Symbols.AddRange(Symbols.Select(s => s.Clone()));
            return copy;
        }
    }

    /// <summary>Host side: one family type.</summary>
    public class FamilySymbolDefinition
    {
        public FamilySymbolDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<ParameterTemplate> TypeParameters { get; } = new List<ParameterTemplate>();

        public List<ConnectorTemplate> Connectors { get; } = new List<ConnectorTemplate>();

        public FamilySymbolDefinition AddTypeParameter(ParameterTemplate parameter)
        {
            TypeParameters.Add(parameter);
            return this;
        }

        /// <summary>Connector with Id, local origin, local outward direction and description.</summary>
        public FamilySymbolDefinition AddConnector(int id, XYZ origin, XYZ direction, string description = null)
        {
            Connectors.Add(new ConnectorTemplate(id, origin, direction) { Description = description ?? id.ToString(System.Globalization.CultureInfo.InvariantCulture) });
            return this;
        }

        public FamilySymbolDefinition Clone()
        {
            FamilySymbolDefinition copy = new FamilySymbolDefinition(Name);
            copy.TypeParameters.AddRange(TypeParameters.Select(p => p.Clone()));
            copy.Connectors.AddRange(Connectors);
            return copy;
        }
    }

    /// <summary>
    /// Host side: a parameter of a family (shared by GUID, or built-in), with its storage type, start value
    /// and optional family formula (what FamilyParameter.Formula shows in a family document).
    /// </summary>
    public class ParameterTemplate
    {
        private ParameterTemplate(Guid? guid, BuiltInParameter builtInParameter, string name, StorageType storageType, object value)
        {
            Guid = guid;
            BuiltInParameter = builtInParameter;
            Name = name;
            StorageType = storageType;
            Value = value;
        }

        public Guid? Guid { get; }

        public BuiltInParameter BuiltInParameter { get; }

        public string Name { get; }

        public StorageType StorageType { get; }

        public object Value { get; set; }

        public string Formula { get; set; }

        public static ParameterTemplate Shared(Guid guid, string name, StorageType storageType, object value = null)
        {
            return new ParameterTemplate(guid, BuiltInParameter.INVALID, name, storageType, value);
        }

        public static ParameterTemplate BuiltIn(BuiltInParameter parameterId, StorageType storageType, object value = null)
        {
            return new ParameterTemplate(null, parameterId, parameterId.ToString(), storageType, value);
        }

        public ParameterTemplate Clone()
        {
            return new ParameterTemplate(Guid, BuiltInParameter, Name, StorageType, Value) { Formula = Formula };
        }

        internal bool SameKeyAs(ParameterTemplate other)
        {
            return Guid.HasValue ? other.Guid == Guid : other.BuiltInParameter == BuiltInParameter;
        }

        internal Parameter CreateOn(Element element)
        {
            Parameter parameter = Guid.HasValue
                ? Parameter.CreateShared(element, Guid.Value, Name, StorageType, ParameterOrigin.Family)
                : Parameter.CreateBuiltIn(element, BuiltInParameter, StorageType, ParameterOrigin.Family);
            parameter.RawValue = Parameter.Coerce(StorageType, Value);
            return parameter;
        }
    }

    /// <summary>
    /// Host side: a connector of a family type, in family (local) coordinates. Direction is the outward
    /// BasisZ; BasisX is some perpendicular.
    /// </summary>
    public class ConnectorTemplate
    {
        public ConnectorTemplate(int id, XYZ origin, XYZ direction)
        {
            Id = id;
            Origin = origin;
            Direction = direction.Normalize();
        }

        public int Id { get; }

        public XYZ Origin { get; }

        public XYZ Direction { get; }

        public string Description { get; set; } = string.Empty;

        /// <summary>Id of the connector of the same family this one is linked to, or null.</summary>
        public int? LinkedId { get; set; }

        /// <summary>Local frame: origin, BasisX, BasisY = Z x X, BasisZ = Direction.</summary>
        internal Transform LocalFrame()
        {
            XYZ z = Direction;
            XYZ x = z.AnyPerpendicular();
            XYZ y = z.CrossProduct(x).Normalize();
            return new Transform(Origin, x, y, z);
        }
    }

    /// <summary>
    /// Host side: where Document.LoadFamily finds family definitions. A path registered here resolves directly;
    /// otherwise an existing file written by the stand-in's Document.SaveAs of a family document (a small
    /// text file naming a saved definition) resolves to that definition, so SaveAs → copy/zip → LoadFamily works.
    /// </summary>
    public class FamilyCatalogue
    {
        internal const string FileHeader = "# Revit stand-in family file";

        private readonly Dictionary<string, FamilyDefinition> byPath = new Dictionary<string, FamilyDefinition>();
        private readonly Dictionary<string, FamilyDefinition> byKey = new Dictionary<string, FamilyDefinition>();

        /// <summary>Makes LoadFamily(path) load this definition; writeFile also creates a stand-in family file there.</summary>
        public void Register(string path, FamilyDefinition definition, bool writeFile = false)
        {
            byPath[Normalize(path)] = definition;
            if (writeFile)
            {
                WriteFile(path, definition);
            }
        }

        public bool TryResolve(string path, out FamilyDefinition definition)
        {
            definition = null;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (byPath.TryGetValue(Normalize(path), out definition))
            {
                return true;
            }
            if (!File.Exists(path))
            {
                return false;
            }
            string key = ReadKey(path);
            return key != null && byKey.TryGetValue(key, out definition);
        }

        /// <summary>Writes the stand-in file for a definition and remembers the definition under its key.</summary>
        internal void WriteFile(string path, FamilyDefinition definition)
        {
            string key = Guid.NewGuid().ToString("N");
            byKey[key] = definition;
            byPath[Normalize(path)] = definition;
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(path, FileHeader + "\nkey=" + key + "\nfamily=" + definition.Name + "\n");
        }

        private static string ReadKey(string path)
        {
            try
            {
                string[] lines = File.ReadAllLines(path);
                if (lines.Length < 2 || lines[0] != FileHeader || !lines[1].StartsWith("key=", StringComparison.Ordinal))
                {
                    return null;
                }
                return lines[1].Substring(4);
            }
            catch (IOException)
            {
                return null;
            }
        }

        private static string Normalize(string path)
        {
            return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
