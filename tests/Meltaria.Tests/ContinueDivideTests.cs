/*
 * Exercises the busbar continue and divide steps on freshly opened documents. Tests build trays
 * and section families in place, call each step object's Set directly, and assert on the elements,
 * parameters and connections that result. Tray, Section and At build the geometry and find
 * connectors by position. The families counter gives every created family a new name. The divide
 * test chains the steps so that each step's out value feeds the next one, which makes their order
 * matter.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.StandIn;
using Xunit;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd;
using Zenvavan.Meltaria.Tools.ContinueBusbar.Model;
using Zenvavan.Meltaria.Tools.DivideBusbar.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using StorageType = Autodesk.Revit.DB.StorageType;

namespace Meltaria.Tests
{
    /// <summary>
    /// The steps of 008 ContinueBusbar and 009 DivideBusbar on stand-in documents (their apps run them
    /// through an Operator, which shows WPF message boxes, so the steps are run one after another here).
    /// </summary>
    public class ContinueDivideTests
    {
        /// <summary>
        /// Shared unit axes, so points read as a start plus a direction times a length; for example
        /// a + Y * Mm(6000) is 6000 mm along Y from a.
        /// </summary>
        private static readonly XYZ X = XYZ.BasisX, Y = XYZ.BasisY, Z = XYZ.BasisZ;
        /// <summary>
        /// Prefix-incremented before use, so the first family is S1, the next S2 (or T2), and no
        /// two families added in this class share a name, even within one document.
        /// </summary>
        private static int families;

        /// <summary>
        /// Converts millimetres to the document's feet through Util.MmToFoot, so geometry can be
        /// written in the millimetre values the assertions compare.
        /// </summary>
        private static double Mm(double mm) => Util.MmToFoot(mm);

        /// <summary>A tray of the line L1 from a to b.</summary>
        private static CableTray Tray(Document doc, XYZ a, XYZ b)
        {
            // Reuses the first cable tray type already in the document and adds one only when none
            // exists, so several trays in one test share a type.
            var type = new FilteredElementCollector(doc).OfClass(typeof(CableTrayType)).ToElements().FirstOrDefault()
                       ?? doc.AddCableTrayType("Meltaria");
            // First() throws when the document has no level; the tray is placed on the first level
            // found.
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElementIds().First();
            var tray = CableTray.Create(doc, type.Id, a, b, level);
            // The tray itself carries LineName L1, the same name the divide test's BusbarLine
            // uses.
            tray.AddSharedParameter(M_ParameterSet.LineName.Guid, M_ParameterSet.LineName.Name, StorageType.String, "L1");
            return tray;
        }

        /// <summary>
        /// A busbar section type with the shared parameters the tools write, and connectors 1 and 2 at
        /// -halfLength and +halfLength on its X axis, pointing outwards.
        /// </summary>
        private static FamilySymbol Section(Document doc, double halfLength)
        {
            // Category OST_CableTrayFitting. The instance parameters that follow are a string line
            // name, four doubles and three integer flags, all starting empty or zero.
            var def = new FamilyDefinition("S" + ++families, BuiltInCategory.OST_CableTrayFitting);
            def.AddInstanceParameter(ParameterTemplate.Shared(M_ParameterSet.LineName.Guid, M_ParameterSet.LineName.Name, StorageType.String, ""));
            foreach (var p in new[] { M_ParameterSet.Amperage, M_ParameterSet.Length, M_ParameterSet.Height, M_ParameterSet.Width })
                def.AddInstanceParameter(ParameterTemplate.Shared(p.Guid, p.Name, StorageType.Double, 0.0));
            foreach (var p in new[] { M_ParameterSet.IpType, M_ParameterSet.CastBusbar, M_ParameterSet.Copper })
                def.AddInstanceParameter(ParameterTemplate.Shared(p.Guid, p.Name, StorageType.Integer, 0));
            // One type, named 1, whose type-level BusbarType is Straight. With halfLength =
            // Mm(1500), as in the divide test, the two connectors are 3000 mm apart, one module
            // length.
            def.AddSymbol("1")
               .AddTypeParameter(ParameterTemplate.Shared(M_ParameterSet.BusbarType.Guid, M_ParameterSet.BusbarType.Name, StorageType.Integer, (int)BusbarType.Straight))
               .AddConnector(1, new XYZ(-halfLength, 0, 0), -X, "1")
               .AddConnector(2, new XYZ(halfLength, 0, 0), X, "2");
            // Returns the symbol reached through the first of the added family's symbol ids.
            return doc.AddFamily(def).GetFamilySymbolIds().Select(id => (FamilySymbol)doc.GetElement(id)).First();
        }

        /// <summary>
        /// Matches within 1e-6 ft. Single throws on zero or several matches, so a bad lookup ends
        /// the test instead of returning some other connector.
        /// </summary>
        private static Connector At(Element e, XYZ p) => Util.GetConnectors(e).Single(c => c.Origin.IsAlmostEqualTo(p, 1e-6));

        /// <summary>
        /// 6000 gives two 3000 modules. 6300 would leave a 300 rest after two modules, so the
        /// expected cut is 3000, 2000, 1300. 7200 leaves 1200, which is kept as one piece.
        /// </summary>
        [Theory]
        [InlineData(6000, new double[] { 3000, 3000 })]
        [InlineData(6300, new double[] { 3000, 2000, 1300 })]
        [InlineData(7200, new double[] { 3000, 3000, 1200 })]
        public void GetLenghtsCutsTheTrayIntoModulesWithNoPieceUnder500Mm(double length, double[] expected)
        {
            var docs = Docs.Open();
            // A tray of the case's length running along Y at height 10 ft.
            var tray = Tray(docs.Doc, new XYZ(0, 0, 10), new XYZ(0, 0, 10) + Y * Mm(length));

            // GetLenghts works from the tray's connectors, so they are collected first.
            new GetCableConnectors(tray).Set(out var connectors);
            var status = new GetLenghts(connectors, SerialType.CastBusbar).Set(out var lengths);

            Assert.Equal(State.Run, status.State);
            // Lengths come back in feet. Converting to mm and rounding to 6 places removes
            // floating error, so the arrays compare exactly.
            Assert.Equal(expected, lengths.Select(l => System.Math.Round(Util.FootToMm(l), 6)).ToArray());
        }

        [Fact]
        public void DividingATrayPlacesSectionsAlongItJoinedEndToEndAndToItsNeighbours()
        {
            var docs = Docs.Open();
            var doc = docs.Doc;
            // Because the start lies off the origin, the position checks only pass if sections are
            // placed relative to a.
            var a = new XYZ(2, 3, 10);
            var b = a + Y * Mm(6000);
            var tray = Tray(doc, a, b);
            // A 2 ft neighbour type (halfLength 1 ft). With local X turned onto Y, the one centred
            // at a - Y has connector 2 on a, and the one at b + Y has connector 1 on b.
            var neighbour = Section(doc, 1);
            var before = doc.PlaceInstance(neighbour, HostTransforms.Placement(a - Y, Y, -X));
            var after = doc.PlaceInstance(neighbour, HostTransforms.Placement(b + Y, Y, -X));
            // Joining both tray ends to neighbours lets the test check that the new sections take
            // over these joins once the tray is gone.
            At(before, a).ConnectTo(At(tray, a));
            At(after, b).ConnectTo(At(tray, b));
            // A630 is expected to reach each section's Amperage parameter as 630.
            var line = new BusbarLine { LineName = "L1", AmperageType = AmperageType.A630, ProtectionType = ProtectionType.IP54, SerialType = SerialType.CastBusbar };

            // SegmentApp.PlaceBusbars, step by step.
            new GetCableConnectors(tray).Set(out var cons);
            // The template is made from a 3000 mm section type.
            new CreateBusbar(docs, Section(doc, Mm(1500)), line.AmperageType).Set(out var template);
            new RotateBusbar3(docs, template, cons, tray, line).Set();
            // Lengths are taken after RotateBusbar3, from the same connector list; for this 6000
            // mm tray they are 3000 and 3000.
            new GetLenghts(cons, line.SerialType).Set(out var lengths);
            new GetBusbars(docs, template, lengths).Set(out var copies);
            // The assertions below expect the sections to be centred 1500 and 4500 mm from a along
            // the tray.
            new PlaceBusbars(cons, template, copies, lengths).Set(out var sections);
            // The out value is dropped. The joins are checked through the sections' and
            // neighbours' connectors instead.
            new ConnectBusbars(cons, sections).Set(out _);
            foreach (var fi in sections)
                new SetParametersToBusbar(fi, line).Set();

            // The divided tray is expected to be removed from the document.
            Assert.Null(doc.GetElement(tray.Id));
            var s = sections.ToList();
            Assert.Equal(2, s.Count);
            Assert.True(((LocationPoint)s[0].Location).Point.IsAlmostEqualTo(a + Y * Mm(1500), 1e-6));
            Assert.True(((LocationPoint)s[1].Location).Point.IsAlmostEqualTo(a + Y * Mm(4500), 1e-6));
            // The two sections meet 3000 mm from a. The first section's connector there must refer
            // to the second section.
            var middle = a + Y * Mm(3000);
            Assert.Same(s[1], Util.GetReferenceOfConnector(At(s[0], middle)));
            // Each neighbour must now be joined to the nearer section instead of the deleted tray.
            Assert.Same(s[0], Util.GetReferenceOfConnector(At(before, a)));
            Assert.Same(s[1], Util.GetReferenceOfConnector(At(after, b)));
            Assert.All(s, fi => Assert.Equal("L1", fi.get_Parameter(M_ParameterSet.LineName.Guid).AsString()));
            Assert.All(s, fi => Assert.Equal(630, fi.get_Parameter(M_ParameterSet.Amperage.Guid).AsDouble()));
        }

        [Fact]
        public void GetOffsetReadsATraysBottomAndAFittingsOffset()
        {
            var docs = Docs.Open();
            var tray = Tray(docs.Doc, new XYZ(0, 0, 10), new XYZ(5, 0, 10));
            // A 2 ft high tray whose line is at 10 ft: the expected offset 9 is 10 - 2/2, the
            // tray's bottom.
            tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(2.0);
            // A fitting's offset is expected to be its placement elevation, 7.
            var fitting = docs.Doc.PlaceInstance(Section(docs.Doc, 1), new XYZ(0, 0, 7));

            new GetOffset(tray).Set(out var trayOffset);
            new GetOffset(fitting).Set(out var fittingOffset);

            Assert.Equal(9, trayOffset, 9);
            Assert.Equal(7, fittingOffset, 9);
        }

        [Fact]
        public void GetNewCablesAndFittingsKeepOnlyWhatTheCommandCreated()
        {
            var docs = Docs.Open();
            var doc = docs.Doc;
            var symbol = Section(doc, 1);
            var oldTray = Tray(doc, XYZ.Zero, X * 5);
            var oldFitting = doc.PlaceInstance(symbol, XYZ.Zero);
            // Old ids are captured before the new elements exist. Each step gets the old ids plus
            // the current full collection and must return only the elements not in the old list.
            var oldCables = new FilteredElementCollector(doc).OfClass(typeof(CableTray)).ToElementIds();
            var oldFittings = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).ToElementIds();
            var newTrays = new[] { Tray(doc, Y, Y * 5), Tray(doc, Y * 6, Y * 9) };
            var newFitting = doc.PlaceInstance(symbol, Y * 5);

            new GetNewCables(oldCables, new FilteredElementCollector(doc).OfClass(typeof(CableTray)).ToElements()).Set(out var cables);
            new GetNewFittings(oldFittings, new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()).Set(out var fittings);

            // The new trays are expected back in creation order.
            Assert.Equal(newTrays.Select(t => t.Id), cables.Select(c => c.Id));
            Assert.Equal(new[] { newFitting.Id }, fittings.Select(f => f.Id));
        }

        [Fact]
        public void SetDataToSelectionCableWritesTheSavedSizeOrRatingBack()
        {
            var docs = Docs.Open();
            var line = new BusbarLine { LineName = "L1", AmperageType = AmperageType.A1000 };
            var tray = Tray(docs.Doc, XYZ.Zero, X * 5);
            var fitting = docs.Doc.PlaceInstance(Section(docs.Doc, 1), XYZ.Zero);

            // As CreateSelectionCableData leaves them: the tray squared to 125 mm, the fitting's rating zeroed.
            tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(Mm(125));
            tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(Mm(125));
            // SelWidth 125 and SelHeight 200 are written back, so the height moves from the
            // squared 125 mm to 200 mm.
            new SetDataToSelectionCable(new SelectionCableData { SelectionElement = tray, SelWidth = Mm(125), SelHeight = Mm(200), SelectionBusbar = line }).Set();
            // Without saved sizes, only the line's A1000 rating is expected on the fitting, as
            // 1000 in Amperage.
            new SetDataToSelectionCable(new SelectionCableData { SelectionElement = fitting, SelectionBusbar = line }).Set();

            Assert.Equal(Mm(125), tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble(), 9);
            Assert.Equal(Mm(200), tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble(), 9);
            Assert.Equal(1000, fitting.get_Parameter(M_ParameterSet.Amperage.Guid).AsDouble());
        }

        [Fact]
        public void GetIntersectionDataFailsAndDeletesNothingWhenNoRunCrossesTheCable()
        {
            var docs = Docs.Open();
            // A vertical cable up Z from the origin, and a horizontal run along Y at x = 3 that
            // never reaches it.
            var cable = Tray(docs.Doc, XYZ.Zero, Z * 5);
            var run = Tray(docs.Doc, X * 3, X * 3 + Y * 5);

            // With no crossing, the step is expected to report Failed and to leave both elements
            // in the document.
            var status = new GetIntersectionData(docs, new List<Element> { run }, cable).Set(out _);

            Assert.Equal(State.Failed, status.State);
            Assert.NotNull(docs.Doc.GetElement(cable.Id));
            Assert.NotNull(docs.Doc.GetElement(run.Id));
        }

        [Fact]
        public void GetBusbarTypes2MakesOneTypeForTwoEqualLengths()
        {
            var docs = Docs.Open();
            // A family with a Length instance parameter, and one type named 1000 whose shared type
            // parameters A and Amperage are set to Mm(1000) and 630.
            var def = new FamilyDefinition("T" + ++families, BuiltInCategory.OST_CableTrayFitting);
            def.AddInstanceParameter(ParameterTemplate.Shared(M_ParameterSet.Length.Guid, M_ParameterSet.Length.Name, StorageType.Double, 0.0));
            def.AddSymbol("1000")
               .AddTypeParameter(ParameterTemplate.Shared(M_ParameterSet.A.Guid, M_ParameterSet.A.Name, StorageType.Double, Mm(1000)))
               .AddTypeParameter(ParameterTemplate.Shared(M_ParameterSet.Amperage.Guid, M_ParameterSet.Amperage.Name, StorageType.Double, 630.0));
            var symbol = docs.Doc.AddFamily(def).GetFamilySymbolIds().Select(id => (FamilySymbol)docs.Doc.GetElement(id)).First();
            var fi = docs.Doc.PlaceInstance(symbol, XYZ.Zero);

            // Two equal 3000 mm lengths are expected to yield the same new type object twice. That
            // type is distinct from the original symbol, and its A reads 3000 mm.
            var status = new GetBusbarTypes2(docs, fi, new[] { Mm(3000), Mm(3000) }).Set(out var types);

            Assert.Equal(State.Run, status.State);
            var t = types.ToList();
            Assert.Same(t[0], t[1]);
            Assert.NotSame(symbol, t[0]);
            Assert.Equal(Mm(3000), t[0].get_Parameter(M_ParameterSet.A.Guid).AsDouble(), 9);
        }

        /// <summary>Places a section at p by a tray from p along X, rolled 0.5 rad, and runs the step; returns its transform.</summary>
        private static Transform Rotated(XYZ p, System.Func<Docs, FamilyInstance, IEnumerable<Connector>, CableTray, IOperation> step)
        {
            // Each call opens its own document, so two calls in one test share no elements.
            var docs = Docs.Open();
            var tray = Tray(docs.Doc, p, p + X * 5);
            // Rolls the tray 0.5 rad about the line through p along X, which is the tray's own
            // run.
            ElementTransformUtils.RotateElement(docs.Doc, tray.Id, Line.CreateUnbound(p, X), 0.5);
            // The section is placed unrolled, with local X along X and local Y along Y, before the
            // step runs.
            var fi = docs.Doc.PlaceInstance(Section(docs.Doc, 1), HostTransforms.Placement(p, X, Y));
            new GetCableConnectors(tray).Set(out var cons);
            step(docs, fi, cons, tray).Set();
            return fi.GetTransform();
        }

        [Fact]
        public void RotateBusbar0TurnsASectionAwayFromTheOriginAsOneAtIt()
        {
            var line = new BusbarLine { LineName = "L1", PositionType = PositionType.Horizontal };
            // The step uses only the line, so the tray argument is ignored.
            System.Func<Docs, FamilyInstance, IEnumerable<Connector>, CableTray, IOperation> step = (d, fi, cons, tray) => new RotateBusbar0(d, fi, cons, line);

            // The same setup runs at the origin and at (10,20,3). Equal X and Y bases in both
            // results show the turn depends on direction, not on position.
            var atOrigin = Rotated(XYZ.Zero, step);
            var away = Rotated(new XYZ(10, 20, 3), step);

            Assert.True(away.BasisX.IsAlmostEqualTo(atOrigin.BasisX, 1e-9));
            Assert.True(away.BasisY.IsAlmostEqualTo(atOrigin.BasisY, 1e-9));
        }

        [Fact]
        public void RotateBusbar00TurnsTheFacingOntoTheTrayNormalAwayFromTheOrigin()
        {
            CableTray cable = null;
            // The lambda keeps the tray so its CurveNormal can be read after the step has run. The
            // last constructor argument is null.
            var t = Rotated(new XYZ(10, 20, 3), (d, fi, cons, tray) => { cable = tray; return new RotateBusbar00(d, fi, cons, tray, null); });

            // The section's local Y is expected to lie on the rolled tray's normal.
            Assert.True(t.BasisY.IsAlmostEqualTo(cable.CurveNormal, 1e-9));
        }
    }
}
