using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.StandIn;
using Autodesk.Revit.UI;
using Xunit;
using Zenvavan.Meltaria.Tools.Busbar.Cmd;
using Zenvavan.Meltaria.Tools.Busbar.Model;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Meltaria.Tests
{
    public class BusbarTests
    {
        private static readonly Guid[] Docking =
        {
            M_ParameterSet.DockingMonoblock_1.Guid, M_ParameterSet.DockingMonoblock_2.Guid,
            M_ParameterSet.DockingMonoblock_3.Guid, M_ParameterSet.DockingMonoblock_4.Guid,
        };

        private readonly Application app = new Application();
        private readonly Document doc;

        public BusbarTests()
        {
            doc = app.CreateProjectDocument();
        }

        /// <summary>
        /// A busbar kind whose connectors "1", "2", ... lie at the given local points, pointing away
        /// from the origin; its instances carry the four docking block flags.
        /// </summary>
        private FamilySymbol Kind(int type, params XYZ[] ends)
        {
            var definition = new FamilyDefinition("Busbar " + type, BuiltInCategory.OST_CableTrayFitting);
            foreach (var guid in Docking)
                definition.AddInstanceParameter(ParameterTemplate.Shared(guid, guid.ToString(), StorageType.Integer, 0));
            var symbol = definition.AddSymbol(type.ToString())
                .AddTypeParameter(ParameterTemplate.Shared(M_ParameterSet.BusbarType.Guid, "M_BusbarType", StorageType.Integer, type));
            for (var i = 0; i < ends.Length; i++)
                symbol.AddConnector(i + 1, ends[i], ends[i].Normalize(), (i + 1).ToString());
            return (FamilySymbol)doc.GetElement(doc.AddFamily(definition).GetFamilySymbolIds().First());
        }

        private void Join(Element a, int connectorA, Element b, int connectorB)
        {
            // Single throws when an element has no connector with the given id, so a wrong id
            // fails the test instead of joining other ends.
            doc.RunAsHost(() => Util.GetConnectors(a).Single(c => c.Id == connectorA)
                .ConnectTo(Util.GetConnectors(b).Single(c => c.Id == connectorB)));
        }

        private void Run(IOperation step)
        {
            // Each step runs in its own committed transaction, so the next step and the assertions
            // see its changes.
            using (var t = new Transaction(doc, "step"))
            {
                t.Start();
                step.Set();
                t.Commit();
            }
        }

        private static int[] Flags(FamilyInstance fi)
        {
            // The order follows Docking: index 0 is DockingMonoblock_1, and Flags(x)[1] is the
            // second block.
            return Docking.Select(g => fi.get_Parameter(g).AsInteger()).ToArray();
        }

        [Fact]
        public void DeleteEndCapsRemovesEveryEndCapOfTheLineAndNothingElse()
        {
            var straight = Kind(110, new XYZ(-1, 0, 0), new XYZ(1, 0, 0));
            var cap = Kind(102, new XYZ(-0.1, 0, 0));
            var first = doc.PlaceInstance(straight, XYZ.Zero);
            var second = doc.PlaceInstance(straight, new XYZ(6, 0, 0));
            // A cap's connector sits 0.1 before its origin, so -0.9 and 7.1 put the caps on the
            // line ends at x = -1 and x = 7.
            var capStart = doc.PlaceInstance(cap, new XYZ(-0.9, 0, 0));
            var capEnd = doc.PlaceInstance(cap, new XYZ(7.1, 0, 0));
            // This cap is joined to nothing. It must survive, which shows that only caps reached
            // through connectors are deleted.
            var otherCap = doc.PlaceInstance(cap, new XYZ(20, 0, 0));
            CableTray tray = null;
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements()[0];
            // The tray bridges x = 1 to x = 5 between the two straights, so the walk has to pass
            // through a tray to reach the far cap.
            doc.RunAsHost(() => tray = CableTray.Create(doc, doc.AddCableTrayType("T").Id, new XYZ(1, 0, 0), new XYZ(5, 0, 0), level.Id));
            Join(capStart, 1, first, 1);
            Join(first, 2, tray, 0);
            Join(tray, 1, second, 1);
            Join(second, 2, capEnd, 1);
            var uiapp = new UIApplication(app);
            uiapp.ActivateDocument(doc);

            Run(new DeleteEndCapRecurcive(new Docs(uiapp), first));

            Assert.Null(doc.GetElement(capStart.Id));
            Assert.Null(doc.GetElement(capEnd.Id));
            Assert.All(new Element[] { first, second, tray, otherCap }, e => Assert.NotNull(doc.GetElement(e.Id)));
        }

        [Fact]
        public void DockingBlocksAreShownAtEveryJointThenClearedTheFourthIncluded()
        {
            var straight = Kind(110, new XYZ(-1, 0, 0), new XYZ(1, 0, 0));
            var crossKind = Kind(331, new XYZ(-1, 0, 0), new XYZ(1, 0, 0), new XYZ(0, -1, 0), new XYZ(0, 1, 0));
            var cross = doc.PlaceInstance(crossKind, XYZ.Zero);
            // The arms stand well apart from the cross and only Join links them, so the walk
            // follows connections, not positions.
            var arms = Enumerable.Range(0, 4).Select(i => doc.PlaceInstance(straight, new XYZ(10 * i, 10, 0))).ToList();
            for (var i = 0; i < 4; i++)
                Join(cross, i + 1, arms[i], 1);
            // A block left at an end that now has an end cap goes.
            var cap = doc.PlaceInstance(Kind(102, new XYZ(-0.1, 0, 0)), new XYZ(1.1, 10, 0));
            Join(arms[0], 2, cap, 1);
            // The block at arms[0]'s capped end is set beforehand, so the check after the walk
            // shows that it gets cleared.
            doc.RunAsHost(() => arms[0].get_Parameter(Docking[1]).Set(1));

            Run(new AddDockingMonoblockRecurcive(doc, cross));

            Assert.Equal(new[] { 1, 1, 1, 1 }, Flags(cross));
            // One block a joint: the arms do not show one at their joint with the cross.
            Assert.All(arms, arm => Assert.Equal(0, Flags(arm)[0]));
            Assert.Equal(0, Flags(arms[0])[1]);

            Run(new RemoveDockingMonoblockRecurcive(doc, cross));

            Assert.All(arms.Append(cross), fi => Assert.Equal(new[] { 0, 0, 0, 0 }, Flags(fi)));
        }

        [Fact]
        public void DockingWalkFromTheOtherSectionMovesTheBlockOfTheJointToItsSide()
        {
            var straight = Kind(110, new XYZ(-1, 0, 0), new XYZ(1, 0, 0));
            var first = doc.PlaceInstance(straight, XYZ.Zero);
            var second = doc.PlaceInstance(straight, new XYZ(2, 0, 0));
            Join(first, 2, second, 1);

            Run(new AddDockingMonoblockRecurcive(doc, first));
            // This second walk starts from the other section, and the joint's block ends up on
            // second, no longer on first.
            Run(new AddDockingMonoblockRecurcive(doc, second));

            Assert.Equal(1, Flags(second)[0]);
            Assert.Equal(0, Flags(first)[1]);
        }

        [Fact]
        public void BendDirectionRunsFromItsOriginToTheConnectorAndUpIsItsBasisX()
        {
            // The placement turns local X onto world Y and local Y onto world -X. Connector "1" at
            // local (-1, 0, 0) then points along world -Y, and connector "2" at (0, 1, 0) along
            // world -X.
            var bend = doc.PlaceInstance(Kind((int)BusbarType.AngleHorisontal, new XYZ(-1, 0, 0), new XYZ(0, 1, 0)),
                HostTransforms.Placement(new XYZ(5, 5, 0), XYZ.BasisY, -XYZ.BasisX));
            var connectors = Util.GetConnectors(bend);

            var start = new VectorUpDirection(bend, connectors[0]);
            var end = new VectorUpDirection(bend, connectors[1]);

            Assert.True(start.Direction.IsAlmostEqualTo(-XYZ.BasisY), start.Direction.ToString());
            Assert.True(end.Direction.IsAlmostEqualTo(-XYZ.BasisX), end.Direction.ToString());
            // X is the instance's basis X, which this placement turned onto world Y.
            Assert.True(start.X.IsAlmostEqualTo(XYZ.BasisY));
        }

        [Fact]
        public void CrossDirectionRunsFromItsOriginToTheConnector()
        {
            // The cross is placed without rotation, so connector "4" at local (0, 1, 0) points
            // along world +Y and its X stays world X.
            var cross = doc.PlaceInstance(Kind((int)BusbarType.XHorisontal, new XYZ(-1, 0, 0), new XYZ(1, 0, 0),
                new XYZ(0, -1, 0), new XYZ(0, 1, 0)), new XYZ(5, 5, 0));

            var arm = new VectorUpDirection(cross, Util.GetConnectors(cross).Single(c => c.Description == "4"));

            Assert.True(arm.Direction.IsAlmostEqualTo(XYZ.BasisY), arm.Direction?.ToString());
            Assert.True(arm.X.IsAlmostEqualTo(XYZ.BasisX));
        }
    }
}
