/*
 * Drives the join, phase order and rotate steps on freshly opened documents. Fitting builds a
 * one-type fitting family with preset double and integer instance parameters and a BusbarType,
 * then places it at a point. Tray makes a tray of a given width and height. Join connects two
 * elements at a shared point that At finds. Steps implements IOperator by calling each operation
 * directly and reporting Run, so code that takes an operator runs without the real one.
 */
using System.Linq;
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.StandIn;
using Xunit;
using Zenvavan.Meltaria.Tools.JoinBusbar.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.PhaseOrder.Cmd;
using Zenvavan.Meltaria.Tools.Rotate.Cmd;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using StorageType = Autodesk.Revit.DB.StorageType;

namespace Meltaria.Tests
{
    /// <summary>
    /// The steps of 010 JoinBusbar, 011 PhaseOrder and 012 Rotate on stand-in documents. Their apps run
    /// them through an Operator, which names WPF message boxes, so the steps are run directly here.
    /// </summary>
    public class JoinOrderRotateTests
    {
        /// <summary>
        /// Prefix-incremented, so family names run F1, F2 and so on, and none repeats in a
        /// document.
        /// </summary>
        private static int families;

        /// <summary>A busbar fitting of the given kind at a point, with one connector at each local end, pointing outwards.</summary>
        private static FamilyInstance Fitting(Document doc, BusbarType type, XYZ at, params XYZ[] ends) => Fitting(doc, type, at, out _, ends);

        /// <summary>
        /// Each connector's direction equals its position, so ends (-1,0,0) and (0,1,0) give an
        /// angle with legs along -X and Y. The out symbol lets a test edit the connector
        /// definitions, as the rotate-axis test does with LinkedId.
        /// </summary>
        private static FamilyInstance Fitting(Document doc, BusbarType type, XYZ at, out FamilySymbolDefinition symbol, params XYZ[] ends)
        {
            var def = new FamilyDefinition("F" + ++families, BuiltInCategory.OST_CableTrayFitting);
            foreach (var p in new[] { M_ParameterSet.Amperage, M_ParameterSet.Height, M_ParameterSet.Width })
                def.AddInstanceParameter(ParameterTemplate.Shared(p.Guid, p.Name, StorageType.Double, Util.MmToFoot(300)));
            foreach (var p in new[] { M_ParameterSet.Neutral, M_ParameterSet.CastBusbar })
                def.AddInstanceParameter(ParameterTemplate.Shared(p.Guid, p.Name, StorageType.Integer, 0));
            symbol = def.AddSymbol("1")
                .AddTypeParameter(ParameterTemplate.Shared(M_ParameterSet.BusbarType.Guid, M_ParameterSet.BusbarType.Name, StorageType.Integer, (int)type));
            for (int i = 0; i < ends.Length; i++)
                symbol.AddConnector(i + 1, ends[i], ends[i]);
            var fs = (FamilySymbol)doc.GetElement(doc.AddFamily(def).GetFamilySymbolIds().First());
            return doc.PlaceInstance(fs, at);
        }

        private static CableTray Tray(Document doc, XYZ a, XYZ b, double widthMm, double heightMm)
        {
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElementIds().First();
            // Every call adds a new type named Meltaria rather than reusing one.
            var tray = CableTray.Create(doc, doc.AddCableTrayType("Meltaria").Id, a, b, level);
            tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(Util.MmToFoot(widthMm));
            tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(Util.MmToFoot(heightMm));
            return tray;
        }

        /// <summary>Runs each step directly, as the Operator does, without its message boxes.</summary>
        private sealed class Steps : IOperator
        {
            /// <summary>
            /// Set runs at once, and its out value is passed straight through.
            /// </summary>
            public IOperator RunOperation<T>(IOperation<T> operation, out T p) { operation.Set(out p); return this; }
            public IOperator RunOperation(Action<IOperator> callback) { callback(this); return this; }
            public IOperator RunOperation(Func<Status> callback) { callback(); return this; }
            public IOperator RunOperation(IOperation operation) { operation.Set(); return this; }
            public IOperator Clear() => this;
            /// <summary>
            /// Always Run, so a caller that checks state carries on after every step.
            /// </summary>
            public State GetState() => State.Run;
            public void Dispose() { }
        }

        private static Connector At(Element e, XYZ p) => Util.GetConnectors(e).Single(c => c.Origin.IsAlmostEqualTo(p, 1e-6));

        private static void Join(Element a, Element b, XYZ p) => At(a, p).ConnectTo(At(b, p));

