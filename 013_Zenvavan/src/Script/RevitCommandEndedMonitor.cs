using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Zenvavan.Script
{
    /// <summary>
    /// Tells when a command posted with PostCommand has ended. Revit runs the posted command after
    /// the current API call returns and goes idle only after it ends, so the first Idling is skipped
    /// and the next one raises CommandEnded once.
    /// </summary>
    public class RevitCommandEndedMonitor
    {
        private readonly UIApplication uiapp;
        private bool first = true;

        public event EventHandler CommandEnded;

        public RevitCommandEndedMonitor(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            uiapp.Idling += OnIdling;
        }

        private void OnIdling(object sender, IdlingEventArgs e)
        {
            if (first)
            {
                first = false;
                return;
            }

            uiapp.Idling -= OnIdling;
            CommandEnded?.Invoke(this, EventArgs.Empty);
        }
    }
}
