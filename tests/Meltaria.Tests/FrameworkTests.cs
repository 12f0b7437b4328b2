/*
 * Checks shared host helpers: storing lists of objects on a document or element under a guid, the
 * RunExt and Idle handoff that delivers CachedDocs.Documents to a callback, and PickFilter's
 * category and type tests. Each test creates its own Application and document. The RunExt test
 * first clears pending external events and installs a new RevitExternalEvent, because that state
 * is static.
 */
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Xunit;
using Zenvavan;
using Zenvavan.Service;

namespace Meltaria.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// A plain data shape that is stored and read back through SetData and GetData.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public double Value { get; set; }
        }

        [Fact]
        public void DocumentStoresAndReadsBackAListOfObjects()
        {
            var doc = new Application().CreateProjectDocument();
            var guid = System.Guid.NewGuid();
            // Reading a guid that has never been stored yields null.
            Assert.Null(doc.GetData<List<Item>>(guid));

            using (var t = new Transaction(doc, "store"))
            {
                t.Start();
                // SetData, EditData, then SetData again on one guid. The last write is expected to
                // win with the single item L4, and exactly one DataStorage element should exist
                // afterwards, so repeated writes reuse one storage.
                doc.SetData(new List<Item> { new Item { Name = "L1", Value = 1.5 }, new Item { Name = "L2" } }, guid);
                Assert.True(doc.EditData(new List<Item> { new Item { Name = "L3", Value = 2 } }, guid));
                doc.SetData(new List<Item> { new Item { Name = "L4" } }, guid);
                t.Commit();
            }

            var read = doc.GetData<List<Item>>(guid);
            Assert.Equal("L4", Assert.Single(read).Name);
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).ToElements());
        }

        [Fact]
        public void EditAndDeleteReportFalseForAGuidWithNoLoadedSchema()
        {
            var doc = Docs.Open().Doc;
            doc.SetData(new List<Item> { new Item { Name = "L1" } }, System.Guid.NewGuid());
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements()[0];
            // A second new guid that has never been stored, unlike the one used just above.
            var unknown = System.Guid.NewGuid();

            // On an element and on the document alike, edit and delete for the unknown guid return
            // false rather than throwing.
            Assert.False(level.EditData(new List<Item>(), unknown));
            Assert.False(level.DeleteData(unknown));
            Assert.False(doc.EditData(new List<Item>(), unknown));
            Assert.False(doc.DeleteData(unknown));
        }

        [Fact]
        public void RunExtRunsTheCallbackOnlyWhenTheHostRunsTheEventWithAnOpenDocument()
        {
            // Drops events queued by earlier tests, so only this test's requests can run.
            ExternalEvent.ClearPending();
            RevitExternalEvent.ExEvent = ExternalEvent.Create(new RevitExternalEvent());
            var app = new Application();
            var uiapp = new UIApplication(app);
            var runs = new List<CachedDocs.Documents>();

            // With no document open, neither Idle runs the callback. The later Assert.Single shows
            // this request was dropped, not kept for the next Idle.
            CachedDocs.RunExt(runs.Add);
            uiapp.Idle();
            Assert.Empty(runs);
            uiapp.Idle();
            Assert.Empty(runs);

            var doc = app.CreateProjectDocument();
            uiapp.ActivateDocument(doc);
            CachedDocs.RunExt(runs.Add);
            // RunExt only queues the request; nothing runs until the host's next Idle.
            Assert.Empty(runs);
            uiapp.Idle();
            var docs = Assert.Single(runs);
            // The delivered Documents wrap the activated document and its UI selection.
            Assert.Same(doc, docs.Doc);
            Assert.Same(uiapp.ActiveUIDocument.Selection, docs.Selection);
            // A further Idle does not repeat the callback.
            uiapp.Idle();
            Assert.Single(runs);
        }

        [Fact]
        public void PickFilterAllowsByCategoryOrByExactType()
        {
            var doc = new Application().CreateProjectDocument();
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements()[0];
            CableTray tray = null;
            // The tray is created inside RunAsHost, because this document is not opened through
            // Docs.Open.
            doc.RunAsHost(() => tray = CableTray.Create(doc, doc.AddCableTrayType("T").Id, XYZ.Zero, new XYZ(10, 0, 0), level.Id));

            // A category filter passes an element in any of its categories. A type filter needs
            // the exact runtime type, so Element does not match a CableTray.
            Assert.True(new PickFilter(BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_CableTray).AllowElement(tray));
            Assert.False(new PickFilter(BuiltInCategory.OST_CableTrayFitting).AllowElement(tray));
            Assert.True(new PickFilter(typeof(CableTray)).AllowElement(tray));
            Assert.False(new PickFilter(typeof(Element)).AllowElement(tray));
            Assert.False(new PickFilter(BuiltInCategory.OST_CableTray).AllowElement(level));
        }
    }
}