        [Fact]
        public void GetPairElementPointFindsTheRunsEndsAmongThemANeighbouringTrayAndDeletesTheRun()
        {
            var docs = Docs.Open();
            var doc = docs.Doc;
            // Along X: the tray runs -5 to 0, first spans 0 to 2, second spans 2 to 4, and the
            // angle's -X end is at 4. The run is first plus second, bounded by the tray at 0 and
            // the angle at 4.
            var ends = new[] { new XYZ(-1, 0, 0), new XYZ(1, 0, 0) };
            var tray = Tray(doc, new XYZ(-5, 0, 0), XYZ.Zero, 125, 300);
            var first = Fitting(doc, BusbarType.Straight, new XYZ(1, 0, 0), ends);
            var second = Fitting(doc, BusbarType.Straight, new XYZ(3, 0, 0), ends);
            var angle = Fitting(doc, BusbarType.AngleHorisontal, new XYZ(5, 0, 0), new XYZ(-1, 0, 0), new XYZ(0, 1, 0));
            Join(tray, first, XYZ.Zero);
            Join(first, second, new XYZ(2, 0, 0));
            Join(second, angle, new XYZ(4, 0, 0));

            // Starting from second, the step is expected to map each end point of the straight run
            // to the element beyond that end.
            new GetPairElementPoint(docs, second).Set(out var pairs);

            Assert.Equal(2, pairs.Count);
            Assert.Equal(tray.Id, pairs.Single(p => p.Key.IsAlmostEqualTo(XYZ.Zero, 1e-9)).Value.Id);
            Assert.Equal(angle.Id, pairs.Single(p => p.Key.IsAlmostEqualTo(new XYZ(4, 0, 0), 1e-9)).Value.Id);
            // Both straights of the run are deleted, while the tray beyond it stays.
            Assert.Null(doc.GetElement(first.Id));
            Assert.Null(doc.GetElement(second.Id));
            Assert.NotNull(doc.GetElement(tray.Id));
        }

        [Fact]
        public void CreateCableTrayRunsUpAVerticalRunWithTheGivenWidth()
        {
            var docs = Docs.Open();
            var type = docs.Doc.AddCableTrayType("Meltaria");

            // Width 300 mm and a 0 argument, with a run from the origin straight up 10 ft.
            var status = new CreateCableTray(docs, type, Util.MmToFoot(300), 0, XYZ.Zero, new XYZ(0, 0, 10)).Set(out var tray);

            Assert.Equal(Zenvavan.Operation.Utility.State.Run, status.State);
            Assert.Equal(Util.MmToFoot(300), tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble(), 9);
        }

        [Fact]
        public void OrderStraightBusbarFlipsTheNeutralFlag()
        {
            var docs = Docs.Open();
            var straight = Fitting(docs.Doc, BusbarType.Straight, XYZ.Zero, new XYZ(-1, 0, 0), new XYZ(1, 0, 0));
            var neutral = straight.get_Parameter(M_ParameterSet.Neutral.Guid);

            // Each call toggles Neutral between 0 and 1, so a second call restores 0.
            new OrderStraightBusbar(docs, straight).Set();
            Assert.Equal(1, neutral.AsInteger());
            new OrderStraightBusbar(docs, straight).Set();
            Assert.Equal(0, neutral.AsInteger());
        }

        [Theory]
        [InlineData(1, 120)]
        [InlineData(0, 125)]
        public void SizesOfTheRunComeFromTheFittingsSeriesOrFromTheTrayEitherWayTurned(int cast, double widthMm)
        {
            var docs = Docs.Open();
            var fitting = Fitting(docs.Doc, BusbarType.AngleHorisontal, XYZ.Zero, new XYZ(-1, 0, 0), new XYZ(0, 1, 0));
            // The fitting's own Width stays at the preset 300 mm, so the expected 120 or 125 mm
            // must be derived with the CastBusbar flag rather than read from that parameter.
            fitting.get_Parameter(M_ParameterSet.CastBusbar.Guid).Set(cast);
            var tray = Tray(docs.Doc, new XYZ(0, 5, 0), new XYZ(0, 9, 0), widthMm, 300);
            // turned stores width and height the other way round, yet the same 300 mm height and
            // widthMm width are expected, so the reads do not depend on which side is stored as
            // width.
            var turned = Tray(docs.Doc, new XYZ(5, 5, 0), new XYZ(5, 9, 0), 300, widthMm);

            foreach (var element in new Element[] { fitting, tray, turned })
            {
                new GetHeightFromCable(element).Set(out var height);
                new GetWidthFromCable(element).Set(out var width);
                Assert.Equal(300, Util.FootToMm(height), 6);
                Assert.Equal(widthMm, Util.FootToMm(width), 6);
            }
        }

