/*
 * Runs the docking-block specification command. It builds a single-item view model and passes
 * BusbarType.DockingBlockSpec, cast to int, straight to its SelectCommand.
 */
using System.Windows;
using System.Windows.Threading;
using Zenvavan.Meltaria.Tools.BusbarSet.ViewModel;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using GalaSoft.MvvmLight.Messaging;

namespace Zenvavan.Meltaria.Tools.BusbarSet
{
    public class AppDockingBlockSpec : AppBase
    {
        public override void Execute()
        {
            var vm = new Vm_SetSingleItem55();
            vm.SelectCommand.Execute((int)BusbarType.DockingBlockSpec);

        }

    }
}
