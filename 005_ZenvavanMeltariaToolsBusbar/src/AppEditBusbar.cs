/*
 * Inside RunExt, a pick is checked as a busbar piece, its LineName parameter is read, and the
 * stored line with that name is looked up. The edit view model is then created, fed the line and
 * the instance through the messenger, and shown in a modal window.
 */
using System.Windows;
using Autodesk.Revit.DB;
using GalaSoft.MvvmLight.Messaging;
using Zenvavan.Meltaria.Tools.Busbar.View;
using Zenvavan.Meltaria.Tools.Busbar.ViewModel;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Busbar
{
    /// <summary>
    /// Opens the edit dialog for the line of a picked busbar element.
    /// </summary>
    public class AppEditBusbar : AppBase
    {
        public override void Execute()
        {
            CachedDocs.RunExt(docs =>
            {
                using (var pool = new Operator())
                {
                    // The check runs on the picked element only after the pick itself has gone
                    // through the same pool.
                    pool.RunOperation(new SelectFittingElement(docs, "Выберите элемент линии шинопровода Meltaria, что бы изменить параметры"), out Element element)
                        .RunOperation(new CheckIsValidSelectionBusbur(docs, element));
                    // A failed pick or check ends here with no dialog shown.
                    if (pool.GetState() != State.Run)
                        return;

                    var name = element.get_Parameter(M_ParameterSet.LineName.Guid).AsString();
                    pool.RunOperation(new GetBusbarLine(docs.Doc, name), out BusbarLine line);
                    // A name with no stored line stops here, since the view model needs the line's
                    // settings.
                    if (line == null)
                    {
                        MessageBox.Show($"Линия шинопровода с именем \"{name}\" не зарегистрирована в программе.", "Внимание!");
                        return;
                    }

                    // The view model is created before the sends, because the messenger delivers
                    // only to handlers that are already registered.
                    var vm = new Vm_EditBusbar();
                    // The line goes first: the element's handler reads it.
                    Messenger.Default.Send(line);
                    Messenger.Default.Send((FamilyInstance)element);
                    new EditBusbarWindow { DataContext = vm }.ShowDialog();
                    // Cleanup runs once the dialog has closed, still inside the using, so the pool
                    // is disposed after the view model is done.
                    vm.Cleanup();
                }
            });
        }
    }
}
