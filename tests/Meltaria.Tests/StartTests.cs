/*
 * Starts the add-in from a reset state: the static external event is cleared, the SimpleIoc
 * container is reset, and the library database points at a new temporary path. After OnStartup the
 * test expects the event to exist, IRepository to resolve to the same EFRepository on every
 * request, and exactly one ribbon tab named Meltaria.
 */
using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using GalaSoft.MvvmLight.Ioc;
using Xunit;
using Zenvavan;
using Zenvavan.Meltaria.Addin;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Base.Repository.Context;

namespace Meltaria.Tests
{
    public class StartTests
    {
        [Fact]
        public void OnStartupCreatesTheEventAndRegistersOneRepositoryBeforeTheRibbon()
        {
            RevitExternalEvent.ExEvent = null;
            SimpleIoc.Default.Reset();
            Library.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "db_library.db");
            var ctrl = new UIControlledApplication(new UIApplication(new Application()));

            // Under Mono the ribbon's buttons fail to load (their data holds WPF images); nothing else may fail.
            var error = Record.Exception(() => new AddinApp().OnStartup(ctrl));
            Assert.True(error == null || error is TypeLoadException, error?.ToString());

            Assert.NotNull(RevitExternalEvent.ExEvent);
            var repo = SimpleIoc.Default.GetInstance<IRepository>();
            Assert.IsType<EFRepository>(repo);
            // Two resolutions return one instance, so the repository is registered as a single
            // shared object.
            Assert.Same(repo, SimpleIoc.Default.GetInstance<IRepository>());
            Assert.Equal(new[] { "Meltaria" }, ctrl.RibbonTabNames);
        }
    }
}
