using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.StandIn;
using Autodesk.Revit.UI;
using Zenvavan.Meltaria.Addin;

namespace Meltaria.Example
{
    /// <summary>
    /// Plays Revit's part on the stand-in: start-up, one button click, one idle cycle. A step that
    /// fails is reported and the host goes on, as Revit does.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var app = new Application();
            var uiapp = new UIApplication(app);
            var ctrl = new UIControlledApplication(uiapp);
            Step("OnStartup", () => new AddinApp().OnStartup(ctrl));
            Console.Write(ctrl.DescribeRibbon());

            string dir = Path.Combine(Path.GetTempPath(), "meltaria-example");
            Directory.CreateDirectory(dir);
            var family = new FamilyDefinition("Busbar", BuiltInCategory.OST_CableTrayFitting);
            family.AddSymbol("1000");
            Document doc = app.CreateFamilyDocument(family, Path.Combine(dir, "Busbar.rfa"));
            uiapp.ActivateDocument(doc);
            Console.WriteLine("Opened: " + doc);

            // A click on "Добавить в каталог": Revit creates the button's class and calls its Execute.
            string message = null;
            IExternalCommand command = new Zenvavan.Meltaria.Base.Backend.App();
            Step("Button click", () => command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));

            Console.WriteLine("Idle: " + ExternalEvent.PendingCount + " external event(s) queued");
            uiapp.Idle();
        }

        private static void Step(string name, Action step)
        {
            try
            {
                step();
                Console.WriteLine(name + ": done");
            }
            catch (Exception e)
            {
                Console.WriteLine(name + " failed: " + e.GetType().Name + ": " + e.GetBaseException().Message);
            }
        }
    }
}
