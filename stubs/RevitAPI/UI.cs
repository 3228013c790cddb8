// Stand-in for Revit's API (Autodesk.Revit.UI, .UI.Events and .UI.Selection): the add-in
// interfaces, the application and document of the user interface, ribbon tabs and panels,
// selection and events, kept in memory. Not Revit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application)
        {
            Application = application;
        }

        public ApplicationServices.Application Application { get; }

        /// <summary>The document opened last, or null when none is open.</summary>
        public UIDocument ActiveUIDocument => Application.Documents.Count == 0 ? null : new UIDocument(Application.Documents.Last());
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
        public Selection.Selection Selection => new Selection.Selection(Document);
        public View ActiveGraphicalView => Document.ActiveView;

        /// <summary>
        /// Does nothing in this stub, whereas Revit redraws the active view.
        /// </summary>
        public void RefreshActiveView()
        {
        }

        public IList<UIView> GetOpenUIViews() => Document.OpenViewIds.Select(id => new UIView(Document, id)).ToList();
    }

    public class UIView
    {
        private readonly Document document;

        internal UIView(Document document, ElementId viewId)
        {
            this.document = document;
            ViewId = viewId;
        }

        public ElementId ViewId { get; }

        public bool Close() => document.OpenViewIds.Remove(ViewId);
    }

    public class UIControlledApplication
    {
        private const string AddInsTab = "Add-Ins";
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>> { { AddInsTab, new List<RibbonPanel>() } };

        /// <summary>Stand-in only: the application as Revit hands it to an add-in.</summary>
        public UIControlledApplication(AddInId activeAddInId)
        {
            ActiveAddInId = activeAddInId;
        }

        public AddInId ActiveAddInId { get; }

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>A tab that exists already throws, as in Revit.</summary>
        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName))
                throw new ArgumentException("The tab exists already: " + tabName);
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel(AddInsTab, panelName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panels = GetRibbonPanels(tabName);
            if (panels.Any(p => p.Name == panelName))
                throw new ArgumentException("The panel exists already: " + panelName);
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) =>
            tabs.TryGetValue(tabName, out var panels) ? panels : throw new ArgumentException("There is no tab " + tabName);

        /// <summary>Stand-in only: Revit raises these events.</summary>
        public void RaiseViewActivated(ViewActivatedEventArgs e) => ViewActivated?.Invoke(this, e);

        public void RaiseIdling(IdlingEventArgs e) => Idling?.Invoke(this, e);
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItemData> items = new List<RibbonItemData>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Returns a plain RibbonItem and accepts a name the panel has already; Revit returns a
        /// PushButton for PushButtonData and throws on a name already in the panel.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            items.Add(itemData);
            return new RibbonItem(itemData.Name);
        }
    }

    public class RibbonItem
    {
        internal RibbonItem(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string ToolTip { get; set; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : RevitAPIPostEventArgs
    {
        public ViewActivatedEventArgs(Document document, View currentActiveView)
        {
            Document = document;
            CurrentActiveView = currentActiveView;
        }

        public Document Document { get; }
        public View CurrentActiveView { get; }
    }

    public class IdlingEventArgs : RevitAPISingleEventArgs
    {
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        public ICollection<ElementId> GetElementIds() => document.SelectedIds.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) => document.SelectedIds = elementIds.ToList();
    }
}
