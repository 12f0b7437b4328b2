using System;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace Zenvavan
{
    [Regeneration(RegenerationOption.Manual)]
    public class RevitExternalEvent : IExternalEventHandler
    {
        public static ExternalEvent ExEvent { get; set; }

        /// <summary>
        /// This is a single shared slot. It is set by RunExt and cleared after each run, unless the
        /// run queued a new task.
        /// </summary>
        protected internal static Action<CachedDocs.Documents> ExAction { get; set; } = null;


        public void Execute(UIApplication app)
        {
            try
            {
                if (ExAction != null)
                {
                    var cd = new CachedDocs.Documents(app);
                    var action = ExAction;

                    // With no open document the task is skipped, yet it is still discarded below
                    // rather than kept for a later run.
                    if (cd.Doc != null)
                        action(cd);

                    if (ExAction == action)
                        ExAction = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.GetBaseException() + "\n" + ex.Message + "\n" + ex.StackTrace, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }


        public string GetName()
        {
            return "Zenvavan Revit External Event";
        }
    }
}
