// Stand-in for Revit's RevitAPI.dll: the application object (shared parameter file, factories) and, on the
// host side, document creation and the family catalogue. Written for this project from its callers; not Autodesk code.
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.StandIn;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        /// <summary>Stand-in host side: a new application session.</summary>
        public Application()
        {
        }

        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();

        /// <summary>Path of the shared parameter file (no check when set, as in Revit).</summary>
        public string SharedParametersFilename { get; set; } = string.Empty;

        /// <summary>Reads the file at SharedParametersFilename; null when the name is empty or the file does not exist.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename))
            {
                return null;
            }
            return DefinitionFile.Load(SharedParametersFilename);
        }

        #region Stand-in host side (not Revit API)

        /// <summary>Stand-in host side: the "files" Document.LoadFamily can load.</summary>
        public FamilyCatalogue FamilyCatalogue { get; } = new FamilyCatalogue();

        /// <summary>
        /// Stand-in host side: a new project document with "Level 1" (elevation 0), a plan view "Level 1"
        /// (active) and a 3D view "{3D}".
        /// </summary>
        public Document CreateProjectDocument()
        {
            Document document = new Document(this, null, "Project1", false);
            document.AddLevel("Level 1", 0);
            document.AddView(ViewType.FloorPlan, "Level 1");
            document.AddView(ViewType.ThreeD, "{3D}");
            return document;
        }

        /// <summary>
        /// Stand-in host side: a family document opened on a definition: its FamilyManager holds the
        /// definition's instance and type parameters (values per type, formulas), OwnerFamily has
        /// FAMILY_ALWAYS_VERTICAL, and there are a plan view "Ref. Level" (active) and a 3D view "{3D}".
        /// </summary>
        public Document CreateFamilyDocument(FamilyDefinition definition, string pathName)
        {
            Document document = new Document(this, pathName, Path.GetFileName(pathName), true);
            document.InitializeFamilyDocument(definition);
            document.AddView(ViewType.FloorPlan, "Ref. Level");
            document.AddView(ViewType.ThreeD, "{3D}");
            return document;
        }

        #endregion
    }
}
