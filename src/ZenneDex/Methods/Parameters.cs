/*
 * Creates project parameters in the active Revit document and writes values into element
 * parameters. Both creation methods first keep only the given categories that allow bound
 * parameters, then bind shared parameter definitions to them. They point the application's shared
 * parameter file somewhere else for a while and switch it back.
 * CreateProjectParametersFromTextFile reads definitions from a file the caller supplies.
 * CreateNewProjectParameter either rebinds an existing binding with the same name or writes a new
 * definition into a temporary file, optionally with a chosen GUID. Insert, ReInsert, Set and
 * Delete change the document, which Revit allows only inside an open transaction.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.IO;
using System.Text;

namespace ZenneDex.Methods
{
    public static class Parameters
    {
        /// <summary>
        /// Use this to create new project parameters or to add an existing project parameter you already have to categories. 
        /// The shared parameter file path of the application is switched to the given file and restored afterwards.
        /// </summary>
        /// <param name="textfile">Shared parameter file path</param>
        /// <param name="cats">The categories to be added.</param>
        /// <param name="group">e.g. PG_DATA.</param>
        /// <param name="name">If you have a list of parameters in the Shared Parameter File and you only want to add one of them, then set it. 
        /// If set to null, all parameters in the Shared Parameter File will be added.</param>
        public static bool CreateProjectParametersFromTextFile(Autodesk.Revit.ApplicationServices.Application app,
            string textfile,
            CategorySet cats,
            BuiltInParameterGroup group,
            string name = null)
        {

            // Categories whose AllowsBoundParameters is false are dropped rather than passed to
            // the binding, so a set of three categories with one such member binds to the other
            // two.
            CategorySet realCatSet = new CategorySet();

            foreach (Category cat in cats)
            {
                if (cat.AllowsBoundParameters == true)
                {
                    realCatSet.Insert(cat);
                }
            }

            // The application's own path is kept so it can be put back before the method returns.
            var oldFilePath = app.SharedParametersFilename;

            app.SharedParametersFilename = textfile;

            // Starts true and only ever turns false, so one failed insert among many makes the
            // whole call report false while the successful bindings stay in place.
            bool projectParameterAllDone = true;

            if (name == null)
            {
                // Only the first group of the file is read, and each of its definitions gets its
                // own binding.
                var parameters = app.OpenSharedParameterFile().Groups.FirstOrDefault().Definitions;

                foreach (ExternalDefinition def in parameters)
                {
                    Binding binding = app.Create.NewInstanceBinding(realCatSet);

                    var doc = new UIApplication(app).ActiveUIDocument.Document;

                    // A false result marks the call as not fully done, but the loop goes on with
                    // the remaining definitions.
                    var insertedOrNot = doc.ParameterBindings.Insert(def, binding, group);


                    if (insertedOrNot == true)
                    {
                        continue;
                    }
                    else
                    {
                        projectParameterAllDone = false;
                    }

                }
            }
            else
            {
                // Only the first group is searched for the name; with no match def is null, nothing
                // is inserted and the method reports false.
                var def = app.OpenSharedParameterFile().Groups.FirstOrDefault().Definitions.FirstOrDefault(a => a.Name == name) as ExternalDefinition;
                Binding binding = app.Create.NewInstanceBinding(realCatSet);
                var doc = new UIApplication(app).ActiveUIDocument.Document;

                var insertedOrNot = def != null && doc.ParameterBindings.Insert(def, binding, group);

                if (insertedOrNot == false)
                {
                    projectParameterAllDone = false;
                }
            }

            // Putting the original path back means later shared-parameter reads see the
            // application's file again.
            app.SharedParametersFilename = oldFilePath;
            return projectParameterAllDone;
        }
        
        /// <summary>
        /// The runtime type of parameterName picks the lookup: a string searches by name and a
        /// BuiltInParameter uses the built-in id. Any other type leaves param null, so the method
        /// returns false. True comes back once a writable parameter is found, whether or not a
        /// write happened. Any exception is swallowed and turned into false.
        /// </summary>
        public static bool InsertValueToParameter(this Element e, dynamic parameterName, dynamic value, bool convert = false, double tolerance = 0)
        {
            try
            {
                Parameter param = null;
                switch(parameterName)
                {
                    case string s:
                        param = e.LookupParameter(s);
                        break;
                    case BuiltInParameter b:
                        param = e.get_Parameter(b);
                        break;
                    default:
                        break;
                }
                if (param != null && !param.IsReadOnly)
                {
                    // Without convert, value is set in internal units, and it is compared first so
                    // that an unchanged value is not written again.
                    if (!convert)
                    {
                        switch (param.StorageType)
                        {
                            case StorageType.None:
                                param.Set(value);
                                break;
                            case StorageType.Integer:
                                if (param.AsInteger() != value)
                                    param.Set(value);
                                break;
                            case StorageType.Double:
                                // With tolerance 0.01 and a stored 2.000, a value of 2.005 differs
                                // by 0.005 and is skipped, while 2.02 differs by 0.02 and is
                                // written.
                                if (tolerance != 0)
                                {
                                    if (Math.Abs(param.AsDouble() - value) > tolerance)
                                        param.Set(value);
                                }
                                else
                                {
                                    if (param.AsDouble() != value)
                                        param.Set(value);
                                }

                                break;
                            case StorageType.String:
                                if (param.AsString() != value)
                                    param.Set(value);
                                break;
                            case StorageType.ElementId:
                                // On this path value has to be an ElementId, and the two ids are
                                // compared by their integer values.
                                int v2 = (value as ElementId).IntegerValue;
                                if (param.AsElementId().IntegerValue != v2)
                                    param.Set(value);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // With convert, the text of value is parsed by SetValueString the way a
                        // user would type it, in the document's display units.
                        param.SetValueString(value.ToString());
                    }
                    return true;
                }

            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Use this to create a project parameter through a temporary shared parameter file.
        /// </summary>
        /// <param name="guid">Optional GUID the new parameter gets.</param>
        /// <param name="setAllow">If true, the parameter is allowed to vary between groups.</param>
        public static bool CreateNewProjectParameter(Autodesk.Revit.ApplicationServices.Application app,
        string name,
        ParameterType type,
        CategorySet cats,
        BuiltInParameterGroup group,
        bool inst,
        string guid = "",
        bool setAllow = false)
        {
            // Set once the temporary file exists, so that whatever happens the application's own
            // file is put back and both temporary files are deleted.
            string oldFilePath = null, tempFilePath = null;
            try
            {
                // The GUID is lowered once so the text written into the file and the later lookups
                // use the same casing.
                guid = guid.ToLower();
                CategorySet realCatSet = new CategorySet();

                foreach (Category cat in cats)
                {
                    // Null entries are skipped here, before the category check.
                    if (cat != null)
                    {
                        if (cat.AllowsBoundParameters == true)
                        {
                            realCatSet.Insert(cat);
                        }
                    }
                }

                // If the document already has a binding with this name, it is replaced and
                // ReInsert's result is returned at once. No temporary file is made in that case,
                // and group, guid and setAllow are not applied.
                var bm = new UIApplication(app).ActiveUIDocument.Document.ParameterBindings;
                var itor = bm.ForwardIterator();
                itor.Reset();
                while (itor.MoveNext())
                {
                    if (itor.Key != null)
                    {
                        if (itor.Key.Name == name)
                        {
                            Definition definition = itor.Key;
                            // Defaults to a type binding and is swapped for an instance binding
                            // when inst is true.
                            Binding b2 = app.Create.NewTypeBinding(realCatSet);
                            if (inst)
                            {
                                b2 = app.Create.NewInstanceBinding(realCatSet);
                            }
                            return bm.ReInsert(definition, b2);
                        }
                    }
                }

                oldFilePath = app.SharedParametersFilename;
                // GetTempFileName creates an empty file at its own path; the ".txt" name is a
                // second, new file, and both are deleted at the end.
                tempFilePath = Path.GetTempFileName();
                var newFilePath = tempFilePath + ".txt";
                using (File.Create(newFilePath)) { }
                // The empty .txt file becomes the application's shared parameter file, so the
                // group and definition created next are written into it.
                app.SharedParametersFilename = newFilePath;



                var doc = new UIApplication(app).ActiveUIDocument.Document;

                ExternalDefinition def = app.OpenSharedParameterFile().Groups.Create("TemporaryDefintionGroup").Definitions.Create(new ExternalDefinitionCreationOptions(name, type)) as ExternalDefinition;

                // For a requested GUID, the generated GUID text in the file is replaced and the
                // definition is read back, so def carries the requested GUID.
                if (guid != "")
                {
                    var tempGuid = def.GUID.ToString();
                    var file = File.ReadAllText(newFilePath).Replace(tempGuid, guid);
                    File.WriteAllText(newFilePath, file, Encoding.Default);
                    def = app.OpenSharedParameterFile().Groups["TemporaryDefintionGroup"].Definitions[def.Name] as ExternalDefinition;
                    try
                    {
                        // A shared parameter already in the document with that GUID is deleted
                        // before binding. Any failure in that step is ignored.
                        var spElem = new FilteredElementCollector(doc)
                     .OfClass(typeof(SharedParameterElement))
                     .OfType<SharedParameterElement>()
                     .FirstOrDefault(a => a.GuidValue.ToString().ToLower() == guid.ToLower());

                        if (spElem != null)
                        {
                            doc.Delete(spElem.Id);
                        }
                    }
                    catch
                    { }

                }

                // The path is restored as soon as the definition has been read, and def can still
                // be bound after that.
                app.SharedParametersFilename = oldFilePath;

                try
                {
                    File.Delete(newFilePath);
                }
                catch
                { }

                Binding binding = app.Create.NewTypeBinding(realCatSet);
                if (inst)
                {
                    binding = app.Create.NewInstanceBinding(realCatSet);
                }

                // This result is what the method returns; the optional step below does not change
                // it.
                bool pbindingOk = doc.ParameterBindings.Insert(def, binding, group);

                if (setAllow)
                {
                    try
                    {
                        // Finds the shared parameter element by name, using the first match. It
                        // then lets that parameter's values differ between instances in different
                        // groups. Errors are ignored.
                        var elem = new FilteredElementCollector(doc)
                               .OfClass(typeof(SharedParameterElement))
                               .FirstOrDefault(j => j.Name == name) as SharedParameterElement;

                            elem.GetDefinition().SetAllowVaryBetweenGroups(doc, true);
                    }
                    catch
                    { }
                }

                return pbindingOk;
            }
            catch
            {
                // Any exception in the steps above ends in false.
                return false;
            }
            finally
            {
                // A set tempFilePath means the application's path was switched, so it is restored
                // here. Both files are then deleted, with errors ignored because the .txt file may
                // already be gone.
                if (tempFilePath != null)
                {
                    app.SharedParametersFilename = oldFilePath;
                    try
                    {
                        File.Delete(tempFilePath + ".txt");
                        File.Delete(tempFilePath);
                    }
                    catch
                    { }
                }
            }
        }
    }
    
}
