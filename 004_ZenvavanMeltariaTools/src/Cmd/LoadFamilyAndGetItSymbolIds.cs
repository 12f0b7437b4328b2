/*
 * Produces one family type id per data element in list, keeping the order of the list. For each
 * element, GetExistFamilySymbol first looks for a matching type already in the document. When none
 * is found, a chain runs on the same Operator: get the application cache folder, clear that
 * element's cache files, create the family file with CreateRfaBusbar, load it with LoadFamily,
 * then clear the cache files again.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class LoadFamilyAndGetItSymbolIds : IOperation<IEnumerable<ElementId>>
    {
        private readonly Document doc;
        private readonly IEnumerable<Base.Data.Element> list;

        public LoadFamilyAndGetItSymbolIds(Document doc, IEnumerable<Base.Data.Element> list)
        {
            this.doc = doc;
            this.list = list;
        }

        public Status Set(out IEnumerable<ElementId> param)
        {
            var elementIds = new List<ElementId>();
            param = null;
            {
                // One Operator serves every lookup and load, and it is disposed only after the
                // whole list has been processed.
                using (var op = new Operator())
                {
                    foreach (var element in list)
                    {
                        ElementId id;
                        op.RunOperation(new GetExistFamilySymbol(doc, element), out id);
                        if (id == null)
                        {
                                string cacheFolder;

                                string pathFamily;
                                
                                // The out values feed the later steps in order: cacheFolder goes
                                // to the delete and create steps, pathFamily goes to LoadFamily,
                                // and id is overwritten with the loaded type.
                                op.
                                   RunOperation(new GetApplicationCacheFolder(), out cacheFolder)
                                   .RunOperation(new DeleteCacheFiles(cacheFolder, element))
                                   .RunOperation(new CreateRfaBusbar(element, cacheFolder), out pathFamily)
                                   .RunOperation(new LoadFamily(doc, pathFamily, element), out id)
                                   .RunOperation(new DeleteCacheFiles(cacheFolder, element));
                        }
                        // id is added even when it is still null, so the result keeps one position
                        // per input element, possibly holding null.
                        elementIds.Add(id);
                    }

                    param = elementIds;
                }
            }

            if (param != null)
            {
                return Status.Run();
            }
            else
            {
                return Status.Failed();
            }
        }
    }
}
