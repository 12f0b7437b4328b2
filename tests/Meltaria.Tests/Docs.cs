using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Zenvavan;

namespace Meltaria.Tests
{
    /// <summary>
    /// What the host hands a tool's callback: the documents of a stand-in session.
    /// </summary>
    internal class Docs : CachedDocs.Documents
    {
        internal Docs(UIApplication uiapp) : base(uiapp)
        {
        }

        /// <summary>
        /// A new active project document that takes changes without a transaction.
        /// </summary>
        internal static Docs Open()
        {
            var uiapp = new UIApplication(new Application());
            var doc = uiapp.Application.CreateProjectDocument();
            doc.EnforceTransactions = false;
            uiapp.ActivateDocument(doc);
            return new Docs(uiapp);
        }
    }
}
