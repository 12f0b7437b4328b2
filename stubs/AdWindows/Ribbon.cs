// Stand-in for Revit's AdWindows.dll: the Autodesk.Windows ribbon model the add-in touches (tabs, and the
// split button it looks up by id). Plain data holders. Written for this project from its callers; not Autodesk code.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Title { get; set; }
    }

    public class RibbonItem
    {
        public string Id { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
    }

    public class RibbonListButton : RibbonButton
    {
        public bool IsSynchronizedWithCurrentItem { get; set; }
    }

    public class RibbonSplitButton : RibbonListButton
    {
        public bool IsSplit { get; set; }
    }
}
