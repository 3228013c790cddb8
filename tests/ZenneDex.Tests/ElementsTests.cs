using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using ZenneDex.Methods;

namespace ZenneDex.Tests
{
    public class ElementsTests
    {
        [Fact]
        public void GetAllOfClass_FindsTheClass_InTheDocument_ByCategoryAndFilter_AndInAView()
        {
            var doc = new Document(new Application());
            var view = doc.AddElement(new View());
            var otherView = doc.AddElement(new View());
            var wall = doc.AddElement(new FamilyInstance { Category = new Category(BuiltInCategory.OST_Walls, "Walls") });
            var generic = doc.AddElement(new FamilyInstance { Category = new Category(BuiltInCategory.OST_GenericModel, "Generic Models") });
            var detail = doc.AddElement(new FamilyInstance { OwnerViewId = otherView.Id });
            doc.AddElement(new Family { Category = new Category(BuiltInCategory.OST_Walls, "Walls") });

            // Elements come back in the order they were added; the Family is left out although it
            // has the Walls category, because only FamilyInstance elements are asked for.
            Assert.Equal(new[] { wall, generic, detail }, doc.GetAllOfClass<FamilyInstance>());
            Assert.Equal(new[] { wall }, doc.GetAllOfClass<FamilyInstance>(BuiltInCategory.OST_Walls, new ElementClassFilter(typeof(Element))));
            // A wall is not a View, so an empty result shows the filter is applied on top of the
            // category, not instead of it.
            Assert.Empty(doc.GetAllOfClass<FamilyInstance>(BuiltInCategory.OST_Walls, new ElementClassFilter(typeof(View))));
            // The detail instance is owned by otherView, so it is dropped; wall and generic have
            // no owner view and are kept.
            Assert.Equal(new[] { wall, generic }, doc.GetAllOfClass<FamilyInstance>(view.Id));
        }

        [Fact]
        public void ElementLookups_FindByIdOrNumber_GiveTheUIDocument_AndAFamilysSymbols()
        {
            var doc = new Document(new Application());
            var family = doc.AddElement(new Family());
            var other = doc.AddElement(new Family());
            var first = doc.AddElement(new FamilySymbol { Family = family });
            doc.AddElement(new FamilySymbol { Family = other });
            var second = doc.AddElement(new FamilySymbol { Family = family });

            Assert.Equal(first.Id, first.Id.IntegerValue.GetElementId());
            Assert.Same(first, first.Id.IntegerValue.GetElement(doc));
            Assert.Same(second, second.Id.GetElement(doc));
            Assert.Same(doc, doc.GetUIDocument().Document);
            // Only the symbols of this family come back, in document order, and the symbol of the
            // other family in between is skipped.
            Assert.Equal(new[] { first, second }, family.GetSymbolsFromFamily());
        }

        [Fact]
        public void GetPanel_CreatesTheTabAndPanel_ThenReturnsTheSamePanel()
        {
            var app = new UIControlledApplication(new AddInId(Guid.NewGuid()));
            var panel = Images.GetPanel(app, "Tab", "Panel");
            Assert.Equal("Panel", panel.Name);
            Assert.Same(panel, Images.GetPanel(app, "Tab", "Panel"));
            Assert.Single(app.GetRibbonPanels("Tab"));
        }
    }
}
