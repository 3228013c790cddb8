using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Xunit;
using ZenneDex.Methods;

namespace ZenneDex.Tests
{
    public class ParametersTests
    {
        private static readonly Category Walls = new Category(BuiltInCategory.OST_Walls, "Walls");
        private static readonly Category Generic = new Category(BuiltInCategory.OST_GenericModel, "Generic Models");
        /// <summary>
        /// Built with false as third argument, this category is expected to be left out of every
        /// binding below, while Walls in the same set is kept.
        /// </summary>
        private static readonly Category NotBindable = new Category(BuiltInCategory.OST_DuctCurves, "Ducts", false);

        private static CategorySet Categories(params Category[] categories)
        {
            var set = new CategorySet();
            foreach (var category in categories)
                set.Insert(category);
            return set;
        }

        /// <summary>
        /// Walks the binding map with its forward iterator and keys each binding by its definition
        /// name; a repeated name would make Add throw.
        /// </summary>
        private static Dictionary<string, Binding> Bindings(Document doc)
        {
            var bindings = new Dictionary<string, Binding>();
            var iterator = doc.ParameterBindings.ForwardIterator();
            while (iterator.MoveNext())
                bindings.Add(iterator.Key.Name, iterator.Current);
            return bindings;
        }

        [Fact]
        public void InsertValueToParameter_WritesADoubleFoundByName_AndRefusesAMissingParameter()
        {
            var doc = new Document(new Application());
            var element = doc.AddElement(new Element());
            var width = element.AddParameter("Width", StorageType.Double);
            using (var t = new Transaction(doc, "test"))
            {
                t.Start();
                Assert.True(element.InsertValueToParameter("Width", 2.5));
                // A parameter name the element does not have gives false and writes nothing.
                Assert.False(element.InsertValueToParameter("Height", 2.5));
                t.Commit();
            }
            Assert.Equal(2.5, width.AsDouble());
        }

        [Fact]
        public void InsertValueToParameter_WritesEachStorageType_ByNameOrBuiltInParameter_AndNotAnEqualValue()
        {
            var doc = new Document(new Application());
            var element = doc.AddElement(new Element());
            var count = element.AddParameter("Count", StorageType.Integer);
            var comments = element.AddParameter("Comments", StorageType.String, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            var level = element.AddParameter("Level", StorageType.ElementId);
            using (var t = new Transaction(doc, "test"))
            {
                t.Start();
                Assert.True(element.InsertValueToParameter("Count", 3));
                Assert.True(element.InsertValueToParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "note"));
                Assert.True(element.InsertValueToParameter("Level", new ElementId(7)));
                t.Commit();
            }
            Assert.Equal(3, count.AsInteger());
            Assert.Equal("note", comments.AsString());
            Assert.Equal(7, level.AsElementId().IntegerValue);
            // Outside a transaction a write throws, so true here means nothing was written.
            Assert.True(element.InsertValueToParameter("Count", 3));
            Assert.True(element.InsertValueToParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "note"));
            Assert.True(element.InsertValueToParameter("Level", new ElementId(7)));
            // Here the value differs, so a write is tried, throws outside the transaction and
            // comes back as false.
            Assert.False(element.InsertValueToParameter("Count", 4));
        }

        [Fact]
        public void InsertValueToParameter_LeavesADoubleThatIsEqualOrWithinTheTolerance()
        {
            var doc = new Document(new Application());
            var element = doc.AddElement(new Element());
            var width = element.AddParameter("Width", StorageType.Double);
            // A fresh double parameter holds 0.0, so writing 0.0 is skipped as equal and succeeds
            // even without a transaction.
            Assert.True(element.InsertValueToParameter("Width", 0.0));
            using (var t = new Transaction(doc, "test"))
            {
                t.Start();
                element.InsertValueToParameter("Width", 2.0);
                // 2.005 differs from 2.0 by 0.005, within the 0.01 tolerance, so it counts as done
                // and the stored value stays 2.0.
                Assert.True(element.InsertValueToParameter("Width", 2.005, tolerance: 0.01));
                Assert.Equal(2.0, width.AsDouble());
                // 2.5 differs by 0.5, beyond the tolerance, so it is written.
                Assert.True(element.InsertValueToParameter("Width", 2.5, tolerance: 0.01));
                t.Commit();
            }
            Assert.Equal(2.5, width.AsDouble());
        }

        [Fact]
        public void InsertValueToParameter_ConvertsThroughText_AndRefusesAReadOnlyParameter()
        {
            var doc = new Document(new Application());
            var element = doc.AddElement(new Element());
            var length = element.AddParameter("Length", StorageType.Double);
            var area = element.AddParameter("Area", StorageType.Double, isReadOnly: true);
            using (var t = new Transaction(doc, "test"))
            {
                t.Start();
                // The integer 12 goes to a double parameter through its text form and is stored as
                // 12.0.
                Assert.True(element.InsertValueToParameter("Length", 12, convert: true));
                // Area holds 0.0 already, yet this gives false, so the read-only check comes
                // before the equality check that gave true above.
                Assert.False(element.InsertValueToParameter("Area", 0.0));
                t.Commit();
            }
            Assert.Equal(12.0, length.AsDouble());
            Assert.Equal(0.0, area.AsDouble());
        }

