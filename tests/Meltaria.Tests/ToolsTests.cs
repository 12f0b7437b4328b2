/*
 * Covers assorted tool steps on freshly opened documents: model cleanup, CheckNORMAL's facing
 * rules between neighbouring fittings, selection and pick checks, the UnitBusbar class chosen per
 * BusbarType, Title's per-language text, the shared parameters file, loading a catalogued family
 * from the EF repository through the cache folder, and walks along connected elements. Fitting
 * builds each fitting from a new family with the parameters these steps read. Set writes an
 * integer parameter and returns the element for chaining, and Normal unwraps CheckNORMAL's out
 * value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.StandIn;
using Xunit;
using Zenvavan.Meltaria.Base.Data.Model;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Base.Repository.Context;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.RotateUnit;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using Data = Zenvavan.Meltaria.Base.Data;
using StorageType = Autodesk.Revit.DB.StorageType;

namespace Meltaria.Tests
{
    public class ToolsTests
    {
        private static readonly XYZ X = XYZ.BasisX, Y = XYZ.BasisY, Z = XYZ.BasisZ;
        /// <summary>
        /// A placement at the origin with identity axes, for tests where position does not matter.
        /// </summary>
        private static readonly Transform At0 = HostTransforms.Placement(XYZ.Zero, X, Y);
        /// <summary>
        /// Prefix-incremented for F names; the catalogue test also uses it, post-incremented, to
        /// make the Angle family name.
        /// </summary>
        private static int families;

        /// <summary>
        /// A Meltaria fitting (no busbar type parameter when type is null) placed at `at`, with connectors 1, 2, ...
        /// (described "1", "2", ...) at the given local points, each pointing away from the origin.
        /// </summary>
        private static FamilyInstance Fitting(Document doc, BusbarType? type, Transform at, params XYZ[] connectors)
        {
            var def = new FamilyDefinition("F" + ++families, BuiltInCategory.OST_CableTrayFitting);
            // LineName defaults to L1 and Amperage to 630. Neutral, RotateSwitchboard and RePhase
            // start at 0.
            def.AddInstanceParameter(ParameterTemplate.Shared(M_ParameterSet.LineName.Guid, M_ParameterSet.LineName.Name, StorageType.String, "L1"));
            def.AddInstanceParameter(ParameterTemplate.Shared(M_ParameterSet.Amperage.Guid, M_ParameterSet.Amperage.Name, StorageType.Double, 630.0));
            foreach (var p in new[] { M_ParameterSet.Neutral, M_ParameterSet.RotateSwitchboard, M_ParameterSet.RePhase })
                def.AddInstanceParameter(ParameterTemplate.Shared(p.Guid, p.Name, StorageType.Integer, 0));
            var symbol = def.AddSymbol("1");
            // A null type leaves the BusbarType parameter off entirely, which tests use for a
            // non-busbar fitting.
            if (type != null)
                symbol.AddTypeParameter(ParameterTemplate.Shared(M_ParameterSet.BusbarType.Guid, M_ParameterSet.BusbarType.Name, StorageType.Integer, (int)type));
            for (var i = 0; i < connectors.Length; i++)
                symbol.AddConnector(i + 1, connectors[i], connectors[i].Normalize(), (i + 1).ToString());
            var family = doc.AddFamily(def);
            return doc.PlaceInstance((FamilySymbol)doc.GetElement(family.GetFamilySymbolIds().First()), at);
        }

        /// <summary>
        /// Changes the element in place, so later checks in the same test see the new value.
        /// </summary>
        private static T Set<T>(T e, ME_Parameter p, int value) where T : Element
        {
            e.get_Parameter(p.Guid).Set(value);
            return e;
        }

        private static bool Normal(Document doc, FamilyInstance current, FamilyInstance next)
        {
            new CheckNORMAL(doc, current, next).Set(out var normal);
            return normal;
        }

        [Fact]
        public void ClearModelDeletesOnlyUnconnectedTraysAtOffsetZero()
        {
            var doc = Docs.Open().Doc;
            var type = doc.AddCableTrayType("T");
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElementIds().First();
            // Each tray runs along X from x0 to x1 at the given y, on the first level, with offset
            // left at its default.
            CableTray Tray(double y, double x0, double x1) => CableTray.Create(doc, type.Id, new XYZ(x0, y, 0), new XYZ(x1, y, 0), level);
            var loose = Tray(0, 0, 5);
            var connected = Tray(5, 0, 5);
            // connected is joined end to end with a second tray running 5 to 10, and high is
            // raised to a 3000 mm offset. Only loose is both unjoined and at offset zero.
            Util.GetConnectors(connected)[1].ConnectTo(Util.GetConnectors(Tray(5, 5, 10))[0]);
            var high = Tray(10, 0, 5);
            high.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).Set(Util.MmToFoot(3000));

            new ClearModel(doc).Set();

            Assert.Null(doc.GetElement(loose.Id));
            Assert.NotNull(doc.GetElement(connected.Id));
            Assert.NotNull(doc.GetElement(high.Id));
        }

        [Fact]
        public void CheckNormalAcceptsOnlyFittingsWhoseSidesLineUp()
        {
            var doc = Docs.Open().Doc;
            // A straight along X ending at (1,0,0), its side along Y.
            var straight = Fitting(doc, BusbarType.Straight, HostTransforms.Placement(XYZ.Zero, X, Y), -X, X);

            // The same straight shifted 2 ft along X, so its first end meets the straight's end at
            // (1,0,0) with the sides aligned. Setting next's Neutral to 1 makes the pair fail, and
            // next keeps Neutral = 1 afterwards.
            var next = Fitting(doc, BusbarType.Straight, HostTransforms.Placement(new XYZ(2, 0, 0), X, Y), -X, X);
            Assert.True(Normal(doc, straight, next));
            Assert.False(Normal(doc, straight, Set(next, M_ParameterSet.Neutral, 1)));

            // An angle joined by its first leg shows its reversed facing, by its second leg its hand.
            var angle = Fitting(doc, BusbarType.AngleHorisontal, HostTransforms.Placement(new XYZ(1, -1, 0), X, -Y), -Y, X);
            // At (1,-1,0) with local Y along -Y, the angle's local -Y end maps to (1,-1,0) +
            // (0,1,0) = (1,0,0), the straight's end.
            Assert.True(Normal(doc, straight, angle));
            // At the origin, the angle's local X end is the one at (1,0,0), so the join is by its
            // second leg, and the test expects false.
            angle = Fitting(doc, BusbarType.AngleHorisontal, HostTransforms.Placement(XYZ.Zero, X, -Y), -Y, X);
            Assert.False(Normal(doc, straight, angle));
            // An angle joined to neither side of next shows its own hand, not next's.
            Assert.False(Normal(doc, Fitting(doc, BusbarType.AngleHorisontal, HostTransforms.Placement(new XYZ(20, 0, 0), Y, X), -Y, X), angle));

            // A tee joined by a run end shows its reversed facing, by its branch its reversed hand.
            var tee = Fitting(doc, BusbarType.THorisontal, HostTransforms.Placement(new XYZ(2, 0, 0), X, -Y), -X, X, Y);
            // At (2,0,0), the tee's local -X run end maps to (1,0,0).
            Assert.True(Normal(doc, straight, tee));
            // At (1,1,0) with local Y along -Y, the branch end maps to (1,1,0) - (0,1,0) =
            // (1,0,0), so the branch meets the straight and the test expects false.
            tee = Fitting(doc, BusbarType.THorisontal, HostTransforms.Placement(new XYZ(1, 1, 0), X, -Y), -X, X, Y);
            Assert.False(Normal(doc, straight, tee));

            // A switchboard joined by its connector 1 shows its reversed hand, or its reversed facing once turned.
            var board = Fitting(doc, BusbarType.SwitchboardACB_Down, HostTransforms.Placement(new XYZ(1, 1, 0), -Y, X), X);
            // With local X along -Y, the board's single connector maps to (1,1,0) - (0,1,0) =
            // (1,0,0).
            Assert.True(Normal(doc, straight, board));
            Assert.False(Normal(doc, straight, Set(board, M_ParameterSet.RotateSwitchboard, 1)));

            // A cable switch with its neutral swapped shows its hand, on either side of the pair.
            var cableSwitch = Set(Fitting(doc, BusbarType.SwitchboardCableSwitch_Up, HostTransforms.Placement(new XYZ(5, 5, 0), Y, -X), X), M_ParameterSet.Neutral, 1);
            // The switch sits at (5,5,0), apart from the straight. With Neutral 1, the test
            // expects true in both argument orders and false once RotateSwitchboard is set.
            Assert.True(Normal(doc, straight, cableSwitch));
            Assert.True(Normal(doc, cableSwitch, straight));
            Assert.False(Normal(doc, straight, Set(cableSwitch, M_ParameterSet.RotateSwitchboard, 1)));
            // The Down variant, with the same placement and Neutral 1, is also expected true in
            // both orders.
            var downSwitch = Set(Fitting(doc, BusbarType.SwitchboardCableSwitch_Down, HostTransforms.Placement(new XYZ(5, 5, 0), Y, -X), X), M_ParameterSet.Neutral, 1);
            Assert.True(Normal(doc, straight, downSwitch));
            Assert.True(Normal(doc, downSwitch, straight));
        }

        [Fact]
        public void SelectionCheckPassesOnlyANamedBusbarPartOfAStoredLine()
        {
            var docs = Docs.Open();
            var doc = docs.Doc;
            // A local function that keeps only the State of CheckIsValidSelectionBusbur for an
            // element.
            State Check(Element e) => new CheckIsValidSelectionBusbur(docs, e).Set().State;
            var part = Fitting(doc, BusbarType.Straight, At0, -X, X);

            // Fails until a BusbarLine named L1, matching the part's default LineName, is stored
            // under BusbarLine.Guid.
            Assert.Equal(State.Failed, Check(part));
            doc.SetData(new List<BusbarLine> { new BusbarLine { LineName = "L1" } }, BusbarLine.Guid);
            Assert.Equal(State.Run, Check(part));

            // With L1 stored, a BypassPlugInBox1, a fitting without BusbarType, a tray, and the
            // part with its line name emptied are each expected to fail.
            Assert.Equal(State.Failed, Check(Fitting(doc, BusbarType.BypassPlugInBox1, At0, -X, X)));
            Assert.Equal(State.Failed, Check(Fitting(doc, null, At0, -X, X)));
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements()[0].Id;
            Assert.Equal(State.Failed, Check(CableTray.Create(doc, doc.AddCableTrayType("T").Id, XYZ.Zero, X, level)));
            part.get_Parameter(M_ParameterSet.LineName.Guid).Set("");
            Assert.Equal(State.Failed, Check(part));
        }

        [Fact]
        public void FittingPickRefusesTraysAndEscCancels()
        {
            var docs = Docs.Open();
            var part = Fitting(docs.Doc, BusbarType.Straight, At0, -X, X);
            var level = new FilteredElementCollector(docs.Doc).OfClass(typeof(Level)).ToElements()[0].Id;
            var tray = CableTray.Create(docs.Doc, docs.Doc.AddCableTrayType("T").Id, XYZ.Zero, X, level);
            // Picks are queued in order, the tray first and then the part; a third pick finds the
            // queue empty.
            docs.Selection.EnqueuePick(tray.Id);
            docs.Selection.EnqueuePick(part.Id);

            // The tray is refused and the following pick, the part, is returned.
            Assert.Equal(State.Run, new SelectFittingElement(docs, "").Set(out var picked).State);
            Assert.Same(part, picked);
            // With nothing queued the step reports Cancel and leaves picked null.
            Assert.Equal(State.Cancel, new SelectFittingElement(docs, "").Set(out picked).State);
            Assert.Null(picked);
        }

        [Fact]
        public void UnitIsChosenByBusbarTypeAndReportsItsEnds()
        {
            var doc = Docs.Open().Doc;
            // Each fitting here has ends at -X and X at the origin; only its BusbarType differs.
            UnitBusbar Unit(BusbarType type) => UnitBusbar.Create(Fitting(doc, type, At0, -X, X));
            Assert.IsType<AngleHorisontal>(Unit(BusbarType.AngleHorisontalDegree));
            Assert.IsType<AngleVertical>(Unit(BusbarType.AngleVertical));
            Assert.IsType<FlangeTHorisontalOuter>(Unit(BusbarType.FlangeTHorisontal));
            Assert.IsType<FlangeKombiRightHorisontal>(Unit(BusbarType.FlangeKombiRightHorisontal));
            // Names differ from the enum, for example DockingBlock gives StraightBusbars and
            // Straight gives PluginBusbars, and BypassPlugInBox1 gives null.
            Assert.IsType<StraightBusbars>(Unit(BusbarType.DockingBlock));
            Assert.IsType<PluginBusbars>(Unit(BusbarType.Straight));
            Assert.IsType<SwitchboardBusbar>(Unit(BusbarType.SwitchboardCableSwitch_Up));
            Assert.Null(Unit(BusbarType.BypassPlugInBox1));

            // A vertical angle at (5,0,0): its legs run along -hand and along Z, its ends face up along BasisY.
            var angle = Fitting(doc, BusbarType.AngleVertical, HostTransforms.Placement(new XYZ(5, 0, 0), Y, -X), -X, Z);
            // With local X along Y, the straight's second end maps to (5,-2,0) + (0,1,0) =
            // (5,-1,0), where the angle's first end also lies.
            var straight = Fitting(doc, BusbarType.Straight, HostTransforms.Placement(new XYZ(5, -2, 0), Y, -X), -X, X);
            angle.GetConnectors()[0].ConnectTo(straight.GetConnectors()[1]);
            // ConnectorVectors(true) yields only the joined end, and ConnectorVectors(false) only
            // the free one.
            var joined = Assert.Single(UnitBusbar.Create(angle).ConnectorVectors(true));
            var free = Assert.Single(UnitBusbar.Create(angle).ConnectorVectors(false));
            Assert.True(joined.Direction.IsAlmostEqualTo(-Y) && joined.Origin.IsAlmostEqualTo(new XYZ(5, -1, 0)));
            // Local Z stays world Z under this placement, so the free end sits at (5,0,1).
            Assert.True(free.Direction.IsAlmostEqualTo(Z) && free.Origin.IsAlmostEqualTo(new XYZ(5, 0, 1)));
            Assert.True(joined.UpDirection.IsAlmostEqualTo(-X) && free.UpDirection.IsAlmostEqualTo(-X));
        }

        [Fact]
        public void TitleKeepsEachLanguageUnderItsCode()
        {
            var title = new Title();
            title.Set("en-EN", "Line");
            title.Set("ru-RU", "Линия");
            // Setting an empty text returns null and leaves the stored Russian text in place.
            Assert.Null(title.Set("ru-RU", ""));
            Assert.Equal("Линия", title.Get("ru-RU"));
            Assert.Equal("Line", title.Get("en-EN"));
            // A code that was never set, de-DE, is expected to return the en-EN text.
            Assert.Equal("Line", title.Get("de-DE"));
        }

        [Fact]
        public void SharedParametersFileIsWrittenOnceAndBindsTheLineNameToTraysAndFittings()
        {
            // A new temporary folder, so no shared parameters file exists there yet.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var docs = Docs.Open();

            // The first call creates the file, and SetParameterLineName binds LineName through it.
            new GetSharedParametersFile(dir).Set(out var path);
            Assert.Equal(State.Run, new SetParameterLineName(docs, path, M_ParameterSet.LineName.Guid).Set().State);

            var level = new FilteredElementCollector(docs.Doc).OfClass(typeof(Level)).ToElements()[0].Id;
            var tray = CableTray.Create(docs.Doc, docs.Doc.AddCableTrayType("T").Id, XYZ.Zero, X, level);
            // A tray created after the binding carries LineName. The application's
            // SharedParametersFilename is expected to be empty afterwards.
            Assert.Equal(M_ParameterSet.LineName.Name, tray.get_Parameter(M_ParameterSet.LineName.Guid)?.Definition.Name);
            Assert.Equal("", docs.App.SharedParametersFilename);

            // The file is overwritten with other text and then requested again. The same path
            // comes back with the text untouched, so an existing file is not rewritten.
            File.WriteAllText(path, "kept", Encoding.Unicode);
            new GetSharedParametersFile(dir).Set(out var again);
            Assert.Equal(path, again);
            Assert.Equal("kept", File.ReadAllText(path, Encoding.Unicode));
        }

        [Fact]
        public void CataloguedFamilyIsUnpackedLoadedAndFoundAgainByItsGuid()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The repository's database goes into a new temporary folder that no other run uses.
            Library.path = Path.Combine(dir, "db", "db_library.db");
            var doc = Docs.Open().Doc;

            // What the catalogue command stores: the family stamped with the element guid, zipped, and its busbar type.
            var element = new Data.Element { Name = "Angle" + families++ };
            var def = new FamilyDefinition(element.Name, BuiltInCategory.OST_CableTrayFitting);
            def.AddSymbol("1").AddTypeParameter(ParameterTemplate.Shared(M_ParameterSet.ME_GuidType.Guid, M_ParameterSet.ME_GuidType.Name, StorageType.String, element.Guid));
            var copy = Path.Combine(dir, "Copy", element.Name + ".rfa");
            // Registers the definition in FamilyCatalogue under the Copy path; the bytes at that
            // path are then zipped under the family's name.
            doc.Application.FamilyCatalogue.Register(copy, def, true);
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = archive.CreateEntry(element.Name + ".rfa").Open())
                entry.Write(File.ReadAllBytes(copy), 0, (int)new FileInfo(copy).Length);
            // Two elements share one BusbarType definition, element as AngleHorisontal and other
            // as THorisontal. Only element gets the zipped bytes, stored as a Byte parameter.
            using (var repo = new EFRepository())
            {
                var typeDef = new Data.Definition { DefinitionType = DefinitionType.BusbarType };
                var other = new Data.Element { Name = "Tee" };
                var type = new Data.Parameter { StorageType = Zenvavan.Meltaria.Base.Data.Model.StorageType.Integer, HostedElement = element, Definition = typeDef };
                var otherType = new Data.Parameter { StorageType = Zenvavan.Meltaria.Base.Data.Model.StorageType.Integer, HostedElement = other, Definition = typeDef };
                var blob = new Data.Parameter { StorageType = Zenvavan.Meltaria.Base.Data.Model.StorageType.Byte, HostedElement = element, Definition = new Data.Definition { DefinitionType = DefinitionType.BYTE } };
                type.Set((int)BusbarType.AngleHorisontal);
                otherType.Set((int)BusbarType.THorisontal);
                blob.Set(zip.ToArray());
                repo.Elements.Create(element, other);
                repo.Parameters.Create(type, otherType, blob);
                repo.SaveChanges();
            }

            using (var repo = new EFRepository())
            {
                // No stored element is XHorisontal, so that lookup fails. Asking for Angle is
                // expected to find element, which is stored as AngleHorisontal.
                Assert.Equal(State.Failed, new GetBaseBusbar(repo, BusbarType.XHorisontal).Set(out _).State);
                new GetBaseBusbar(repo, BusbarType.Angle).Set(out var found);
                Assert.Equal(element.Guid, found.Guid);

                // Nothing has been loaded yet, so no symbol id is found.
                new GetExistFamilySymbol(doc, found).Set(out var id);
                Assert.Null(id);
                new GetApplicationCacheFolder().Set(out var cache);
                // A backup-style name and a name that merely starts with the family's name.
                // DeleteCacheFiles is expected to remove the first and keep the second.
                var backup = Path.Combine(cache, element.Name + ".0001.rfa");
                var neighbour = Path.Combine(cache, element.Name + "1.rfa");
                File.WriteAllText(backup, "");
                File.WriteAllText(neighbour, "");
                new DeleteCacheFiles(cache, found).Set();
                Assert.False(File.Exists(backup));
                Assert.True(File.Exists(neighbour));
                File.Delete(neighbour);

                // Unpacks the rfa into the cache and loads it, then clears the cache. The loaded
                // family keeps the element's name, and a later lookup by the element finds the
                // same id.
                new CreateRfaBusbar(found, cache).Set(out var rfa);
                new LoadFamily(doc, rfa, found).Set(out id);
                new DeleteCacheFiles(cache, found).Set();
                Assert.False(File.Exists(rfa));
                Assert.Equal(element.Name, ((FamilySymbol)doc.GetElement(id)).Family.Name);
                new GetExistFamilySymbol(doc, found).Set(out var existing);
                Assert.Equal(id, existing);

                // A missing file makes LoadFamily report Failed.
                Assert.Equal(State.Failed, new LoadFamily(doc, Path.Combine(cache, "Missing.rfa"), new Data.Element { Name = "Missing" }).Set(out id).State);

                // With the hosted parameters cleared there are no zipped bytes left, so
                // CreateRfaBusbar fails.
                found.HostedParameters.Clear();
                Assert.Equal(State.Failed, new CreateRfaBusbar(found, cache).Set(out _).State);
            }
        }

        [Fact]
        public void BusbarElementsAreWalkedFromTheStartThroughTraysAndFittingsOnly()
        {
            var doc = Docs.Open().Doc;
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements()[0].Id;
            var trayType = doc.AddCableTrayType("T").Id;
            var tray = CableTray.Create(doc, trayType, XYZ.Zero, new XYZ(10, 0, 0), level);
            // The chain is behind, foreign, tray, angle, tray2. The walk from tray2 is expected to
            // yield tray2, angle and tray in that order, leaving out foreign, which has no
            // BusbarType, and the end cap behind it.
            var angle = Fitting(doc, BusbarType.AngleHorisontal, HostTransforms.Placement(new XYZ(11, 0, 0), X, Y), -X, Y);
            var tray2 = CableTray.Create(doc, trayType, new XYZ(11, 1, 0), new XYZ(11, 10, 0), level);
            var foreign = Fitting(doc, null, HostTransforms.Placement(new XYZ(-1, 0, 0), X, Y), X, -X);
            var behind = Fitting(doc, BusbarType.EndCap, HostTransforms.Placement(new XYZ(-3, 0, 0), X, Y), X);
            tray.GetConnectors()[1].ConnectTo(angle.GetConnectors()[0]);
            angle.GetConnectors()[1].ConnectTo(tray2.GetConnectors()[0]);
            tray.GetConnectors()[0].ConnectTo(foreign.GetConnectors()[0]);
            foreign.GetConnectors()[1].ConnectTo(behind.GetConnectors()[0]);

            new GetAllBusbarElements(doc, null, tray2).Set(out var line);
            Assert.Equal(new[] { tray2.Id, angle.Id, tray.Id }, line.Select(e => e.Id));

            // No line named L1 is stored in this document, so the lookup gives null.
            new GetBusbarLine(doc, "L1").Set(out var missing);
            Assert.Null(missing);
        }

        [Fact]
        public void NamedFittingSearchReturnsTheFirstFoundDepthFirst()
        {
            var docs = Docs.Open();
            var doc = docs.Doc;
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements()[0].Id;
            var start = Fitting(doc, BusbarType.Straight, At0, -X, X);
            // Behind the start's first end a tray leads to a named angle; its second end touches a named tee.
            var tray = CableTray.Create(doc, doc.AddCableTrayType("T").Id, new XYZ(-1, 0, 0), new XYZ(-5, 0, 0), level);
            var angle = Fitting(doc, BusbarType.AngleHorisontal, HostTransforms.Placement(new XYZ(-6, 0, 0), X, Y), X, Y);
            var tee = Fitting(doc, BusbarType.THorisontal, HostTransforms.Placement(new XYZ(2, 0, 0), X, Y), -X, X, Y);
            start.GetConnectors()[0].ConnectTo(tray.GetConnectors()[0]);
            tray.GetConnectors()[1].ConnectTo(angle.GetConnectors()[0]);
            start.GetConnectors()[1].ConnectTo(tee.GetConnectors()[0]);

            // angle lies behind start's first end, past the tray, and tee sits at its second end.
            // The expected result is angle, found by following the first branch to its end before
            // trying the next.
            new GetNonStraightWithLineName(docs, start).Set(out var found);
            Assert.Same(angle, found);
        }
    }
}
