// Stand-in for Revit's API (Autodesk.Revit.ApplicationServices, .Creation and .Attributes): the
// application with its open documents and shared parameter file, and the creation methods this
// project calls. Not Revit.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType
    {
        Unknown = -1,
        English_USA = 0,
        Spanish = 5,
        Czech = 13,
    }

    public class Application
    {
        public string VersionNumber { get; set; } = "";
        public string SharedParametersFilename { get; set; } = "";
        public Creation.Application Create { get; } = new Creation.Application();

        /// <summary>The documents opened in this application, the last opened last.</summary>
        internal List<Document> Documents { get; } = new List<Document>();

        /// <summary>Null when no shared parameter file is set or the file does not exist.</summary>
        public DefinitionFile OpenSharedParameterFile() =>
            File.Exists(SharedParametersFilename) ? new DefinitionFile(SharedParametersFilename) : null;

        /// <summary>The stand-in does not read a project file's content: the document opens empty.</summary>
        public Document OpenDocumentFile(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("The project file does not exist.", fileName);
            return new Document(this, fileName);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);

        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
    }

    public class Document
    {
        private readonly DB.Document document;

        internal Document(DB.Document document)
        {
            this.document = document;
        }

        /// <summary>Places an instance of an active symbol at the location, hosted on the face's element.</summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            if (!symbol.IsActive)
                throw new InvalidOperationException("The family symbol is not active.");
            return document.AddElement(new FamilyInstance
            {
                Name = symbol.Name,
                Category = symbol.Category,
                Symbol = symbol,
                Host = document.GetElement(face.Reference.ElementId),
                HostFace = face.Reference,
                Location = new LocationPoint { Point = location },
            });
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual = 1,
        ReadOnly = 2,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}
