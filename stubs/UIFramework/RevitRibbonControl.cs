// Stand-in for Revit's UIFramework.dll: the Revit ribbon control (an AdWindows RibbonControl) in which the
// UI API registers the tabs and items it creates. Written for this project from its callers; not Autodesk code.
using System.Collections.Generic;
using Autodesk.Windows;

namespace UIFramework
{
    public class RevitRibbonControl : RibbonControl
    {
        /// <summary>Built-in tab titles present before any add-in runs.</summary>
        internal static readonly string[] SystemTabTitles =
        {
            "Architecture", "Structure", "Systems", "Insert", "Annotate", "Analyze", "Massing & Site",
            "Collaborate", "View", "Manage", "Add-Ins", "Modify",
        };

        private readonly Dictionary<string, RibbonItem> items = new Dictionary<string, RibbonItem>();

        private RevitRibbonControl()
        {
            foreach (string title in SystemTabTitles)
            {
                Tabs.Add(new RibbonTab { Title = title });
            }
        }

        /// <summary>The Revit session's ribbon.</summary>
        public static RevitRibbonControl RibbonControl { get; private set; } = new RevitRibbonControl();

        /// <summary>The item registered under the id ("CustomCtrl_%CustomCtrl_%tab%panel%name" for add-in items), or null.</summary>
        public RibbonItem findRibbonItemById(string id)
        {
            return id != null && items.TryGetValue(id, out RibbonItem item) ? item : null;
        }

        #region Stand-in host side (not Revit API)

        /// <summary>Stand-in host side: a fresh ribbon (only the built-in tabs).</summary>
        public static void ResetRibbonControl()
        {
            RibbonControl = new RevitRibbonControl();
        }

        /// <summary>Stand-in host side: makes an item findable by its Id (the UI API does this for every item it creates).</summary>
        public void RegisterItem(RibbonItem item)
        {
            items[item.Id] = item;
        }

        #endregion
    }
}
