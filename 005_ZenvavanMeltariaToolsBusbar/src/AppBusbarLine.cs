using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Zenvavan.Meltaria.Tools.Busbar.View;
using Zenvavan.Meltaria.Tools.Busbar.ViewModel;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.Cmd;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Busbar
{
    /// <summary>
    /// Opens the line dialog, which lays a new busbar line or another run of a stored one.
    /// </summary>
    public class AppBusbarLine : AppBase
    {
        public override void Execute()
        {
            RunExt(docs =>
            {
                // The view model asks for the document and the stored lines while it is created.
                Messenger.Default.Register<Action<Documents>>(this, a => a(docs));
                Messenger.Default.Register<Action<List<BusbarLine>>>(this, a =>
                {
                    new GetBusBarData(docs.Doc, BusbarLine.Guid).Set(out var lines);
                    a(lines);
                });
                var vm = new Vm_BodyTools();
                Messenger.Default.Unregister(this);

                // Modal and inside the external event, since the dialog's commands pick in the
                // model and run transactions.
                new BusbarLineWindow { DataContext = vm }.ShowDialog();
                vm.Cleanup();
            });
        }
    }
}
