/*
 * Defers work to Revit's external event so that a callback can use the Revit API from outside its
 * API context. RunExt wraps the callback and stores it in RevitExternalEvent's single shared
 * ExAction slot, then raises the event. Revit later calls Execute, which builds a Documents
 * snapshot and runs the wrapper only when an active document exists.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Selection = Autodesk.Revit.UI.Selection.Selection;

namespace Zenvavan
{
    public class CachedDocs
    {
        private CachedDocs()
        {
        }


        /// <summary>
        /// Returns before the callback runs. A second call before Execute replaces the pending
        /// callback, so only the last one runs.
        /// </summary>
        public static void RunExt(Action<CachedDocs.Documents> callback)
        {
            RevitExternalEvent.ExAction = delegate (Documents data)
            {
                try
                {
                    callback(data);
                }
                catch (Exception ex)
                {
                    // Callback exceptions are shown here, so they never reach Execute's own catch.
                    MessageBox.Show(ex.GetBaseException() + "\n" + ex.Message + "\n" + ex.StackTrace, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            };


            try
            {
                RevitExternalEvent.ExEvent.Raise();
            }
            catch (Exception ex)
            {
                // Shows Raise failures, including a null ExEvent.
                MessageBox.Show(ex.GetBaseException() + "\n" + ex.Message + "\n" + ex.StackTrace, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }


        public class Documents
        {
            protected internal Documents(UIApplication uiapp)
            {
                Uiapp = uiapp;
                // With no active document, Uidoc, Doc and Selection stay null. With a null uiapp,
                // every property stays null.
                Uidoc = uiapp?.ActiveUIDocument;
                App = uiapp?.Application;
                Doc = Uidoc?.Document;
                Selection = Uidoc?.Selection;
            }


            public UIApplication Uiapp { get; set; }


            public UIDocument Uidoc { get; set; }


            public Application App { get; set; }


            public Document Doc { get; set; }


            public Selection Selection { get; set; }
        }
    }
}
