/*
 * Runs the step that stores the open family in the database and shows any exception from it in a
 * message box, so the exception goes no further.
 */
using System;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Data;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Base.Repository.EF;
using Zenvavan.Operation;

namespace Zenvavan.Meltaria.Base.Backend {
    public class App : AppBase {
        public override void Execute() {
            
            try {

                new OpenedFamily().AddFamily();
            
            }
            // Handle any exceptions that occur
            catch (Exception e) {
                // The text joins the innermost exception's string form with this exception's
                // message and its stack trace.
                MessageBox.Show(e.GetBaseException() + e.Message + e.StackTrace);
            }
        }
    }
}
