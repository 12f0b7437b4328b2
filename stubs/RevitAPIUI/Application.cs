// Stand-in for Revit's RevitAPIUI.dll: the UI application, UI documents, external commands, applications
// and events, posted commands and idling, with host-side hooks that play Revit's part.
// Written for this project from its callers; not Autodesk code.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Succeeded = 0,
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        /// <summary>Stand-in host side: the data Revit hands to a command it runs.</summary>
        public ExternalCommandData(UIApplication application)
        {
        }
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted,
        Pending,
    }

    /// <summary>
    /// Raise() only queues the event (Accepted; Pending if it is already queued). The handler's Execute runs when
    /// the host calls UIApplication.Idle(), as Revit runs it when idle.
    /// </summary>
    public class ExternalEvent
    {
        private static readonly List<ExternalEvent> Queue = new List<ExternalEvent>();
        private readonly IExternalEventHandler handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            this.handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            if (handler == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(handler));
            }
            return new ExternalEvent(handler);
        }

        public ExternalEventRequest Raise()
        {
            lock (Queue)
            {
                if (Queue.Contains(this))
                {
                    return ExternalEventRequest.Pending;
                }
                Queue.Add(this);
                return ExternalEventRequest.Accepted;
            }
        }

        /// <summary>Stand-in host side: number of raised events waiting for Idle().</summary>
        public static int PendingCount
        {
            get
            {
                lock (Queue)
                {
                    return Queue.Count;
                }
            }
        }

        /// <summary>Stand-in host side: drops every raised event (for test isolation).</summary>
        public static void ClearPending()
        {
            lock (Queue)
            {
                Queue.Clear();
            }
        }

        internal static List<ExternalEvent> TakePending()
        {
            lock (Queue)
            {
                List<ExternalEvent> pending = Queue.ToList();
                Queue.Clear();
                return pending;
            }
        }

        internal void Run(UIApplication application)
        {
            handler.Execute(application);
        }
    }

    public enum PostableCommand
    {
        ElementProperties,
        Rotate,
        ConvertToCableTrayRun,
    }

    public class RevitCommandId
    {
        private RevitCommandId()
        {
        }

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand)
        {
            return new RevitCommandId();
        }
    }

    /// <summary>
    /// The running Revit session. Host side: ActivateDocument makes a document the active UIDocument; Idle()
    /// runs one idle cycle — raised external events (their handlers' Execute), then the Idling event.
    /// </summary>
    public class UIApplication
    {
        private readonly Dictionary<Document, UIDocument> uiDocuments = new Dictionary<Document, UIDocument>();

        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(application));
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }

        /// <summary>The active document's UIDocument, or null when none is active.</summary>
        public UIDocument ActiveUIDocument { get; private set; }

        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>Posts a Revit command; the stand-in has no built-in commands to run, so nothing follows.</summary>
        public void PostCommand(RevitCommandId commandId)
        {
            if (commandId == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(commandId));
            }
        }

        #region Stand-in host side (not Revit API)

        /// <summary>Stand-in host side: makes the document the active one and returns its UIDocument.</summary>
        public UIDocument ActivateDocument(Document document)
        {
            if (document == null)
            {
                ActiveUIDocument = null;
                return null;
            }
            if (!uiDocuments.TryGetValue(document, out UIDocument uiDocument))
            {
                uiDocument = new UIDocument(document);
                uiDocuments.Add(document, uiDocument);
            }
            ActiveUIDocument = uiDocument;
            return uiDocument;
        }

        /// <summary>Stand-in host side: one idle cycle. Runs the external events raised before the call, then raises Idling once.</summary>
        public void Idle()
        {
            foreach (ExternalEvent externalEvent in ExternalEvent.TakePending())
            {
                externalEvent.Run(this);
            }
            Idling?.Invoke(this, new IdlingEventArgs());
        }

        #endregion
    }

    /// <summary>A document shown in the UI: its selection, active view and interactive placement.</summary>
    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            Selection = new Selection.Selection(this);
        }

        public Document Document { get; }

        public Selection.Selection Selection { get; }

        /// <summary>The document's active view; it cannot be changed while a transaction is open.</summary>
        public View ActiveView
        {
            get => Document.ActiveView;
            set
            {
                if (value == null)
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(value));
                }
                if (!ReferenceEquals(value.Document, Document) || !value.IsValidObject)
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The view is not in this document.", nameof(value));
                }
                if (Document.IsModifiable)
                {
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("The active view cannot be changed while a transaction is open.");
                }
                Document.SetActiveView(value);
            }
        }

        /// <summary>
        /// Lets the user place instances of the symbol. No user here: placement ends at once the way a user ends
        /// it, with Esc (OperationCanceledException), and nothing is placed. Must be called with no transaction open.
        /// </summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            if (familySymbol == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familySymbol));
            }
            if (!ReferenceEquals(familySymbol.Document, Document))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The symbol is not in this document.", nameof(familySymbol));
            }
            if (Document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Placement cannot start while a transaction is open.");
            }
            throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user ended the placement.");
        }
    }

    /// <summary>
    /// What an external application gets at start-up. Stand-in host side: the ribbon it builds is recorded
    /// (RibbonTabNames, GetRibbonPanels, DescribeRibbon) and mirrored into UIFramework's RevitRibbonControl.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly List<string> tabNames = new List<string>();
        private readonly Dictionary<string, List<RibbonPanel>> panelsByTab = new Dictionary<string, List<RibbonPanel>>();

        /// <summary>Stand-in host side: a start-up context on the session; it also gives UIFramework a fresh ribbon.</summary>
        public UIControlledApplication(UIApplication application)
        {
            if (application == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(application));
            }
            UIFramework.RevitRibbonControl.ResetRibbonControl();
        }

        public void CreateRibbonTab(string tabName)
        {
            if (string.IsNullOrEmpty(tabName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The tab name is empty.", nameof(tabName));
            }
            if (tabNames.Contains(tabName) || UIFramework.RevitRibbonControl.RibbonControl.Tabs.Any(t => t.Title == tabName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A tab named \"" + tabName + "\" already exists.", nameof(tabName));
            }
            tabNames.Add(tabName);
            panelsByTab[tabName] = new List<RibbonPanel>();
            UIFramework.RevitRibbonControl.RibbonControl.Tabs.Add(new Autodesk.Windows.RibbonTab { Title = tabName });
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!panelsByTab.TryGetValue(tabName ?? string.Empty, out List<RibbonPanel> panels))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("There is no add-in tab named \"" + tabName + "\".", nameof(tabName));
            }
            return AddPanel(panels, tabName, panelName);
        }

        /// <summary>Panels can be added to the Add-Ins and Analyze system tabs only.</summary>
        public RibbonPanel CreateRibbonPanel(Tab tab, string panelName)
        {
            if (tab != Tab.AddIns && tab != Tab.Analyze)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("Panels can only be added to the Add-Ins or Analyze tab.", nameof(tab));
            }
            return AddPanel(SystemPanels(tab), TabTitles.Of(tab), panelName);
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            if (!panelsByTab.TryGetValue(tabName ?? string.Empty, out List<RibbonPanel> panels))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("There is no add-in tab named \"" + tabName + "\".", nameof(tabName));
            }
            return panels.ToList();
        }

        public List<RibbonPanel> GetRibbonPanels(Tab tab)
        {
            return SystemPanels(tab).ToList();
        }

        #region Stand-in host side (not Revit API)

        /// <summary>Stand-in host side: add-in tabs created, in order.</summary>
        public IReadOnlyList<string> RibbonTabNames => tabNames;

        /// <summary>Stand-in host side: the ribbon built so far, one line per tab, panel and entry.</summary>
        public string DescribeRibbon()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            foreach (KeyValuePair<string, List<RibbonPanel>> tab in panelsByTab.Where(p => p.Value.Count > 0 || tabNames.Contains(p.Key)))
            {
                text.AppendLine("Tab " + tab.Key);
                foreach (RibbonPanel panel in tab.Value)
                {
                    text.Append(panel.Describe("  "));
                }
            }
            return text.ToString();
        }

        #endregion

        private List<RibbonPanel> SystemPanels(Tab tab)
        {
            string title = TabTitles.Of(tab);
            if (!panelsByTab.TryGetValue(title, out List<RibbonPanel> panels))
            {
                panels = new List<RibbonPanel>();
                panelsByTab.Add(title, panels);
            }
            return panels;
        }

        private static RibbonPanel AddPanel(List<RibbonPanel> panels, string tabName, string panelName)
        {
            if (string.IsNullOrEmpty(panelName) || panels.Any(p => p.Name == panelName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The panel name is empty or already used in this tab.", nameof(panelName));
            }
            RibbonPanel panel = new RibbonPanel(tabName, panelName);
            panels.Add(panel);
            return panel;
        }
    }

    /// <summary>Built-in ribbon tabs.</summary>
    public enum Tab
    {
        AddIns,
        Analyze,
    }

    internal static class TabTitles
    {
        public static string Of(Tab tab)
        {
            return tab == Tab.AddIns ? "Add-Ins" : tab.ToString();
        }
    }

    public enum TaskDialogResult
    {
        Close,
    }

    /// <summary>A message dialog. Stand-in: no user reads it; Show() returns Close.</summary>
    public class TaskDialog
    {
        public TaskDialog(string title)
        {
        }

        public string MainContent { get; set; }

        public TaskDialogResult Show()
        {
            return TaskDialogResult.Close;
        }
    }
}
