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
        internal ComboBoxCurrentChangedEventArgs(ComboBoxMember oldValue, ComboBoxMember newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public ComboBoxMember OldValue { get; }

        public ComboBoxMember NewValue { get; }
    }

    public class ComboBoxDropDownOpenedEventArgs : RibbonItemEventArgs
    {
        internal ComboBoxDropDownOpenedEventArgs()
        {
        }
    }

    public class ComboBoxDropDownClosedEventArgs : RibbonItemEventArgs
    {
        internal ComboBoxDropDownClosedEventArgs()
        {
        }
    }
}
