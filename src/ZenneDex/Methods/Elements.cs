/*
 * Extension helpers that build an ElementId from an int and look up an Element in a given
 * Document, by int or by ElementId; the int overload converts first, then delegates.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;

namespace ZenneDex.Methods
{
    public static class Elements
    {
        public static ElementId GetElementId(this int elementId)
        {
            return new ElementId(elementId);
        }

        public static Element GetElement(this int elementId, Document doc)
        {
            return doc.GetElement(elementId.GetElementId());
        }

        public static Element GetElement(this ElementId elementId, Document doc)
        {
            return doc.GetElement(elementId);
        }
    }
}
