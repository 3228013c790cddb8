/*
 * Keeps marker family instances sized, placed and colored on rectangular ducts whose name contains
 * a set keyword, and adds one ribbon button for the settings command. OnStartup builds the ribbon,
 * subscribes to view activation and idling, and registers a dynamic updater that fires on changes
 * to ducts, family instances and MEP system types. The updater's Execute deletes markers with no
 * qualifying duct or matching symbol, then creates or refits markers for added or modified ducts.
 * The static gartetixElementsEditColor list is shared state: view activation and changed system
 * types fill it, and the idle handler colors the queued markers in its own transaction and then
 * empties it. The idle handler can also swap selected markers for their host ducts, using the
 * document and selection stored at the last view activation.
 */
namespace SolveRia
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Events;
    using Autodesk.Revit.UI.Selection;
    using ZenneDex;
    using ZenneDex.Methods;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    /// <summary>
    /// 应用程序事件(Load & Unload)，revit插件程序入口
    /// </summary>
    internal class App : IExternalApplication
    {
        /// <summary>
        /// Passed to PushButtonData as the assembly path, so Revit loads CommandSettings from this
        /// same DLL.
        /// </summary>
        public static string DllLocation = Assembly.GetExecutingAssembly().Location;
        public static Autodesk.Revit.ApplicationServices.LanguageType Lang;
        /// <summary>
        /// 窗体启动
        /// </summary>
        /// <param name="dictionary">多语言资源库</param>
        /// <param name="win">窗体</param>
        /// <param name="title">标题</param>
        public static void WpfStart(ResourceDictionary dictionary, Window win, string title = "")
        {
            // An empty title keeps whatever title the window already has.
            if (title != "")
            {
                win.Title = title;
            }
            // The 48x48 resource is scaled down to a 16-pixel window icon.
            win.Icon = Bitmap2BitmapSource(Properties.Resources.CC_48x48, 16);
            // The dictionary is passed by ref, so the helper can replace the reference held here.
            LanguageHelper.LanguageSelect(ref dictionary);
        }

        /// <summary>
        /// 加载ribbon标签入口
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public Result OnStartup(UIControlledApplication a)
        {
            // language
            Lang = Autodesk.Revit.ApplicationServices.LanguageType.English_USA;


            #region ribbon
            // Message 1 is used for both the panel name and the button text; message 2 becomes the
            // tooltip.
            string panelName = LanguageHelper.GetMessage(1);
            // 新建一个卡片
            RibbonPanel panel = a.CreateRibbonPanel(panelName);
            //新建按钮：settingsButton
            #region 第一个按钮
            PushButtonData settingsButton = new PushButtonData(nameof(SolveRia), panelName, DllLocation, typeof(CommandSettings).FullName)
            {
                //自定义大图标
                LargeImage = Bitmap2BitmapSource(Properties.Resources.CC_Gartetix_32x32_3A, 32),
                //自定义小图标
                Image = Bitmap2BitmapSource(Properties.Resources.CC_Gartetix_32x32_3A, 16),
                ToolTip = LanguageHelper.GetMessage(2)
            };
            panel.AddItem(settingsButton);
            #endregion

            #endregion

            // These handlers are subscribed before the try block, so they stay active even when
            // updater registration throws.
            a.ViewActivated += Uiapp_ViewActivated;
            a.Idling += Uiapp_Idling;
            try
            {
                // The UpdaterId is built from the add-in id and a fixed GUID, so OnShutdown can
                // build a new instance and get the same id to unregister.
                SolveRiaUpdater solveRia = new SolveRiaUpdater(a.ActiveAddInId);
                // Registered with isOptional false and then marked optional, so documents edited
                // with it can later open without this add-in and without the missing-updater
                // prompt.
                UpdaterRegistry.RegisterUpdater(solveRia, false);
                UpdaterRegistry.SetIsUpdaterOptional(solveRia.GetUpdaterId(), true);
                // One filter covers ducts, family instances (the markers) and MEP system types
                // (their color source); the three triggers below attach it to any change, to
                // deletion and to addition.
                ElementFilter filter = new LogicalOrFilter(new ElementClassFilter(typeof(Duct)), new ElementClassFilter(typeof(FamilyInstance)));
                filter = new LogicalOrFilter(new ElementClassFilter(typeof(MEPSystemType)), filter);
                UpdaterRegistry.AddTrigger(solveRia.GetUpdaterId(), filter, Element.GetChangeTypeAny());
                UpdaterRegistry.AddTrigger(solveRia.GetUpdaterId(), filter, Element.GetChangeTypeElementDeletion());
                UpdaterRegistry.AddTrigger(solveRia.GetUpdaterId(), filter, Element.GetChangeTypeElementAddition());
            }
            catch
            {

            }

            // Any registration failure has already been swallowed above, so startup reports
            // success and the ribbon button stays available.
            return Result.Succeeded;
        }

        /// <summary>
        /// 卸载ribbon标签入口
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public Result OnShutdown(UIControlledApplication a)
        {
            // Unregistering needs only the id, which a fresh instance supplies; any failure is
            // ignored so shutdown still succeeds.
            try
            {
                SolveRiaUpdater solveRia = new SolveRiaUpdater(a.ActiveAddInId);
                UpdaterRegistry.SetIsUpdaterOptional(solveRia.GetUpdaterId(), true);
                UpdaterRegistry.UnregisterUpdater(solveRia.GetUpdaterId());
            }
            catch { }
            return Result.Succeeded;
        }

        #region BitmapToBitmapSource
        /// <summary>
        /// 将Bitmap转换为BitmapSource
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static BitmapSource Bitmap2BitmapSource(Bitmap bitmap, int size)
        {
            // ZenneDex converts the HBITMAP from GetHbitmap, scales it to a square of the given size
            // in pixels and deletes it. For example, 16 gives 16×16.
            return Images.Bitmap2BitmapSource(bitmap, size);
        }
        #endregion

        #region Parameters

        /// <summary>
        /// References must be computed so that faces taken from duct geometry can host
        /// NewFamilyInstance and yield stable representations for comparison.
        /// </summary>
        private static Options geometryOptions = new Options() { ComputeReferences = true };
        /// <summary>
        /// Filled in by Execute from the first changed curve element; it stays empty until one is
        /// seen.
        /// </summary>
        public static string RevitVersion = "";

        /// <summary>
        /// Parameter names and the marker family name are localized messages, read once when the
        /// class is first used.
        /// </summary>
        private static string width = LanguageHelper.GetMessage(100);
        private static string height = LanguageHelper.GetMessage(101);
        private static string length = LanguageHelper.GetMessage(102);
        private static string familyName = LanguageHelper.GetMessage(103);
        private static string fileName = LanguageHelper.GetMessage(104);
        /// <summary>
        /// Compared against lowercased duct names, so "Gartetix" also matches.
        /// </summary>
        private static string ductTypeName = "gartetix";

        /// <summary>
        /// Markers waiting to be colored. ViewActivated and Execute replace this list, and
        /// Uiapp_Idling consumes it and resets it.
        /// </summary>
        public static List<FamilyInstance> gartetixElementsEditColor = new List<FamilyInstance>();

        /// <summary>
        /// Both stay null until the first view activation, so the selection swap in Uiapp_Idling
        /// does nothing before that.
        /// </summary>
        private Selection _sel;
        private Document _doc;
        #endregion

        #region EventHandlers

        // 空闲时选择触发，首选部分
        private void Uiapp_Idling(object sender, IdlingEventArgs e)
        {
            // Runs two independent jobs on each idle call, and any exception from either is
            // swallowed.
            try
            {
                if (Properties.Settings.Default.DuctSelection && _sel != null && _doc != null)
                {
                    List<ElementId> selectedIds = _sel.GetElementIds().ToList();
                    List<ElementId> newIds = new List<ElementId>();
                    // Only selected markers hosted on a Duct are swapped, and other selected
                    // elements stay selected.
                    List<FamilyInstance> gartetixElementSelected = selectedIds.Select(_doc.GetElement).OfType<FamilyInstance>().Where(a => a.Symbol.Family.Name == familyName).Where(a => a.Host != null).Where(a => a.Host is Duct).ToList();
                    if (gartetixElementSelected.Count > 0)
                    {
                        foreach (FamilyInstance familyInstance in gartetixElementSelected)
                        {
                            // Removal compares integer ids, so each selected marker is dropped
                            // from the list before its host is added.
                            selectedIds.RemoveAll(a => a.IntegerValue == familyInstance.Id.IntegerValue);
                            newIds.Add(familyInstance.Host.Id);
                        }
                        // Hosts are appended after all removals. If a duct and its marker were
                        // both selected, the duct appears twice.
                        selectedIds.AddRange(newIds);
                        _sel.SetElementIds(selectedIds);
                        UIDocument uidoc = new UIDocument(_doc);
                        uidoc.RefreshActiveView();
                    }
                }
                // Coloring runs only while the app is enabled, even if markers are queued.
                if (Properties.Settings.Default.AppEnable && gartetixElementsEditColor.Count > 0)
                {
                    try
                    {
                        // Changing view overrides needs an open transaction, and idling runs
                        // outside any, so one transaction on the first queued element's document
                        // covers the whole batch.
                        using (Transaction t = new Transaction(gartetixElementsEditColor.FirstOrDefault().Document, nameof(SolveRia)))
                        {
                            t.Start();
                            foreach (FamilyInstance gartetixElement in gartetixElementsEditColor)
                            {
                                ColorGartetixElement(gartetixElement, gartetixElement.Document);
                            }
                            t.Commit();
                        }
                    }
                    catch
                    {
                    }
                    // The queue is cleared even when coloring threw, so a failed batch is dropped
                    // and not retried.
                    gartetixElementsEditColor = new List<FamilyInstance>();
                }
            }
            catch { }
        }

        // 视图载入后，先获取相关数据，再获取启用状态
        private void Uiapp_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            // The document and selection are stored on every activation, whether or not the app is
            // enabled, so selection swapping does not depend on AppEnable.
            _sel = new UIDocument(e.Document).Selection;
            _doc = e.Document;
            if (Properties.Settings.Default.AppEnable)
            {
                // Only these view types queue markers for coloring; other views leave the queue
                // unchanged.
                if (e.CurrentActiveView.ViewType == ViewType.Section || e.CurrentActiveView.ViewType == ViewType.ThreeD || e.CurrentActiveView.ViewType == ViewType.FloorPlan || e.CurrentActiveView.ViewType == ViewType.EngineeringPlan || e.CurrentActiveView.ViewType == ViewType.Elevation || e.CurrentActiveView.ViewType == ViewType.CeilingPlan || e.CurrentActiveView.ViewType == ViewType.Detail)
                {
                    // The collector is limited to elements visible in the active view, because
                    // overrides are set per view.
                    gartetixElementsEditColor = new FilteredElementCollector(e.Document, e.Document.ActiveView.Id).OfClass(typeof(FamilyInstance)).OfType<FamilyInstance>().Where(a => a.Symbol.Family.Name == familyName).ToList();
                    return;
                }
            }
        }

        #endregion

        #region Apply
        /// <summary>
        /// Returns true after deleting the marker and false when it keeps it. On false, hostDuct
        /// and gartetixSymbol hold the duct and the matching symbol; on true, both are null.
        /// </summary>
        public static bool DeleteFamily(FamilyInstance familyInstance, Document doc, List<FamilySymbol> gartetixSymbols, out Duct hostDuct, out FamilySymbol gartetixSymbol)
        {
            hostDuct = null;
            gartetixSymbol = null;
            // Deletion happens when there is no host, the host id is invalid, the host is not a
            // Duct, or the duct's lowercased name lacks the keyword. Short-circuiting ensures duct
            // is assigned before Contains reads it.
            if (familyInstance.Host == null || (familyInstance.Host.Id == ElementId.InvalidElementId) || (!(familyInstance.Host is Duct duct) || (!duct.Name.ToLower().Contains(ductTypeName))))
            {
                doc.Delete(familyInstance.Id);
                return true;
            }
            // The first symbol whose name is contained in the duct type name wins, so collector
            // order decides between overlapping names. For example, symbols "a" and "ab" both
            // match the duct type "gartetix ab".
            gartetixSymbol = gartetixSymbols.FirstOrDefault(a => duct.Name.ToLower().Contains(a.Name.ToLower()));
            // A qualifying duct whose name contains no symbol name also loses its marker. For
            // example, a duct named "gartetix x" with only symbol "ab" gets its marker deleted.
            if (gartetixSymbol == null)
            {
                doc.Delete(familyInstance.Id);
                return true;
            }
            hostDuct = duct;
            return false;
        }

        /// <summary>
        /// Does nothing unless the duct is straight, has a solid, has an End connector and has a
        /// planar face whose normal equals the line direction. These checks come first so no marker
        /// is created or changed on an unsupported duct.
        /// </summary>
        private static void CreateOrEditGartetixFamily(Duct duct, FamilyInstance gartetixElement, Document doc, FamilySymbol gartetixSymbol)
        {
            if (!(duct.Location is LocationCurve ductlocationCurve) || !(ductlocationCurve.Curve is Line ductLine))
            {
                return;
            }

            Solid solid = duct.get_Geometry(geometryOptions).OfType<Solid>().FirstOrDefault();
            if (solid is null)
            {
                return;
            }

            // The first End connector supplies the width and height written below, and its X basis
            // serves as the marker's reference direction.
            Connector startConnector = duct.ConnectorManager.Connectors.OfType<Connector>().Where(b => b.ConnectorType == ConnectorType.End).FirstOrDefault();
            if (startConnector == null)
            {
                return;
            }

            XYZ XDir = startConnector.CoordinateSystem.BasisX;
            if (XDir is null)
            {
                return;
            }

            // The face is found by its outward normal matching the duct line direction, with
            // IsAlmostEqualTo allowing for rounding.
            PlanarFace localStartFace = solid.Faces.OfType<PlanarFace>().FirstOrDefault(a => a.FaceNormal.IsAlmostEqualTo(ductLine.Direction));
            if (localStartFace is null)
            {
                return;
            }

            if (!(gartetixElement is null))
            {
                // The host face is compared by its stable reference string. A different face means
                // the marker must be recreated, because its host face cannot be changed in place.
                if (gartetixElement.HostFace.ConvertToStableRepresentation(doc) != localStartFace.Reference.ConvertToStableRepresentation(doc))
                {
                    doc.Delete(gartetixElement.Id);
                    gartetixElement = doc.Create.NewFamilyInstance(localStartFace, ductLine.GetEndPoint(0), XDir, gartetixSymbol);
                }
                // The symbol is compared by id, so only a real type change triggers a
                // reassignment.
                if (gartetixElement.Symbol.Id.IntegerValue != gartetixSymbol.Id.IntegerValue)
                {
                    gartetixElement.Symbol = gartetixSymbol;
                }
                // The distance is in Revit internal units (feet), so offsets of 0.001 ft or less
                // are ignored. For example, 0.0005 leaves the marker in place and 0.01 moves it
                // onto end point 1. The move applies to kept and recreated markers alike.
                if (ductLine.GetEndPoint(1).DistanceTo((gartetixElement.Location as LocationPoint).Point) > 0.001)
                {
                    ElementTransformUtils.MoveElement(doc, gartetixElement.Id, ductLine.GetEndPoint(1) - (gartetixElement.Location as LocationPoint).Point);
                }

            }
            else
            {
                // A duct with no marker gets a new one on the found face, placed at end point 0.
                gartetixElement = doc.Create.NewFamilyInstance(localStartFace, ductLine.GetEndPoint(0), XDir, gartetixSymbol);
            }

            // The work plane flip is set on every call, but written only when not already flipped.
            if (!gartetixElement.IsWorkPlaneFlipped)
            {
                gartetixElement.IsWorkPlaneFlipped = true;
            }

            // Size values come from the connector and the line in internal units and are written
            // to the localized parameter names.
            gartetixElement.InsertValueToParameter(width, startConnector.Width);
            gartetixElement.InsertValueToParameter(height, startConnector.Height);
            gartetixElement.InsertValueToParameter(length, ductLine.Length);

            // Color it
            ColorGartetixElement(gartetixElement, doc);
        }

        /// <summary>
        /// Copies the line color, pattern and weight of the host duct's system type into this
        /// element's overrides in the active view. It returns early with no change when there is no
        /// host, no system, or no readable system type.
        /// </summary>
        private static void ColorGartetixElement(FamilyInstance gartetixElement, Document doc)
        {
            if (gartetixElement.Host == null)
            {
                return;
            }
            MEPSystem mepSystem = (gartetixElement.Host as Duct).MEPSystem;
            if (mepSystem == null)
            {
                return;
            }

            ElementId typeId = mepSystem.GetTypeId();
            if (typeId == ElementId.InvalidElementId)
            {
                return;
            }

            if (!(doc.GetElement(typeId) is MEPSystemType mepSystemType))
            {
                return;
            }

            Autodesk.Revit.DB.Color systemColor = mepSystemType.LineColor;
            ElementId systemPattern = mepSystemType.LinePatternId;
            int systemWeight = mepSystemType.LineWeight;

            OverrideGraphicSettings overrideGraphicSettings = doc.ActiveView.GetElementOverrides(gartetixElement.Id);
            bool changed = false;
            // An invalid color means no color override is set yet, which counts as a difference.
            if (!overrideGraphicSettings.ProjectionLineColor.IsValid || (overrideGraphicSettings.ProjectionLineColor.Blue != systemColor.Blue || overrideGraphicSettings.ProjectionLineColor.Green != systemColor.Green || overrideGraphicSettings.ProjectionLineColor.Red != systemColor.Red))
            {
                changed = true;
                overrideGraphicSettings.SetProjectionLineColor(systemColor);
            }
            if (overrideGraphicSettings.ProjectionLinePatternId.IntegerValue != systemPattern.IntegerValue)
            {
                changed = true;
                overrideGraphicSettings.SetProjectionLinePatternId(systemPattern);
            }
            if (overrideGraphicSettings.ProjectionLineWeight != systemWeight)
            {
                changed = true;
                overrideGraphicSettings.SetProjectionLineWeight(systemWeight);
            }
            // Overrides are written only when something differs, so recoloring already matching
            // markers leaves the view untouched.
            if (changed)
            {
                doc.ActiveView.SetElementOverrides(gartetixElement.Id, overrideGraphicSettings);
            }
        }

        private static bool CheckGartetixSymbols(Document doc, string familyName)
        {
            // True when the marker family has at least one loaded symbol in the document.
            return new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfType<FamilySymbol>().Where(a => a.Family.Name == familyName).Count() > 0;
        }
        #endregion

        #region SolveRiaUpdater

        /// <summary>
        /// The ids are static, so every instance shares the values from the most recent
        /// construction; the fixed GUID keeps the UpdaterId the same for a given add-in id.
        /// </summary>
        public class SolveRiaUpdater : IUpdater
        {
            private static AddInId m_appId;
            private static UpdaterId m_updaterId;
            public SolveRiaUpdater(AddInId id)
            {
                m_appId = id;
                m_updaterId = new UpdaterId(m_appId, new Guid("8C1266BF-0A19-4893-A9FF-F342FA18D530"));
            }

            public void Execute(UpdaterData data)
            {
                // Any exception ends the update silently, and changes already made in this run
                // stay in Revit's transaction.
                try
                {
                    // With the app disabled, all triggered changes are ignored, including
                    // deletions.
                    if (Properties.Settings.Default.AppEnable)
                    {
                        Document doc = data.GetDocument();
                        List<ElementId> elementIds = new List<ElementId>();
                        elementIds.AddRange(data.GetAddedElementIds());
                        elementIds.AddRange(data.GetModifiedElementIds());
                        List<ElementId> deletedIds = data.GetDeletedElementIds().ToList();

                        // Only ducts whose first End connector is rectangular pass, and then only
                        // those whose lowercased name contains the keyword.
                        List<Duct> addedOrModifiedDucts = elementIds.Select(doc.GetElement).OfType<Duct>().Where(a =>
                        {
                            Connector startConnector = a.ConnectorManager.Connectors.OfType<Connector>().Where(b => b.ConnectorType == ConnectorType.End).FirstOrDefault();
                            if (startConnector == null)
                            {
                                return false;
                            }
                            return startConnector.Shape == ConnectorProfileType.Rectangular;
                        }).ToList();
                        addedOrModifiedDucts = addedOrModifiedDucts.Where(a => a.Name.ToLower().Contains(ductTypeName)).ToList();
                        // These are changed markers that are checked and refitted below,
                        // separately from the duct pass.
                        List<FamilyInstance> addedOrModifiedGartetixElements = elementIds.Select(doc.GetElement).OfType<FamilyInstance>().Where(a => a.Symbol.Family.Name == familyName).ToList();

                        try
                        {
                            // If no curve element changed, FirstOrDefault gives null and the
                            // exception is swallowed, so RevitVersion keeps its earlier value.
                            RevitVersion = elementIds.Select(doc.GetElement).OfType<CurveElement>().FirstOrDefault().SketchPlane.Document.Application.VersionNumber;
                        }
                        catch
                        { }
                        // Marker colors come from system types, so a changed type re-queues every
                        // marker in the active view for the next idle coloring.
                        if (elementIds.Select(doc.GetElement).OfType<MEPSystemType>().ToList().Count > 0)
                        {
                            // Color all again!
                            try
                            {
                                gartetixElementsEditColor = new FilteredElementCollector(doc, doc.ActiveView.Id).OfClass(typeof(FamilyInstance)).OfType<FamilyInstance>().Where(a => a.Symbol.Family.Name == familyName).ToList();
                            }
                            catch
                            { }
                        }

                        // Nothing relevant changed, so the document is left alone.
                        if (addedOrModifiedDucts.Count == 0 && addedOrModifiedGartetixElements.Count == 0 && deletedIds.Count == 0)
                        {
                            return;
                        }

                        if (!CheckGartetixSymbols(doc, familyName))
                        {
                            return;
                        }
                        // Symbols are activated before any marker is placed, because
                        // NewFamilyInstance needs an active symbol.
                        List<FamilySymbol> gartetixSymbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfType<FamilySymbol>().Where(a => a.Family.Name == familyName).ToList();
                        foreach (FamilySymbol familySymbol in gartetixSymbols)
                        {
                            if (!familySymbol.IsActive)
                            {
                                familySymbol.Activate();
                            }
                        }

                        // Changed markers are deleted when they no longer qualify; otherwise they
                        // are refitted to their own host duct.
                        foreach (FamilyInstance familyInstance in addedOrModifiedGartetixElements)
                        {
                            if (DeleteFamily(familyInstance, doc, gartetixSymbols, out Duct hostDuct, out FamilySymbol gartetixSymbol))
                            {
                                continue;
                            }
                            CreateOrEditGartetixFamily(hostDuct, familyInstance, doc, gartetixSymbol);

                        }

                        // Every marker in the document is then checked, not only changed ones, so
                        // markers on ducts that no longer qualify are removed too.
                        List<FamilyInstance> allGartetixElements = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).OfType<FamilyInstance>().Where(a => a.Symbol.Family.Name == familyName).ToList();
                        foreach (FamilyInstance gartetixElement in allGartetixElements)
                        {
                            DeleteFamily(gartetixElement, doc, gartetixSymbols, out _, out _);
                        }
                        // Update new ducts
                        if (addedOrModifiedDucts.Count > 0)
                        {
                            // Collected again after the deletions above, so this list starts from
                            // markers still present.
                            List<FamilyInstance> remainingGartetixElements = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).OfType<FamilyInstance>().Where(a => a.Symbol.Family.Name == familyName).ToList();
                            // Enumerable.Reverse buffers its source, so RemoveAll inside the loop
                            // does not break the iteration.
                            foreach (FamilyInstance gartetixElement in remainingGartetixElements.Reverse<FamilyInstance>())
                            {
                                if (DeleteFamily(gartetixElement, doc, gartetixSymbols, out _, out _))
                                {
                                    remainingGartetixElements.RemoveAll(a => a.IsValidObject && gartetixElement.IsValidObject && a.Id.IntegerValue == gartetixElement.Id.IntegerValue);
                                }
                            }
                            foreach (Duct duct in addedOrModifiedDucts)
                            {
                                // An existing marker on this duct is reused. Null here makes
                                // CreateOrEditGartetixFamily create a new one.
                                FamilyInstance gartetixElement = remainingGartetixElements.FirstOrDefault(a => a.IsValidObject && a.Host != null && a.Host.Id.IntegerValue == duct.Id.IntegerValue);
                                // The symbol is picked by the same name containment as in
                                // DeleteFamily. Without a match, the duct gets no marker.
                                FamilySymbol gartetixSymbol = gartetixSymbols.FirstOrDefault(a => duct.Name.ToLower().Contains(a.Name.ToLower()));
                                if (gartetixSymbol != null)
                                {
                                    CreateOrEditGartetixFamily(duct, gartetixElement, doc, gartetixSymbol);
                                }
                            }
                        }
                    }
                }

                catch (Exception)
                {
                }
            }

            public string GetAdditionalInformation()
            {
                return "SolveRiaUpdater";
            }

            public ChangePriority GetChangePriority()
            {
                // Memo is the change priority reported to Revit for this updater.
                return ChangePriority.Memo;
            }

            public UpdaterId GetUpdaterId()
            {
                // Returns the static id set by the latest constructor call.
                return m_updaterId;
            }

            public string GetUpdaterName()
            {
                return "SolveRiaUpdater";
            }
        }
        #endregion
    }
}
