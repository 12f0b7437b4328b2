using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace Zenvavan.Meltaria.Tools.BusbarSet.View
{
    /// <summary>
    /// The picker of every Vm_Set* view model: its Items as tiles, a click runs SelectCommand with
    /// the tile's BusbarType. Shown modeless, because the view model closes it through
    /// Action&lt;Window&gt; from inside the external event, which Revit runs only while no modal
    /// dialog is up.
    /// </summary>
    public partial class SetWindow : Window
    {
        public SetWindow()
        {
            InitializeComponent();
            Messenger.Default.Register<Action<Window>>(this, a => a(this));
            // A closed window that still answered would throw on the next Close.
            Closed += (s, e) => Messenger.Default.Unregister<Action<Window>>(this);
        }
    }
}
