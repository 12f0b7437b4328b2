using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace Zenvavan.Meltaria.Tools.Busbar.View
{
    public partial class EditBusbarWindow : Window
    {
        public EditBusbarWindow()
        {
            InitializeComponent();
            // The view model hides, shows and closes the window through this message, and only
            // while the window is open.
            Messenger.Default.Register<Action<Window>>(this, a => a(this));
            Closed += (s, e) => Messenger.Default.Unregister(this);
        }
    }
}
