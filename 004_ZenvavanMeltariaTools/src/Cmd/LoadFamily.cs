/*
 * Returns a type id of the cable tray fitting family that matches a given data element, loading
 * the family from a file when the project lacks it. Matching compares each fitting symbol's
 * ME_GuidType parameter string with the element's Guid. A hit reuses that symbol's family; a miss
 * loads the family at path with AutomaticFamilyLoadOptions. A failed load returns Failed with a
 * message that names the element.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Data;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Script;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Загружает семейства если его нет в проекте и возвращает его идемтификатор
    /// </summary>
    public class LoadFamily : IOperation<ElementId>
    {
        private readonly Document doc;
        private readonly string path;
        /// <summary>
        /// Supplies the Guid to match and the name shown in the failure message.
        /// </summary>
        private readonly Base.Data.Element el;

        public LoadFamily(Document doc, string path, Base.Data.Element element)
        {
            this.doc = doc;
            this.path = path;
            this.el = element;
        }

        public Status Set(out ElementId param)
        {
            Family fm = null;
            var elements = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_CableTrayFitting);
            // The local el shadows this field, so the field is reached through this.el. Symbols
            // lacking the parameter give null and never match.
            var el = elements?.FirstOrDefault(e => { return e.get_Parameter(M_ParameterSet.ME_GuidType.Guid)?.AsString() == this.el.Guid; });
            if (el == null)
            {
                // LoadFamily returns false and leaves fm null when it fails; that is a failed step.
                doc.LoadFamily(path, new AutomaticFamilyLoadOptions(), out fm);
                if (fm == null)
                {
                    param = null;
                    return Status.Failed($"Не удалось загрузить семейство \"{this.el.Name}\".");
                }
            }
            else
            {
                fm = (el as FamilySymbol).Family;
            }

            // Only the first of the family's symbol ids is returned, so a family with several
            // types yields just one. A family with no types yields null with Run status.
            var collection = fm.GetFamilySymbolIds().Cast<ElementId>();
            param = collection.FirstOrDefault();

            return Status.Run();
        }
    }
}
