/*
 * Tests for the catalogue data layer and the job that stores an open family in it. Each test
 * points the static Library.path at a new folder under the temp path named by a fresh GUID, so
 * each test starts with no database and no saved copies. Repository tests open an EFRepository,
 * write, dispose and reopen it, so every check reads what went to the file. Job tests build a
 * family document with FamilyDocument, queue the job with OpenedFamily.AddFamily and run it with
 * uiapp.Idle, then inspect the database and the copy saved beside the family.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.StandIn;
using Autodesk.Revit.UI;
using Xunit;
using Zenvavan;
using Zenvavan.Meltaria.Base.Backend;
using Zenvavan.Meltaria.Base.Data;
using Zenvavan.Meltaria.Base.Data.Model;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Base.Repository.Context;
using Zenvavan.Meltaria.Tools.Model;
using Definition = Zenvavan.Meltaria.Base.Data.Definition;
using Element = Zenvavan.Meltaria.Base.Data.Element;
using Parameter = Zenvavan.Meltaria.Base.Data.Parameter;
using StorageType = Zenvavan.Meltaria.Base.Data.Model.StorageType;

namespace Meltaria.Tests
{
    public class CatalogueTests
    {
        [Fact]
        public void ParameterKeepsOnlyValuesItsStorageAccepts()
        {
            // With Double storage, the int 3 is kept as 3.0, and the later string and bool calls
            // leave that value unchanged.
            var d = new Parameter { StorageType = StorageType.Double };
            d.Set(3);
            d.Set("text");
            d.Set(true);
            Assert.Equal(3.0, d.Get());

            // With Integer storage the test expects 1 after Set(true), so a bool is taken as an
            // integer.
            var i = new Parameter { StorageType = StorageType.Integer };
            i.Set(2.5);
            i.Set(true);
            Assert.Equal(1, i.Get());

            // With Byte storage the array set last comes back element for element.
            var b = new Parameter { StorageType = StorageType.Byte };
            b.Set(7);
            b.Set(new byte[] { 1, 2 });
            Assert.Equal(new byte[] { 1, 2 }, b.Get());

            // A parameter whose StorageType is left at its default keeps nothing, so Get stays
            // null whatever is passed.
            var none = new Parameter();
            none.Set("x");
            none.Set(1);
            Assert.Null(none.Get());
        }

        [Fact]
        public void RepositoryCreatesTheFileAndKeepsElementsWithTheirParameters()
        {
            // The db folder does not exist yet, so the assertion at 298 shows that constructing
            // the repository creates both the folders and the file.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Library.path = Path.Combine(dir, "db", "db_library.db");

            using (var repo = new EFRepository())
            {
                Assert.True(File.Exists(Library.path));
                var def = new Definition { DefinitionType = DefinitionType.BusbarType };
                var el = new Element { Name = "A", Description = "first" };
                // The parameter refers to its element and definition only through navigation
                // properties, and all three creates are written by one SaveChanges.
                var p = new Parameter { StorageType = StorageType.Integer, HostedElement = el, Definition = def };
                p.Set(101);
                repo.Definitions.Create(def);
                repo.Elements.Create(el);
                repo.Parameters.Create(p);
                repo.SaveChanges();
            }

            using (var repo = new EFRepository())
            {
                // A second repository instance reads from the file; the include expression loads
                // HostedParameters together with the element.
                var el = repo.Elements.Select(e => e.Name == "A", e => e.HostedParameters).Single();
                Assert.Equal(101, el.HostedParameters.Single().AsInteger);
                Assert.Empty(repo.Elements.Select(e => e.Name == "B"));

                el.Description = "second";
                repo.Elements.Update(el);
                // Removing by ids takes an array; 999 matches no row, and the SaveChanges that
                // follows must still succeed.
                repo.Parameters.Remove(el.HostedParameters.Select(x => x.Id).ToArray());
                repo.Parameters.Remove(999);
                repo.SaveChanges();
            }

            using (var repo = new EFRepository())
            {
                Assert.Equal("second", repo.Elements.Select().Single().Description);
                Assert.Empty(repo.Parameters.Select());
                // The definition stays after its only parameter is removed.
                Assert.Single(repo.Definitions.Select(d => d.DefinitionType == DefinitionType.BusbarType));
            }
        }

        [Fact]
        public void CatalogueJobStoresTheZippedCopyAndBusbarTypeAndUpdatesItsEntryOnTheNextRun()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var busbarType = ParameterTemplate.Shared(M_ParameterSet.BusbarType.Guid, "M_BusbarType", Autodesk.Revit.DB.StorageType.Integer);
            busbarType.Formula = "101";
            var (app, uiapp, doc) = FamilyDocument(dir, busbarType,
                ParameterTemplate.Shared(M_ParameterSet.ME_GuidType.Guid, "M_Guid", Autodesk.Revit.DB.StorageType.String, ""));

            new OpenedFamily().AddFamily();
            uiapp.Idle();
            // Changing the BusbarType formula from 101 to 102 between two runs checks that the
            // second run updates the same entry instead of adding one: one element, two parameters
            // and two definitions.
            doc.RunAsHost(() => doc.FamilyManager.SetFormula(doc.FamilyManager.get_Parameter(M_ParameterSet.BusbarType.Guid), "102"));
            new OpenedFamily().AddFamily();
            uiapp.Idle();

            using (var repo = new EFRepository())
            {
                var el = Assert.Single(repo.Elements.Select());
                // "Секция" is the description formula that FamilyDocument puts on the type.
                Assert.Equal("Секция", el.Description);
                var stored = repo.Parameters.Select(null, p => p.Definition);
                Assert.Equal(2, stored.Count);
                Assert.Equal(2, repo.Definitions.Select().Count);
                Assert.Equal(102, stored.Single(p => p.Definition.DefinitionType == DefinitionType.BusbarType).AsInteger);

                string copy = Path.Combine(dir, "Copy", "Busbar.rfa");
                // The BYTE parameter holds a zip archive whose single entry must equal, byte for
                // byte, the copy saved in the Copy folder.
                var blob = stored.Single(p => p.Definition.DefinitionType == DefinitionType.BYTE);
                using (var zip = new ZipArchive(new MemoryStream(blob.AsByte)))
                using (var entry = new MemoryStream())
                {
                    Assert.Single(zip.Entries).Open().CopyTo(entry);
                    Assert.Equal(File.ReadAllBytes(copy), entry.ToArray());
                }
                Assert.True(app.FamilyCatalogue.TryResolve(copy, out FamilyDefinition saved));
                // In the saved copy, the ME_GuidType type parameter carries the Guid of the stored
                // element.
                Assert.Equal(el.Guid, saved.Symbols[0].TypeParameters.Single(t => t.Guid == M_ParameterSet.ME_GuidType.Guid).Value);
            }
        }

        [Fact]
        public void CatalogueJobSavesTheCopyOfAFamilyWithoutTheIdAndStoresItsPlainBusbarTypeValue()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // This family has no ME_GuidType parameter, and its BusbarType is a plain value of 101
            // rather than a formula.
            var (app, uiapp, _) = FamilyDocument(dir, ParameterTemplate.Shared(M_ParameterSet.BusbarType.Guid, "M_BusbarType", Autodesk.Revit.DB.StorageType.Integer, 101));

            new OpenedFamily().AddFamily();
            uiapp.Idle();

            using (var repo = new EFRepository())
            {
                var stored = repo.Parameters.Select(null, p => p.Definition);
                Assert.Equal(101, stored.Single(p => p.Definition.DefinitionType == DefinitionType.BusbarType).AsInteger);
                string copy = Path.Combine(dir, "Copy", "Busbar.rfa");
                using (var zip = new ZipArchive(new MemoryStream(stored.Single(p => p.Definition.DefinitionType == DefinitionType.BYTE).AsByte)))
                using (var entry = new MemoryStream())
                {
                    Assert.Single(zip.Entries).Open().CopyTo(entry);
                    Assert.Equal(File.ReadAllBytes(copy), entry.ToArray());
                }
                Assert.True(app.FamilyCatalogue.TryResolve(copy, out FamilyDefinition saved));
                // The saved copy is also expected to have AlwaysVertical set.
                Assert.True(saved.AlwaysVertical);
            }
        }

        [Fact]
        public void CatalogueRunAfterAFailedRunStoresTheFamilyOnce()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var (_, uiapp, _) = FamilyDocument(dir, ParameterTemplate.Shared(M_ParameterSet.ME_GuidType.Guid, "M_Guid", Autodesk.Revit.DB.StorageType.String, ""));
            // A folder at the copy path makes the first run fail when it saves the copy.
            string blocker = Directory.CreateDirectory(Path.Combine(dir, "Copy", "Busbar.rfa")).FullName;

            new OpenedFamily().AddFamily();
            // The copy path is a folder, so saving the copy throws; the job's error box needs a display under Mono.
            try { uiapp.Idle(); } catch (Exception) { }
            Directory.Delete(blocker);
            new OpenedFamily().AddFamily();
            uiapp.Idle();

            using (var repo = new EFRepository())
            {
                // After the failed run and the retry there is exactly one element and one
                // parameter row, so the family is stored once.
                Assert.Single(repo.Elements.Select());
                Assert.Single(repo.Parameters.Select());
            }
        }

        [Fact]
        public void ContextsAttachTheAssemblyResolverOnce()
        {
            // Each EFRepository creates a context, and two are created here before the count
            // starts.
            Library.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "db", "db_library.db");
            new EFRepository().Dispose();
            new EFRepository().Dispose();
            int retries = 0;
            // The load below asks for the full name with its version, so the handler counts only
            // lookups for the bare name "Meltaria.Missing", made by a resolver the contexts
            // attached; a count of exactly 1 means that resolver runs once.
            ResolveEventHandler count = (s, e) => { if (e.Name == "Meltaria.Missing") retries++; return null; };
            AppDomain.CurrentDomain.AssemblyResolve += count;
            try
            {
                // ThrowsAny accepts any IOException, which includes FileNotFoundException.
                Assert.ThrowsAny<IOException>(() => System.Reflection.Assembly.Load("Meltaria.Missing, Version=1.0.0.0"));
            }
            finally
            {
                // The handler is removed even when the assertion fails, so it cannot count loads
                // made by later tests.
                AppDomain.CurrentDomain.AssemblyResolve -= count;
            }
            Assert.Equal(1, retries);
        }

        private static (Application, UIApplication, Document) FamilyDocument(string dir, params ParameterTemplate[] typeParameters)
        {
            Library.path = Path.Combine(dir, "db", "db_library.db");
            // Pending external-event requests are cleared and ExEvent is recreated, so requests
            // queued by earlier tests cannot run in this one.
            ExternalEvent.ClearPending();
            RevitExternalEvent.ExEvent = ExternalEvent.Create(new RevitExternalEvent());
            var app = new Application();
            var uiapp = new UIApplication(app);
            var description = ParameterTemplate.BuiltIn(BuiltInParameter.ALL_MODEL_DESCRIPTION, Autodesk.Revit.DB.StorageType.String);
            // The formula is a quoted string literal, so the description evaluates to the text
            // itself.
            description.Formula = "\"Секция\"";
            var symbol = new FamilyDefinition("Busbar", BuiltInCategory.OST_CableTrayFitting);
            var type = symbol.AddSymbol("1000").AddTypeParameter(description);
            foreach (var t in typeParameters) type.AddTypeParameter(t);
            // The family is created at dir/Busbar.rfa, and the tests expect its copy at
            // dir/Copy/Busbar.rfa.
            var doc = app.CreateFamilyDocument(symbol, Path.Combine(dir, "Busbar.rfa"));
            doc.AddView(ViewType.ThreeD, "Вид 1");
            // The document is made active in uiapp before the tests start the job.
            uiapp.ActivateDocument(doc);
            return (app, uiapp, doc);
        }
    }
}