        /// <summary>
        /// GetTempFileName creates an empty file, which is filled with group First holding A and B
        /// and group Second holding C; the name is then switched to "old.txt" so tests can see it
        /// restored.
        /// </summary>
        private static Application AppWithSharedParameterFile(out string file)
        {
            var app = new Application { SharedParametersFilename = Path.GetTempFileName() };
            file = app.SharedParametersFilename;
            var groups = app.OpenSharedParameterFile().Groups;
            var first = groups.Create("First").Definitions;
            first.Create(new ExternalDefinitionCreationOptions("A", ParameterType.Text));
            first.Create(new ExternalDefinitionCreationOptions("B", ParameterType.Length));
            groups.Create("Second").Definitions.Create(new ExternalDefinitionCreationOptions("C", ParameterType.Text));
            app.SharedParametersFilename = "old.txt";
            return app;
        }

        [Fact]
        public void CreateProjectParametersFromTextFile_BindsTheFirstGroupToTheActiveDocument_AndReportsAFailedInsert()
        {
            var app = AppWithSharedParameterFile(out var file);
            var older = new Document(app);
            var doc = new Document(app);
            // Two documents share the app; the bindings land only in doc, opened last, and
            // NotBindable is dropped from the categories.
            Assert.True(Parameters.CreateProjectParametersFromTextFile(app, file, Categories(Walls, NotBindable), BuiltInParameterGroup.PG_DATA));
            var bindings = Bindings(doc);
            // Only the definitions of the first group are bound; C in Second is not.
            Assert.Equal(new[] { "A", "B" }, bindings.Keys);
            Assert.All(bindings.Values, b => Assert.Equal(new[] { Walls }, Assert.IsType<InstanceBinding>(b).Categories));
            Assert.Equal(0, older.ParameterBindings.Size);
            Assert.Equal("old.txt", app.SharedParametersFilename);
            // A and B are bound already, so inserting them again fails and the call reports false.
            Assert.False(Parameters.CreateProjectParametersFromTextFile(app, file, Categories(Walls), BuiltInParameterGroup.PG_DATA));
        }

        [Fact]
        public void CreateProjectParametersFromTextFile_WithAName_BindsOnlyThatDefinition_AndReportsANameOutsideTheFirstGroup()
        {
            var app = AppWithSharedParameterFile(out var file);
            var doc = new Document(app);
            // With a name, only that definition of the first group is bound.
            Assert.True(Parameters.CreateProjectParametersFromTextFile(app, file, Categories(Walls), BuiltInParameterGroup.PG_DATA, "B"));
            Assert.Equal(new[] { "B" }, Bindings(doc).Keys);
            // C lies in the second group, so it is not found, the call gives false and the
            // bindings stay as they were.
            Assert.False(Parameters.CreateProjectParametersFromTextFile(app, file, Categories(Walls), BuiltInParameterGroup.PG_DATA, "C"));
            Assert.Equal(new[] { "B" }, Bindings(doc).Keys);
            Assert.Equal("old.txt", app.SharedParametersFilename);
        }

        [Fact]
        public void CreateNewProjectParameter_BindsByKind_AndReinsertsANameBoundAlready()
        {
            var app = new Application { SharedParametersFilename = "old.txt" };
            var doc = new Document(app);
            // The last argument picks the binding kind: false binds Mark per type, true binds Note
            // per instance.
            Assert.True(Parameters.CreateNewProjectParameter(app, "Mark", ParameterType.Text, Categories(Walls, NotBindable), BuiltInParameterGroup.PG_DATA, false));
            Assert.True(Parameters.CreateNewProjectParameter(app, "Note", ParameterType.Text, Categories(Walls), BuiltInParameterGroup.PG_DATA, true));
            Assert.Equal(new[] { Walls }, Assert.IsType<TypeBinding>(Bindings(doc)["Mark"]).Categories);
            Assert.IsType<InstanceBinding>(Bindings(doc)["Note"]);
            Assert.Equal("old.txt", app.SharedParametersFilename);

            // Binding Mark again replaces its binding with an instance binding on the new
            // categories, and the document still holds a single shared parameter element named
            // Mark.
            Assert.True(Parameters.CreateNewProjectParameter(app, "Mark", ParameterType.Text, Categories(Generic), BuiltInParameterGroup.PG_DATA, true));
            Assert.Equal(new[] { Generic }, Assert.IsType<InstanceBinding>(Bindings(doc)["Mark"]).Categories);
            Assert.Single(doc.GetAllOfClass<SharedParameterElement>(), e => e.Name == "Mark");
        }

        [Fact]
        public void CreateNewProjectParameter_WithAFixedGuid_TakesItFromAnEarlierParameter_AndSetsVaryBetweenGroups()
        {
            // A fixed GUID given as text, shared by both calls below.
            const string guid = "6F9619FF-8B86-D011-B42D-00C04FC964FF";
            var app = new Application();
            var doc = new Document(app);
            Assert.True(Parameters.CreateNewProjectParameter(app, "Old", ParameterType.Text, Categories(Walls), BuiltInParameterGroup.PG_DATA, true, guid));
            // The GUID belongs to Old already; afterwards one shared parameter element remains,
            // named New, with that GUID, and the last true sets VariesAcrossGroups.
            Assert.True(Parameters.CreateNewProjectParameter(app, "New", ParameterType.Text, Categories(Walls), BuiltInParameterGroup.PG_DATA, true, guid, true));
            var shared = Assert.Single(doc.GetAllOfClass<SharedParameterElement>());
            Assert.Equal("New", shared.Name);
            Assert.Equal(new Guid(guid), shared.GuidValue);
            Assert.True(shared.GetDefinition().VariesAcrossGroups);
        }
    }
}
