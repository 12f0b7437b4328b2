using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalaSoft.MvvmLight.Ioc;
using Zenvavan.Meltaria.Base.Repository;

namespace Zenvavan
{
    /// <summary>
    /// A command that Revit can bind to a button: Revit's Execute runs the command's own Execute,
    /// which hands its work to CachedDocs.RunExt.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public abstract class AppBase : ICommand, IExternalCommand
    {
        /// <summary>
        /// The catalogue that the add-in registered in SimpleIoc at start-up.
        /// </summary>
        protected IRepository Repo => SimpleIoc.Default.GetInstance<IRepository>();

        public abstract void Execute();

        Result IExternalCommand.Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Execute();
            return Result.Succeeded;
        }
    }
}
