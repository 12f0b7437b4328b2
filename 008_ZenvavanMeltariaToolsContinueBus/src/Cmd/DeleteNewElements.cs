/*
 * Collects the ids of both element collections and deletes them from the document in one Delete
 * call, which needs an open transaction.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd
{
    internal class DeleteNewElements : IOperation
    {
        #region Сonstructers & fields
        private readonly Document doc;
        private readonly IEnumerable<Element> elms0;
        private readonly IEnumerable<Element> elms1;
        public DeleteNewElements(Document doc, IEnumerable<Element>  elms0, IEnumerable<Element> elms1)
        {
            this.doc = doc;
            this.elms0 = elms0;
            this.elms1 = elms1;
        }
        #endregion
        #region Override methods
        public Status Set()
        {
            ICollection<ElementId> cIds = new List<ElementId>();
            foreach (var c in elms0)
            {
                cIds.Add(c.Id);
            }
            foreach (var c in elms1)
            {
                cIds.Add(c.Id);
            }
            // Delete is called only when at least one id was gathered, so two empty collections
            // leave the document unchanged and still return Run.
            if (cIds.Count() > 0)
            {
                doc.Delete(cIds);
            }
            return Status.Run();
        }
        #endregion
    }
}
