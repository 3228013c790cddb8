using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Xunit;
using ZenneDex.Methods;

namespace ZenneDex.Tests
{
    public class ParametersTests
    {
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
                Assert.False(element.InsertValueToParameter("Height", 2.5));
                t.Commit();
            }
            Assert.Equal(2.5, width.AsDouble());
        }
    }
}
