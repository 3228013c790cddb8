// Stand-in for Revit's API (Autodesk.Revit.DB): the documents, elements, collectors, filters,
// transactions and updater registry that this project calls, kept in memory. Not Revit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;

        public override int GetHashCode() => IntegerValue;

        public override string ToString() => IntegerValue.ToString();

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_GenericModel = -2000151,
        OST_DuctCurves = -2008000,
    }

    public enum ViewType
    {
        Undefined,
        FloorPlan,
        CeilingPlan,
        Elevation,
        ThreeD,
        Schedule,
        Detail,
        Section,
        EngineeringPlan,
    }

    public enum ChangePriority
    {
        Annotations,
        Views,
        MEPFixtures,
        MEPSystems,
        MEPAccessoriesFittingsSegmentsWires,
        Memo,
    }

    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        Committed,
    }

    public enum DuplicateTypeAction
    {
        Abort,
        UseDestinationTypes,
    }

    public class Category
    {
        /// <summary>Stand-in only: how a caller makes the category a document would hold.</summary>
        public Category(BuiltInCategory category, string name, bool allowsBoundParameters = true)
        {
            Id = new ElementId((int)category);
            Name = name;
            AllowsBoundParameters = allowsBoundParameters;
        }

        public ElementId Id { get; }
        public string Name { get; }
        public bool AllowsBoundParameters { get; }
    }

    public class CategorySet : IEnumerable<Category>
    {
        private readonly List<Category> categories = new List<Category>();

        public int Size => categories.Count;

        public bool Insert(Category category)
        {
            if (categories.Contains(category))
                return false;
            categories.Add(category);
            return true;
        }

        public IEnumerator<Category> GetEnumerator() => categories.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Empty in this stub. Revit's ElementSet is a collection of elements with members such as
    /// Insert, Size and Contains.
    /// </summary>
    public class ElementSet
    {
    }

    public class Document
    {
        private readonly List<Element> elements = new List<Element>();
        private View activeView;
        private int nextId = 1;

        /// <summary>Stand-in only: a document opened in the given application.</summary>
        public Document(Application application, string pathName = "")
        {
            Application = application;
            PathName = pathName;
            Title = Path.GetFileNameWithoutExtension(pathName);
            Create = new Creation.Document(this);
            ParameterBindings = new BindingMap(this);
            application?.Documents.Add(this);
        }

        public Application Application { get; }
        public string PathName { get; private set; }
        public string Title { get; set; }
        public Creation.Document Create { get; }
        public BindingMap ParameterBindings { get; }
        public bool IsModifiable { get; internal set; }
        internal List<ElementId> SelectedIds { get; set; } = new List<ElementId>();
        internal List<ElementId> OpenViewIds { get; } = new List<ElementId>();
        internal IEnumerable<Element> Elements => elements;

        public View ActiveView
        {
            get => activeView;
            // Revit's Document.ActiveView is read-only, and a view is made active through
            // UIDocument. This stub lets a caller set it and records the view among the open
            // views.
            set
            {
                activeView = value;
                if (value != null && !OpenViewIds.Contains(value.Id))
                    OpenViewIds.Add(value.Id);
            }
        }

        /// <summary>Stand-in only: adds an element to the document and gives it its id.</summary>
        public T AddElement<T>(T element) where T : Element
        {
            element.Id = new ElementId(nextId++);
            element.Document = this;
            elements.Add(element);
            return element;
        }

        public Element GetElement(ElementId id) => id is null ? null : elements.FirstOrDefault(e => e.Id == id);

        /// <summary>
        /// Unlike Revit, this stub needs no open transaction. It returns only the id it was given,
        /// whereas Revit also deletes and returns the elements that depend on the deleted one.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            var element = GetElement(elementId) ?? throw new ArgumentException("The element is not in the document.", nameof(elementId));
            elements.Remove(element);
            return new List<ElementId> { elementId };
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds) => elementIds.ToList().SelectMany(Delete).ToList();

        /// <summary>
        /// Does nothing in this stub. In Revit, it updates the model's derived data and geometry
        /// after changes.
        /// </summary>
        public void Regenerate()
        {
        }

        /// <summary>
        /// Writes one text line per element (id, class name and name) instead of a Revit project
        /// file, and ignores the options.
        /// </summary>
        public void Save(SaveOptions options) => File.WriteAllLines(PathName, elements.Select(e => e.Id + "\t" + e.GetType().Name + "\t" + e.Name));

        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (File.Exists(filepath) && !options.OverwriteExistingFile)
                throw new IOException("The file exists: " + filepath);
            PathName = filepath;
            Title = Path.GetFileNameWithoutExtension(filepath);
            Save(null);
        }

        public bool Close(bool saveModified)
        {
            if (saveModified)
                Save(null);
            Application?.Documents.Remove(this);
            return true;
        }
    }

    public class SaveOptions
    {
    }

    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;

        /// <summary>
        /// The name is dropped in this stub. Revit shows a transaction's name in the undo list.
        /// </summary>
        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        /// <summary>
        /// Unlike Revit, starting never fails here, even while another transaction on the same
        /// document is still open.
        /// </summary>
        public TransactionStatus Start()
        {
            document.IsModifiable = true;
            return TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            document.IsModifiable = false;
            return TransactionStatus.Committed;
        }

        /// <summary>
        /// Revit rolls back a transaction that is disposed while still started. This stub only ends
        /// modifiability and keeps every change made during it.
        /// </summary>
        public void Dispose() => document.IsModifiable = false;
    }

    public class ChangeType
    {
        internal ChangeType(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    public class Element
    {
        private readonly List<Parameter> parameters = new List<Parameter>();
        private readonly GeometryElement geometry = new GeometryElement();
        private ElementId typeId = ElementId.InvalidElementId;

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Document Document { get; internal set; }
        public virtual string Name { get; set; } = "";
        public Category Category { get; set; }
        public Location Location { get; set; }
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;

        public static ChangeType GetChangeTypeAny() => new ChangeType("Any");

        public static ChangeType GetChangeTypeElementAddition() => new ChangeType("Addition");

        public static ChangeType GetChangeTypeElementDeletion() => new ChangeType("Deletion");

        public ElementId GetTypeId() => typeId;

        public ElementId ChangeTypeId(ElementId newTypeId) => typeId = newTypeId;

        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Name == name);

        public Parameter get_Parameter(BuiltInParameter parameterId) => parameters.FirstOrDefault(p => p.BuiltInParameter == parameterId);

        /// <summary>Stand-in only: gives the element a parameter, as its family or category would.</summary>
        public Parameter AddParameter(string name, StorageType storageType, BuiltInParameter builtInParameter = BuiltInParameter.INVALID, bool isReadOnly = false)
        {
            var parameter = new Parameter(this, name, storageType, builtInParameter, isReadOnly);
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Returns the same list whatever the options, empty unless a caller fills it. Revit
        /// computes the geometry from the element.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => geometry;

        internal Element CopyTo(Document destination) => destination.AddElement((Element)MemberwiseClone());
    }

    public class ElementType : Element
    {
    }

    public class View : Element
    {
        private readonly Dictionary<int, OverrideGraphicSettings> overrides = new Dictionary<int, OverrideGraphicSettings>();

        public ViewType ViewType { get; set; }

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            overrides.TryGetValue(elementId.IntegerValue, out var settings) ? settings.Copy() : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) =>
            overrides[elementId.IntegerValue] = overrideGraphicSettings.Copy();
    }

    public class ViewSchedule : View
    {
    }

    public class Color
    {
        public static readonly Color InvalidColorValue = new Color(0, 0, 0) { IsValid = false };

        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsValid { get; private set; } = true;
    }

    public class OverrideGraphicSettings
    {
        public Color ProjectionLineColor { get; private set; } = Color.InvalidColorValue;
        public ElementId ProjectionLinePatternId { get; private set; } = ElementId.InvalidElementId;
        public int ProjectionLineWeight { get; private set; } = -1;

        public OverrideGraphicSettings SetProjectionLineColor(Color color)
        {
            ProjectionLineColor = color;
            return this;
        }

        public OverrideGraphicSettings SetProjectionLinePatternId(ElementId linePatternId)
        {
            ProjectionLinePatternId = linePatternId;
            return this;
        }

        public OverrideGraphicSettings SetProjectionLineWeight(int lineWeight)
        {
            ProjectionLineWeight = lineWeight;
            return this;
        }

        internal OverrideGraphicSettings Copy() => (OverrideGraphicSettings)MemberwiseClone();
    }

    public class Family : Element
    {
        public ISet<ElementId> GetFamilySymbolIds() =>
            new HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
    }

    public class FamilySymbol : ElementType
    {
        public Family Family { get; set; }
        public bool IsActive { get; private set; }

        /// <summary>
        /// Unlike Revit, activating a symbol needs no open transaction here.
        /// </summary>
        public void Activate() => IsActive = true;
    }

    public class FamilyInstance : Element
    {
        private Element host;

        public FamilySymbol Symbol { get; set; }
        public Reference HostFace { get; set; }
        public bool IsWorkPlaneFlipped { get; set; }

        /// <summary>A host deleted from the document is no host.</summary>
        public Element Host
        {
            get => host != null && host.IsValidObject ? host : null;
            set => host = value;
        }
    }

    public class CurveElement : Element
    {
        public SketchPlane SketchPlane { get; set; }
    }

    public class SketchPlane : Element
    {
    }

    public class MEPSystem : Element
    {
    }

    public class MEPSystemType : ElementType
    {
        public Color LineColor { get; set; } = Color.InvalidColorValue;
        public ElementId LinePatternId { get; set; } = ElementId.InvalidElementId;
        public int LineWeight { get; set; } = -1;
    }

    public class MEPCurve : Element
    {
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
        public MEPSystem MEPSystem { get; set; }
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesElement(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;

        public ElementClassFilter(Type type)
        {
            this.type = type;
        }

        public override bool PassesElement(Element element) => type.IsInstanceOfType(element);
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly ElementFilter[] filters;

        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2)
        {
            filters = new[] { filter1, filter2 };
        }

        public override bool PassesElement(Element element) => filters.Any(f => f.PassesElement(element));
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            elements = document.Elements.ToList();
        }

        /// <summary>The view shows the model elements and the elements it owns.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            elements = document.Elements.Where(e => e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId).ToList();
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            elements = elements.Where(e => e.Category != null && e.Category.Id.IntegerValue == (int)category).ToList();
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            elements = elements.Where(filter.PassesElement).ToList();
            return this;
        }

        /// <summary>
        /// Revit throws when a collector is iterated before any filter has been applied. This stub
        /// hands back every element it holds.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IDuplicateTypeNamesHandler
    {
        DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args);
    }

    public class DuplicateTypeNamesHandlerArgs
    {
    }

    public class CopyPasteOptions
    {
        internal IDuplicateTypeNamesHandler Handler { get; private set; }

        public void SetDuplicateTypeNamesHandler(IDuplicateTypeNamesHandler handler) => Handler = handler;
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Unlike Revit, no open transaction is needed to move an element here.
        /// </summary>
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation) =>
            document.GetElement(elementToMove).Location.Move(translation);

        /// <summary>
        /// Copies the elements with the duct type or family they use; a type whose name the
        /// destination already has is taken from the destination when the handler allows it.
        /// </summary>
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options)
        {
            var copies = new List<ElementId>();
            foreach (var source in elementsToCopy.Select(sourceDocument.GetElement))
            {
                var copy = source.CopyTo(destinationDocument);
                if (copy is Duct duct && duct.DuctType != null)
                    duct.DuctType = (DuctType)TypeIn(duct.DuctType, destinationDocument, options);
                if (copy is FamilySymbol symbol && symbol.Family != null)
                    symbol.Family = (Family)TypeIn(symbol.Family, destinationDocument, options);
                copies.Add(copy.Id);
            }
            return copies;
        }

        private static Element TypeIn(Element type, Document destination, CopyPasteOptions options)
        {
            if (type.Document == destination)
                return type;
            var existing = destination.Elements.FirstOrDefault(e => e.GetType() == type.GetType() && e.Name == type.Name);
            if (existing == null)
                return type.CopyTo(destination);
            if (options?.Handler?.OnDuplicateTypeNamesFound(new DuplicateTypeNamesHandlerArgs()) == DuplicateTypeAction.Abort)
                throw new InvalidOperationException("The copy was aborted on the duplicate type name " + type.Name);
            return existing;
        }
    }

    public class AddInId
    {
        private readonly Guid guid;

        public AddInId(Guid guid)
        {
            this.guid = guid;
        }

        public Guid GetGUID() => guid;
    }

    public class UpdaterId
    {
        private readonly Guid guid;

        public UpdaterId(AddInId addInId, Guid guid)
        {
            AddInId = addInId;
            this.guid = guid;
        }

        public AddInId AddInId { get; }

        public Guid GetGUID() => guid;
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    public class UpdaterData
    {
        private readonly Document document;
        private readonly ICollection<ElementId> added, modified, deleted;

        /// <summary>Stand-in only: the changes of one transaction, as Revit hands them over.</summary>
        public UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            this.document = document;
            this.added = added;
            this.modified = modified;
            this.deleted = deleted;
        }

        public Document GetDocument() => document;

        public ICollection<ElementId> GetAddedElementIds() => added;

        public ICollection<ElementId> GetModifiedElementIds() => modified;

        public ICollection<ElementId> GetDeletedElementIds() => deleted;
    }

    public static class UpdaterRegistry
    {
        private class Registration
        {
            public IUpdater Updater;
            public bool IsOptional;
            public readonly List<KeyValuePair<ElementFilter, ChangeType>> Triggers = new List<KeyValuePair<ElementFilter, ChangeType>>();
        }

        private static readonly Dictionary<Guid, Registration> registrations = new Dictionary<Guid, Registration>();

        /// <summary>
        /// Registration only stores the updater and, through AddTrigger, its triggers. Nothing in
        /// this stub ever calls Execute, whereas Revit runs a registered updater when a transaction
        /// makes a change that matches one of its triggers.
        /// </summary>
        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            var id = updater.GetUpdaterId().GetGUID();
            if (registrations.ContainsKey(id))
                throw new ArgumentException("The updater is already registered.");
            registrations.Add(id, new Registration { Updater = updater, IsOptional = isOptional });
        }

        public static bool IsUpdaterRegistered(UpdaterId id) => registrations.ContainsKey(id.GetGUID());

        public static void SetIsUpdaterOptional(UpdaterId id, bool isOptional) => Find(id).IsOptional = isOptional;

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) =>
            Find(id).Triggers.Add(new KeyValuePair<ElementFilter, ChangeType>(filter, change));

        public static void UnregisterUpdater(UpdaterId id)
        {
            Find(id);
            registrations.Remove(id.GetGUID());
        }

        private static Registration Find(UpdaterId id) =>
            registrations.TryGetValue(id.GetGUID(), out var registration) ? registration : throw new ArgumentException("The updater is not registered.");
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctType : ElementType
    {
    }

    public class Duct : MEPCurve
    {
        public DuctType DuctType { get; set; }

        /// <summary>A duct is named by its type, as in Revit.</summary>
        public override string Name
        {
            get => DuctType?.Name ?? base.Name;
            set => base.Name = value;
        }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIPostEventArgs : EventArgs
    {
    }

    public class RevitAPISingleEventArgs : EventArgs
    {
    }
}
