/*
 * Each concrete AppSet* class fixes one picker view model type. Execute builds it through the
 * new() constraint and shows the shared SetWindow with it as DataContext.
 */
using Zenvavan.Meltaria.Tools.BusbarSet.View;
using Zenvavan.Meltaria.Tools.BusbarSet.ViewModel;

namespace Zenvavan.Meltaria.Tools.BusbarSet
{
    /// <summary>
    /// Opens the picker window with a new TViewModel; one command per SetType member.
    /// </summary>
    public abstract class AppSet<TViewModel> : AppBase where TViewModel : Vm_SetBase, new()
    {
        public override void Execute()
        {
            // Show rather than ShowDialog, so Execute returns at once; each call makes a new
            // window and view model, so two clicks open two pickers.
            new SetWindow { DataContext = new TViewModel() }.Show();
        }
    }

    public class AppSetAngle55 : AppSet<Vm_SetAngle55> { }

    public class AppSetPlugIn55 : AppSet<Vm_SetPlugIn55> { }

    public class AppSetBox55 : AppSet<Vm_SetBox55> { }

    public class AppSetFlange55 : AppSet<Vm_SetFlange55> { }

    public class AppSetSpecial55 : AppSet<Vm_SetSpecial55> { }

    public class AppSetTransformerInput55 : AppSet<Vm_SetTransformerInput55> { }

    public class AppSetAngle68 : AppSet<Vm_SetAngle68> { }

    public class AppSetFlange68 : AppSet<Vm_SetFlange68> { }

    public class AppSetSpecial68 : AppSet<Vm_SetSpecial68> { }

    public class AppSetTransformerInput68 : AppSet<Vm_SetTransformerInput68> { }
}
