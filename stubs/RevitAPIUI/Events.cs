// Stand-in for Revit's RevitAPIUI.dll: the UI event argument types the add-in subscribes with.
// Written for this project from its callers; not Autodesk code.
using System;

namespace Autodesk.Revit.UI.Events
{
    /// <summary>Raised by UIApplication.Idling at the end of each idle cycle (host: UIApplication.Idle()).</summary>
    public class IdlingEventArgs : EventArgs
    {
        internal IdlingEventArgs()
        {
        }
    }

    public abstract class RibbonItemEventArgs : EventArgs
    {
    }

    public class ComboBoxCurrentChangedEventArgs : RibbonItemEventArgs
    {
        internal ComboBoxCurrentChangedEventArgs()
        {
        }
    }

    public class ComboBoxDropDownOpenedEventArgs : RibbonItemEventArgs
    {
    }

    public class ComboBoxDropDownClosedEventArgs : RibbonItemEventArgs
    {
    }
}
