// Stand-in for Revit's RevitAPIUI.dll: ribbon panels, item data and items. They hold their data (names,
// texts, tooltips, help, class names, assembly paths, images) so a host can print the ribbon that was built;
// every created item is also registered in UIFramework's RevitRibbonControl under its AdWindows id.
// Image properties are typed ImageSource for the signature only: they are stored as object and never used
// by the stand-in, so nothing here needs WPF at run time. Written for this project from its callers; not Autodesk code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Stub ribbon types that keep each item's names, texts, help and image flags so a host can
    /// print the built ribbon with Describe, and that register an AdWindows mirror item for every
    /// item a panel creates.
    /// </summary>
    public enum ContextualHelpType
    {
        Url,
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }

        public string HelpPath { get; }
    }

    /// <summary>
    /// This enum is internal here and has only five kinds, while Revit's public RibbonItemType also
    /// has kinds such as radio button groups and text boxes.
    /// </summary>
    internal enum RibbonItemType
    {
        PushButton,
        PulldownButton,
        SplitButton,
        ComboBox,
        ComboBoxMember,
    }

    public abstract class RibbonItemData
    {
        private ContextualHelp contextualHelp;

        internal RibbonItemData(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The item name is empty.", nameof(name));
            }
            Name = name;
        }

        public string Name { get; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
            this.contextualHelp = contextualHelp;
        }

        public ContextualHelp GetContextualHelp()
        {
            return contextualHelp;
        }
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal ButtonData(string name, string text)
            : base(name)
        {
            Text = text;
        }

        public string Text { get; set; }

        /// <summary>
        /// In this stub Image and LargeImage can only be set, while Revit's ButtonData also lets
        /// them be read.
        /// </summary>
        public ImageSource Image
        {
            set => ImageObject = value;
        }

        public ImageSource LargeImage
        {
            set => LargeImageObject = value;
        }

        internal object ImageObject { get; set; }

        internal object LargeImageObject { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }

        public string ClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text)
            : base(name, text)
        {
        }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text)
            : base(name, text)
        {
        }
    }

    public class ComboBoxData : RibbonItemData
    {
        public ComboBoxData(string name)
            : base(name)
        {
        }
    }

    public class ComboBoxMemberData : ButtonData
    {
        public ComboBoxMemberData(string name, string text)
            : base(name, text)
        {
        }

        public string GroupName { get; set; }
    }

    public abstract class RibbonItem
    {
        internal RibbonItem(RibbonItemData data, RibbonItemType itemType)
        {
            Name = data.Name;
            ItemType = itemType;
            ToolTip = data.ToolTip;
            LongDescription = data.LongDescription;
            ContextualHelp = data.GetContextualHelp();
            ItemText = (data as ButtonData)?.Text ?? data.Name;
        }

        public string Name { get; }

        internal RibbonItemType ItemType { get; }

        public string ItemText { get; set; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        /// <summary>Stand-in host side: the contextual help given by the item data.</summary>
        public ContextualHelp ContextualHelp { get; }

        /// <summary>Stand-in host side: one line describing the item.</summary>
        public virtual string Describe()
        {
            StringBuilder text = new StringBuilder();
            text.Append(ItemType).Append(" '").Append(Name).Append("' text='").Append(ItemText).Append('\'');
            if (!string.IsNullOrEmpty(ToolTip))
            {
                text.Append(" tooltip='").Append(ToolTip).Append('\'');
            }
            if (!string.IsNullOrEmpty(LongDescription))
            {
                text.Append(" description='").Append(LongDescription).Append('\'');
            }
            if (ContextualHelp != null)
            {
                text.Append(" help=").Append(ContextualHelp.HelpType).Append(':').Append(ContextualHelp.HelpPath);
            }
            return text.ToString();
        }

        internal Autodesk.Windows.RibbonItem Mirror { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        internal RibbonButton(RibbonItemData data, RibbonItemType itemType)
            : base(data, itemType)
        {
            if (data is ButtonData button)
            {
                ImageObject = button.ImageObject;
                LargeImageObject = button.LargeImageObject;
            }
        }

        /// <summary>
        /// As on ButtonData, these images can only be set in this stub, while Revit's RibbonButton
        /// also lets them be read back.
        /// </summary>
        public ImageSource Image
        {
            set => ImageObject = value;
        }

        public ImageSource LargeImage
        {
            set => LargeImageObject = value;
        }

        /// <summary>Stand-in host side: whether a small / large image is set (without touching WPF).</summary>
        public bool HasImage => ImageObject != null;

        public bool HasLargeImage => LargeImageObject != null;

        public override string Describe()
        {
            return base.Describe() + (HasImage ? " image" : string.Empty) + (HasLargeImage ? " largeImage" : string.Empty);
        }

        internal object ImageObject { get; set; }

        internal object LargeImageObject { get; set; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data)
            : base(data, RibbonItemType.PushButton)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }

        public override string Describe()
        {
            return base.Describe() + " class=" + ClassName + " assembly=" + AssemblyName;
        }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> items = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data, RibbonItemType itemType)
            : base(data, itemType)
        {
        }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            if (buttonData == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(buttonData));
            }
            if (items.Any(i => i.Name == buttonData.Name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A button named \"" + buttonData.Name + "\" is already in this pulldown.", nameof(buttonData));
            }
            PushButton button = new PushButton(buttonData);
            items.Add(button);
            return button;
        }

        public override string Describe()
        {
            StringBuilder text = new StringBuilder(base.Describe());
            foreach (PushButton item in items)
            {
                text.Append("\n    - ").Append(item.Describe());
            }
            if (Mirror is Autodesk.Windows.RibbonSplitButton split && (split.IsSplit || split.IsSynchronizedWithCurrentItem))
            {
                text.Append("\n    (AdWindows: IsSplit=").Append(split.IsSplit).Append(", IsSynchronizedWithCurrentItem=").Append(split.IsSynchronizedWithCurrentItem).Append(')');
            }
            return text.ToString();
        }
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data)
            : base(data, RibbonItemType.SplitButton)
        {
        }
    }

    public class ComboBoxMember : RibbonButton
    {
        internal ComboBoxMember(ComboBoxMemberData data)
            : base(data, RibbonItemType.ComboBoxMember)
        {
            GroupName = data.GroupName;
        }

        public string GroupName { get; }
    }

    /// <summary>
    /// Drop-down list; the first member added becomes the current one (raising CurrentChanged). No user opens
    /// the drop-down here, so DropDownOpened and DropDownClosed are never raised.
    /// </summary>
    public class ComboBox : RibbonItem
    {
        private readonly List<ComboBoxMember> members = new List<ComboBoxMember>();

        internal ComboBox(ComboBoxData data)
            : base(data, RibbonItemType.ComboBox)
        {
        }

        public event EventHandler<ComboBoxCurrentChangedEventArgs> CurrentChanged;

        /// <summary>
        /// Handlers added here and to DropDownClosed are dropped and never called, while Revit
        /// raises these events when the user opens or closes the list.
        /// </summary>
        public event EventHandler<ComboBoxDropDownOpenedEventArgs> DropDownOpened
        {
            add { }
            remove { }
        }

        public event EventHandler<ComboBoxDropDownClosedEventArgs> DropDownClosed
        {
            add { }
            remove { }
        }

        public ComboBoxMember AddItem(ComboBoxMemberData memberData)
        {
            if (memberData == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(memberData));
            }
            if (members.Any(m => m.Name == memberData.Name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A member named \"" + memberData.Name + "\" is already in this combo box.", nameof(memberData));
            }
            ComboBoxMember member = new ComboBoxMember(memberData);
            members.Add(member);
            if (members.Count == 1)
            {
                CurrentChanged?.Invoke(this, new ComboBoxCurrentChangedEventArgs());
            }
            return member;
        }

        public override string Describe()
        {
            StringBuilder text = new StringBuilder(base.Describe());
            foreach (ComboBoxMember member in members)
            {
                text.Append("\n    - ").Append(member.Describe());
                if (!string.IsNullOrEmpty(member.GroupName))
                {
                    text.Append(" group='").Append(member.GroupName).Append('\'');
                }
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// A ribbon panel. Item names are unique per panel; AddSlideOut may be called once. Stand-in host side:
    /// Describe lists what was added in order (items, stacks, separators, the slide-out).
    /// </summary>
    public class RibbonPanel
    {
        private readonly List<RibbonPanelEntry> entries = new List<RibbonPanelEntry>();

        internal RibbonPanel(string tabName, string name)
        {
            TabName = tabName;
            Name = name;
        }

        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = CreateItem(itemData);
            entries.Add(new RibbonPanelEntry(RibbonPanelEntryKind.Item, new[] { item }));
            return item;
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2)
        {
            return AddStack(item1, item2);
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3)
        {
            return AddStack(item1, item2, item3);
        }

        public void AddSeparator()
        {
            entries.Add(new RibbonPanelEntry(RibbonPanelEntryKind.Separator, new RibbonItem[0]));
        }

        public void AddSlideOut()
        {
            if (entries.Any(e => e.Kind == RibbonPanelEntryKind.SlideOut))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The panel already has a slide-out.");
            }
            entries.Add(new RibbonPanelEntry(RibbonPanelEntryKind.SlideOut, new RibbonItem[0]));
        }

        public IList<RibbonItem> GetItems()
        {
            return entries.SelectMany(e => e.Items).ToList();
        }

        #region Stand-in host side (not Revit API)

        /// <summary>Stand-in host side: the tab the panel is on.</summary>
        public string TabName { get; }

        public string Describe(string indent = "")
        {
            StringBuilder text = new StringBuilder();
            text.Append(indent).Append("Panel ").AppendLine(Name);
            foreach (RibbonPanelEntry entry in entries)
            {
                switch (entry.Kind)
                {
                    case RibbonPanelEntryKind.Separator:
                        text.Append(indent).AppendLine("  ----");
                        break;
                    case RibbonPanelEntryKind.SlideOut:
                        text.Append(indent).AppendLine("  (slide-out)");
                        break;
                    case RibbonPanelEntryKind.Stack:
                        text.Append(indent).AppendLine("  Stack");
                        foreach (RibbonItem item in entry.Items)
                        {
                            text.Append(indent).Append("    ").AppendLine(item.Describe().Replace("\n", "\n" + indent + "  "));
                        }
                        break;
                    default:
                        text.Append(indent).Append("  ").AppendLine(entry.Items[0].Describe().Replace("\n", "\n" + indent));
                        break;
                }
            }
            return text.ToString();
        }

        #endregion

        private IList<RibbonItem> AddStack(params RibbonItemData[] data)
        {
            if (data.Any(d => d == null))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("item");
            }
            List<RibbonItem> items = data.Select(CreateItem).ToList();
            entries.Add(new RibbonPanelEntry(RibbonPanelEntryKind.Stack, items));
            return items;
        }

        private RibbonItem CreateItem(RibbonItemData data)
        {
            if (data == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("itemData");
            }
            if (GetItems().Any(i => i.Name == data.Name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("An item named \"" + data.Name + "\" is already in this panel.", nameof(data));
            }
            RibbonItem item;
            Autodesk.Windows.RibbonItem mirror;
            switch (data)
            {
                case PushButtonData push:
                    item = new PushButton(push);
                    mirror = new Autodesk.Windows.RibbonButton();
                    break;
                case SplitButtonData split:
                    item = new SplitButton(split);
                    mirror = new Autodesk.Windows.RibbonSplitButton { IsSplit = true };
                    break;
                case PulldownButtonData pulldown:
                    item = new PulldownButton(pulldown, RibbonItemType.PulldownButton);
                    mirror = new Autodesk.Windows.RibbonSplitButton();
                    break;
                case ComboBoxData combo:
                    item = new ComboBox(combo);
                    mirror = new Autodesk.Windows.RibbonItem();
                    break;
                // This stub builds only push, pulldown, split and combo box items, so radio button
                // group or text box data, which Revit's AddItem accepts, throws here instead.
                default:
                    throw new Autodesk.Revit.Exceptions.ArgumentException("This kind of item cannot be added to a panel.", nameof(data));
            }
            mirror.Id = string.Join("%", "CustomCtrl_", "CustomCtrl_", TabName, Name, data.Name);
            item.Mirror = mirror;
            UIFramework.RevitRibbonControl.RibbonControl.RegisterItem(mirror);
            return item;
        }
    }

    internal enum RibbonPanelEntryKind
    {
        Item,
        Stack,
        Separator,
        SlideOut,
    }

    /// <summary>One thing added to a panel.</summary>
    internal class RibbonPanelEntry
    {
        internal RibbonPanelEntry(RibbonPanelEntryKind kind, IList<RibbonItem> items)
        {
            Kind = kind;
            Items = items.ToList();
        }

        public RibbonPanelEntryKind Kind { get; }

        public IReadOnlyList<RibbonItem> Items { get; }
    }
}