        [Fact]
        public void RotateCableElementSwapsTheTraysWidthAndHeight()
        {
            var docs = Docs.Open();
            var tray = Tray(docs.Doc, XYZ.Zero, new XYZ(4, 0, 0), 125, 300);

            // Called with null as the second argument. The 125 by 300 tray becomes 300 by 125.
            new RotateCableElement(docs, null, tray).Set();

            Assert.Equal(300, Util.FootToMm(tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble()), 6);
            Assert.Equal(125, Util.FootToMm(tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble()), 6);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RotateUnitOfAFittingWhoseConnectedEndIsNotLinkedTurnsAboutThatEnd(bool othersLinked)
        {
            var docs = Docs.Open();
            // An angle with three ends: at -X, Y and X.
            var angle = Fitting(docs.Doc, BusbarType.AngleHorisontal, XYZ.Zero, out var symbol, new XYZ(-1, 0, 0), new XYZ(0, 1, 0), new XYZ(1, 0, 0));
            if (othersLinked)
                (symbol.Connectors[0].LinkedId, symbol.Connectors[2].LinkedId) = (3, 1);
            var next = Fitting(docs.Doc, BusbarType.Straight, new XYZ(0, 2, 0), new XYZ(0, -1, 0), new XYZ(0, 1, 0));
            // next joins the angle at its Y end, making that the connected end.
            Join(angle, next, new XYZ(0, 1, 0));

            var axis = Zenvavan.Meltaria.Tools.Rotate.Unit.UnitBusbar.Create(angle).GetAxis();

            // The axis is expected along Y, the connected end's direction, whether or not the
            // other ends are linked.
            Assert.True(axis.Direction.IsAlmostEqualTo(XYZ.BasisY, 1e-9), axis.Direction.ToString());
        }
    
        [Fact]
        public void StepsOfAWalkSkipAStandardFittingWithoutTheBusbarParameters()
        {
            var docs = Docs.Open();
            var def = new FamilyDefinition("Standard", BuiltInCategory.OST_ConduitFitting);
            // A conduit fitting with one connector and none of the busbar parameters; it is later
            // joined to the angle's X end.
            def.AddSymbol("1").AddConnector(1, new XYZ(-1, 0, 0), new XYZ(-1, 0, 0));
            var standard = docs.Doc.PlaceInstance((FamilySymbol)docs.Doc.GetElement(docs.Doc.AddFamily(def).GetFamilySymbolIds().First()), new XYZ(2, 0, 0));
            var angle = Fitting(docs.Doc, BusbarType.AngleHorisontal, XYZ.Zero, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
            // Only the angle gets a line name.
            angle.AddSharedParameter(M_ParameterSet.LineName.Guid, M_ParameterSet.LineName.Name, StorageType.String, "L1");
            Join(angle, standard, new XYZ(1, 0, 0));

            // Each step is expected to report Run rather than fail when it meets the parameterless
            // neighbour.
            Assert.Equal(State.Run, new CheckAndRotateAllElements2(docs, null, null, angle, 1, 1).Set().State);
            Assert.Equal(State.Run, new CheckAndRotateAllElements3(docs, null, null, angle, 1, 1).Set().State);
            Assert.Equal(State.Run, new OrderElement(docs, null, standard).Set().State);
        }

        [Fact]
        public void RotatingAKombiWithNoNeighbourTurnsItAQuarter()
        {
            var docs = Docs.Open();
            // A KombiRight with two ends and nothing connected to either.
            var kombi = Fitting(docs.Doc, BusbarType.KombiRight, XYZ.Zero, new XYZ(-1, 0, 0), new XYZ(0, 1, 0));

            // Runs through Steps, so Rotate90's operations execute immediately, with no message
            // boxes.
            Zenvavan.Meltaria.Tools.Rotate.Unit.UnitBusbar.Create(kombi).Rotate90(docs, new Steps(), null);

            // After the quarter turn, local Y is expected to point along world Z.
            Assert.True(kombi.GetTotalTransform().BasisY.IsAlmostEqualTo(XYZ.BasisZ, 1e-9), kombi.GetTotalTransform().BasisY.ToString());
        }
    }
}
