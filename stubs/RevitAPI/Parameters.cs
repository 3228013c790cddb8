// Stand-in for Revit's API (Autodesk.Revit.DB): parameters, shared parameter files, definitions
// and parameter bindings, kept in memory and in a tab-separated text file. Not Revit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106,
        CURVE_ELEM_LENGTH = -1004005,
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_DATA,
        PG_TEXT,
    }

    public enum ParameterType
    {
        Invalid,
        Text,
        Integer,
        Number,
        Length,
        YesNo,
    }

    public class Parameter
    {
        private object value;

        internal Parameter(Element element, string name, StorageType storageType, BuiltInParameter builtInParameter, bool isReadOnly)
        {
            Element = element;
            Name = name;
            StorageType = storageType;
            BuiltInParameter = builtInParameter;
            IsReadOnly = isReadOnly;
            value = storageType == StorageType.Integer ? 0 : storageType == StorageType.Double ? 0.0 : storageType == StorageType.ElementId ? ElementId.InvalidElementId : (object)null;
        }

        public Element Element { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; }
        internal string Name { get; }
        internal BuiltInParameter BuiltInParameter { get; }

        public int AsInteger() => value is int i ? i : 0;

        public double AsDouble() => value is double d ? d : 0;

        public string AsString() => value as string;

        public ElementId AsElementId() => value as ElementId ?? ElementId.InvalidElementId;

        public bool Set(int value) => Write(StorageType.Integer, value);

        public bool Set(double value) => Write(StorageType.Double, value);

        public bool Set(string value) => Write(StorageType.String, value);

        public bool Set(ElementId value) => Write(StorageType.ElementId, value);

        /// <summary>Parses the text for the parameter's storage type; text that does not parse gives false.</summary>
        public bool SetValueString(string valueString)
        {
            switch (StorageType)
            {
                case StorageType.Integer:
                    return int.TryParse(valueString, out int i) && Set(i);
                case StorageType.Double:
                    return double.TryParse(valueString, out double d) && Set(d);
                case StorageType.ElementId:
                    return int.TryParse(valueString, out int id) && Set(new ElementId(id));
                case StorageType.String:
                    return Set(valueString);
                default:
                    return false;
            }
        }

        /// <summary>As in Revit, a value is written only inside a transaction, and only for its storage type.</summary>
        private bool Write(StorageType type, object newValue)
        {
            if (IsReadOnly)
                throw new InvalidOperationException("The parameter is read-only.");
            if (Element.Document == null || !Element.Document.IsModifiable)
                throw new InvalidOperationException("The document is modified outside a transaction.");
            if (type != StorageType)
                return false;
            value = newValue;
            return true;
        }
    }

    public abstract class Definition
    {
        public string Name { get; internal set; }
        public ParameterType ParameterType { get; internal set; }
    }

    public class ExternalDefinition : Definition
    {
        public Guid GUID { get; internal set; }
    }

    public class InternalDefinition : Definition
    {
        public bool VariesAcrossGroups { get; private set; }

        /// <summary>
        /// The document is ignored and no transaction is needed here. In Revit, this change must be
        /// made inside a transaction.
        /// </summary>
        public void SetAllowVaryBetweenGroups(Document document, bool allowVaryBetweenGroups) => VariesAcrossGroups = allowVaryBetweenGroups;
    }

    public class ExternalDefinitionCreationOptions
    {
        /// <summary>
        /// Keeps only the name and type. Revit's options also carry a settable GUID, a description
        /// and visibility flags.
        /// </summary>
        public ExternalDefinitionCreationOptions(string name, ParameterType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public ParameterType Type { get; }
    }

    /// <summary>
    /// A shared parameter file: a line "GROUP id name" for each group and a line
    /// "PARAM guid name type groupId" for each parameter, tab-separated.
    /// </summary>
    public class DefinitionFile
    {
        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
            var groupIds = new Dictionary<string, DefinitionGroup>();
            foreach (var fields in File.ReadAllLines(filename).Select(line => line.Split('\t')))
            {
                if (fields[0] == "GROUP" && fields.Length >= 3)
                    groupIds[fields[1]] = Groups.Add(fields[2]);
                else if (fields[0] == "PARAM" && fields.Length >= 5 && groupIds.TryGetValue(fields[4], out var group))
                    group.Definitions.Add(new Guid(fields[1]), fields[2], (ParameterType)Enum.Parse(typeof(ParameterType), fields[3]));
            }
        }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        /// <summary>
        /// Writes this stub's own compact format, numbering the groups from 1 in list order.
        /// Revit's shared parameter file has header lines and more columns for each parameter.
        /// </summary>
        internal void Write()
        {
            var groups = Groups.ToList();
            var lines = groups.Select((g, i) => "GROUP\t" + (i + 1) + "\t" + g.Name).ToList();
            lines.AddRange(groups.SelectMany((g, i) => g.Definitions.Cast<ExternalDefinition>()
                .Select(d => string.Join("\t", "PARAM", d.GUID, d.Name, d.ParameterType, i + 1))));
            File.WriteAllLines(Filename, lines);
        }
    }

    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        private readonly DefinitionFile file;
        private readonly List<DefinitionGroup> groups = new List<DefinitionGroup>();

        internal DefinitionGroups(DefinitionFile file)
        {
            this.file = file;
        }

        public DefinitionGroup this[string name] => groups.FirstOrDefault(g => g.Name == name);

        public DefinitionGroup Create(string name)
        {
            var group = this[name] ?? Add(name);
            file.Write();
            return group;
        }

        internal DefinitionGroup Add(string name)
        {
            var group = new DefinitionGroup(file, name);
            groups.Add(group);
            return group;
        }

        public IEnumerator<DefinitionGroup> GetEnumerator() => groups.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, string name)
        {
            Name = name;
            Definitions = new Definitions(file);
        }

        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public class Definitions : IEnumerable<Definition>
    {
        private readonly DefinitionFile file;
        private readonly List<Definition> definitions = new List<Definition>();

        internal Definitions(DefinitionFile file)
        {
            this.file = file;
        }

        public Definition this[string name] => definitions.FirstOrDefault(d => d.Name == name);

        /// <summary>The new definition gets a new GUID and is written to the file at once.</summary>
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (this[options.Name] != null)
                throw new ArgumentException("The group already has a definition named " + options.Name);
            var definition = Add(Guid.NewGuid(), options.Name, options.Type);
            file.Write();
            return definition;
        }

        internal Definition Add(Guid guid, string name, ParameterType type)
        {
            var definition = new ExternalDefinition { GUID = guid, Name = name, ParameterType = type };
            definitions.Add(definition);
            return definition;
        }

        public IEnumerator<Definition> GetEnumerator() => definitions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SharedParameterElement : Element
    {
        private InternalDefinition definition;

        public Guid GuidValue { get; private set; }

        /// <summary>
        /// Unlike Revit, no transaction is checked when the element is added.
        /// </summary>
        public static SharedParameterElement Create(Document document, ExternalDefinition sharedParameterDefinition) =>
            document.AddElement(new SharedParameterElement
            {
                GuidValue = sharedParameterDefinition.GUID,
                Name = sharedParameterDefinition.Name,
                definition = new InternalDefinition { Name = sharedParameterDefinition.Name, ParameterType = sharedParameterDefinition.ParameterType },
            });

        public InternalDefinition GetDefinition() => definition;
    }

    public abstract class Binding
    {
    }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories)
        {
            Categories = categories;
        }

        public CategorySet Categories { get; set; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories)
        {
        }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding(CategorySet categories) : base(categories)
        {
        }
    }

    /// <summary>Definitions are told apart by name.</summary>
    public class BindingMap
    {
        private readonly Document document;
        private readonly List<KeyValuePair<Definition, Binding>> bindings = new List<KeyValuePair<Definition, Binding>>();

        internal BindingMap(Document document)
        {
            this.document = document;
        }

        public int Size => bindings.Count;

        public bool Contains(Definition key) => IndexOf(key) >= 0;

        public Binding get_Item(Definition key)
        {
            int index = IndexOf(key);
            return index < 0 ? null : bindings[index].Value;
        }

        /// <summary>
        /// A definition already bound gives false. An external definition is bound through a new
        /// SharedParameterElement, and gives false when the document has one with its GUID.
        /// </summary>
        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            // Revit needs an open transaction to bind a parameter. This stub checks for none.
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (Contains(key))
                return false;
            if (key is ExternalDefinition external)
            {
                if (new FilteredElementCollector(document).OfType<SharedParameterElement>().Any(e => e.GuidValue == external.GUID))
                    return false;
                key = SharedParameterElement.Create(document, external).GetDefinition();
            }
            bindings.Add(new KeyValuePair<Definition, Binding>(key, item));
            return true;
        }

        /// <summary>
        /// No transaction is checked here either, unlike Revit.
        /// </summary>
        public bool ReInsert(Definition key, Binding item)
        {
            int index = IndexOf(key);
            if (index < 0)
                return false;
            bindings[index] = new KeyValuePair<Definition, Binding>(bindings[index].Key, item);
            return true;
        }

        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(bindings.ToList());

        private int IndexOf(Definition key) => bindings.FindIndex(b => b.Key.Name == key.Name);
    }

    public class DefinitionBindingMapIterator
    {
        private readonly List<KeyValuePair<Definition, Binding>> items;
        private int index = -1;

        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> items)
        {
            this.items = items;
        }

        public Definition Key => items[index].Key;
        public Binding Current => items[index].Value;

        public void Reset() => index = -1;

        public bool MoveNext() => ++index < items.Count;
    }
}
