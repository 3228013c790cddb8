/*
 * Opens the settings dialog over the Revit main window. When the project had no schedule whose
 * name contains "gartetix" before the dialog opened, it searches again afterwards and closes any
 * open view showing such a schedule. The first search runs before the dialog, so only a schedule
 * added while the dialog was open is acted on. Errors in that second step are ignored, and the
 * method then returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SolveRia.Properties;
using System.Diagnostics;
using System.Linq;
using System.Windows.Interop;

namespace SolveRia
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSettings : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var view = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document)
                .OfClass(typeof(View))
                .OfType<ViewSchedule>()
                .FirstOrDefault(a => a.Name.ToLower().Contains("gartetix"));

            var form = new Settings(commandData.Application.ActiveUIDocument.Document);
            var interopHelper = new WindowInteropHelper(form);
            // Makes the Revit main window the owner, so the modal dialog stays above it.
            interopHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;

            form.ShowDialog();

            if (view is null)
            {
                try
                {
                    view = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document)
                    .OfClass(typeof(View))
                    .OfType<ViewSchedule>()
                    .FirstOrDefault(a => a.Name.ToLower().Contains("gartetix"));

                    if (view is not null && view.Id != ElementId.InvalidElementId)
                    {
                        // Walks the open views, closes the first one that shows the schedule, then
                        // stops.
                        foreach (var ui in commandData.Application.ActiveUIDocument.GetOpenUIViews())
                        {
                            if (ui.ViewId == view.Id)
                            {
                                ui.Close();
                                break;
                            }
                        }
                    }
                }
                catch
                {

                }
            }

            return Result.Succeeded;
        }
    }
}
