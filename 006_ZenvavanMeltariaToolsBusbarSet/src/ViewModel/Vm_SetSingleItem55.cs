/*
 * Carries only a transaction name. SetType is left at its default and Init is empty, so callers
 * such as AppDockingBlockSpec pass a BusbarType straight to SelectCommand.
 */
using Zenvavan.Meltaria.Tools.BusbarSet.Model;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    internal class Vm_SetSingleItem55 : Vm_SetBase55
    {
        public Vm_SetSingleItem55()
        {
            NameTransaction = "Добавить элемент";
        }

        protected internal override void Init()
        {
        }
    }
}
