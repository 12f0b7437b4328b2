using Autodesk.Revit.UI;
using GalaSoft.MvvmLight.Ioc;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.RevitRibbonUtility;

namespace Zenvavan.Meltaria.Addin
{
    /// <summary>
    /// What Revit starts from the .addin manifest. The event and the catalogue come first, so they
    /// are in place even if the ribbon cannot be built; every button runs an AppBase command.
    /// </summary>
    public class AddinApp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            // Created here, in an API context: CachedDocs.RunExt raises it from every command.
            RevitExternalEvent.ExEvent = ExternalEvent.Create(new RevitExternalEvent());
            // One repository for the session: SimpleIoc keeps the instance its factory creates.
            SimpleIoc.Default.Register<IRepository>(() => new EFRepository());

            Ribbon.GetApplication(application)
                .Tab("Meltaria")
                .Panel("Каталог")
                .CreateButton<Base.Backend.App>("Добавить в каталог", b => b.SetToolTip("Сохранить открытое семейство шинопровода в каталог Meltaria"));

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
