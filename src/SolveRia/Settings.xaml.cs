/*
 * Settings dialog for the add-in: Escape closes it without saving, while Enter or the button saves
 * the application settings before closing. Each of the four load buttons calls LoadType with a
 * fixed type name. LoadType opens the first .rvt file in the plugin's Families folder, copies into
 * the project the matching duct types, family types and "gartetix" schedule that the project still
 * lacks, and closes that file unsaved. AppEnable is held false while loading and put back
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

namespace SolveRia
{
    public partial class Settings
    {
        private readonly Document _doc;

        public Settings(Document doc)
        {
            InitializeComponent();
            _doc = doc;

            App.WpfStart(Lang, this);
            // PreviewKeyDown sees the key before any focused control in the window handles it.
            PreviewKeyDown += HandleEsc;
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
                return;
            }

            if (e.Key == Key.Return)
            {
                Properties.Settings.Default.Save();
                Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();
            Close();
        }

        private void LoadType(string typeName)
        {
            // The current AppEnable value is kept so both exits of this method can restore it.
            bool enable = Properties.Settings.Default.AppEnable;
            Properties.Settings.Default.AppEnable = false;

            string path = Path.Combine(@"C:\ProgramData\Autodesk\ApplicationPlugins\SolveRia", "Families");
            if (App.Lang == LanguageType.English_USA)
                path = Path.Combine(path, "ENU");
            else
                path = Path.Combine(path, "ENU");

            // Without the folder nothing is loaded.
            if (!Directory.Exists(path))
            {
                Properties.Settings.Default.AppEnable = enable;
                return;
            }

            foreach (var file in Directory.GetFiles(path))
                if (file.ToLower().EndsWith(".rvt"))
                {
                    // Opened through the Revit application that owns the project document.
                    Document templateDoc = this._doc.Application.OpenDocumentFile(file);

                    List<Duct> elems = new FilteredElementCollector(templateDoc).OfClass(typeof(Duct)).OfType<Duct>().ToList();
                    // A type matches by exact name or by name plus an underscore suffix; with
                    // typeName "X", both "X" and "X_200" match but "X200" does not.
                    elems = elems.Where(a => a.DuctType.Name == typeName || a.DuctType.Name.StartsWith(typeName + "_")).ToList();

                    List<FamilySymbol> elemsFam = new FilteredElementCollector(templateDoc).OfClass(typeof(FamilySymbol)).OfType<FamilySymbol>().Where(a => a.Name == typeName || a.Name.StartsWith(typeName + "_")).ToList();

                    var sc =new FilteredElementCollector(templateDoc).OfClass(typeof(View)).OfType<ViewSchedule>().FirstOrDefault(a => a.Name.ToLower().Contains("gartetix"));

                    CopyPasteOptions options = new CopyPasteOptions();
                    // When a copied element brings a type whose name already exists in the
                    // project, the project's type is used.
                    options.SetDuplicateTypeNamesHandler(new CopyHandler());

                    List<DuctType> elemsdoc = new FilteredElementCollector(this._doc).OfClass(typeof(DuctType)).OfType<DuctType>().Where(a => a.Name == typeName || a.Name.StartsWith(typeName + "_")).ToList();
                    var scdoc = new FilteredElementCollector(_doc).OfClass(typeof(View)).OfType<ViewSchedule>().FirstOrDefault(a => a.Name.ToLower().Contains("gartetix"));
                    // Enumerable.Reverse buffers the list first, so removing items from elems
                    // inside the loop is allowed. Ducts whose type name already exists in the
                    // project are dropped.
                    foreach (Duct duct in elems.AsEnumerable().Reverse())
                    {
                        if (elemsdoc.Select(a => a.Name).Contains(duct.DuctType.Name))
                        {
                            elems.Remove(duct);
                        }
                    }

                    // The schedule is copied only when the project has none whose name contains
                    // "gartetix".
                    if (scdoc != null)
                    {
                        sc = null;
                    }

                    using (Transaction t = new Transaction(_doc, "SolveRia"))
                    {
                        t.Start();

                        foreach (ElementId el in elems.Select(a => a.Id))
                        {
                            // Each duct is copied on its own and the copies are deleted straight
                            // away, so what stays in the project is the type brought in with it.
                            this._doc.Delete(ElementTransformUtils.CopyElements(templateDoc, new List<ElementId>() { el }, this._doc, null, options));
                        }
                        this._doc.Regenerate();

                        List<FamilySymbol> elemsFamDoc = new FilteredElementCollector(this._doc).OfClass(typeof(FamilySymbol)).OfType<FamilySymbol>().Where(a => a.Name == typeName || a.Name.StartsWith(typeName + "_")).ToList();
                        foreach (FamilySymbol symbol in elemsFam.AsEnumerable().Reverse())
                        {
                            // Symbols are compared by family name plus symbol name, so a
                            // same-named type of another family is still copied.
                            if (elemsFamDoc.Select(a => a.Family.Name+"_"+a.Name).Contains(symbol.Family.Name + "_" + symbol.Name))
                            {
                                elemsFam.Remove(symbol);
                            }
                        }

                        List<ElementId> elemsF = elemsFam.Select(a => a.Id).ToList();

                        // The call is skipped when no family type is left to copy.
                        if (elemsF.Count > 0)
                        {
                            ElementTransformUtils.CopyElements(templateDoc, elemsF, this._doc,
                                Autodesk.Revit.DB.Transform.Identity, options);
                        }

                        if (sc != null)
                        {
                            // sc is non-null here only when the template had such a schedule and
                            // the project had none.
                            ElementTransformUtils.CopyElements(templateDoc, new List<ElementId> { sc.Id }, this._doc, null, options).FirstOrDefault();

                            this._doc.Regenerate();
                        }
                        t.Commit();
                    }

                    // The template is closed without saving after the transaction has committed.
                    templateDoc.Close(false);
                    // Only the first .rvt file in the folder is used.
                    break;
                }

            Properties.Settings.Default.AppEnable = enable;
        }
        private void BtnLoad1_Click(object sender, RoutedEventArgs e)
        {
            LoadType("GARTETIX A2 Deco");
        }

        private void BtnLoad2_Click(object sender, RoutedEventArgs e)
        {
            LoadType("GARTETIX Apta, A2 Apta, A1 Apta");
        }

        private void BtnLoad3_Click(object sender, RoutedEventArgs e)
        {
            LoadType("GARTETIX Neto, GARTETIX A2 Neto");
        }

        private void BtnLoad4_Click(object sender, RoutedEventArgs e)
        {
            LoadType("GARTETIX Plus R, GARTETIX A2 Plus");
        }

        /// <summary>
        /// Keeps the project's existing types for every duplicate name.
        /// </summary>
        private class CopyHandler : IDuplicateTypeNamesHandler
        {
            public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
            {
                return DuplicateTypeAction.UseDestinationTypes;
            }
        }
    }
}
