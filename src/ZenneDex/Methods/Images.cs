/*
 * WPF and Revit UI helpers: converting a GDI+ Bitmap into a square WPF BitmapSource of a given
 * size, and getting or creating a ribbon panel on a named tab, creating the tab first when needed.
 */
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;
using System.Linq;
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ZenneDex.Methods
{
    public static class Images
    {
        /// <summary>
        /// The HBITMAP from GetHbitmap is deleted once the BitmapSource holds its copy.
        /// </summary>
        public static BitmapSource Bitmap2BitmapSource(Bitmap bitmap, int size)
        {
            var hBitmap = bitmap.GetHbitmap();
            try
            {
                // FromWidthAndHeight scales the image to size by size pixels whatever the bitmap's
                // aspect ratio.
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                             IntPtr.Zero,
                             Int32Rect.Empty,
                             BitmapSizeOptions.FromWidthAndHeight(size, size));
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static RibbonPanel GetPanel(UIControlledApplication a, string tabName, string panelName)
        {
            try
            {
                // Creating a tab that already exists throws, so the exception is ignored and the
                // existing tab is used.
                a.CreateRibbonTab(tabName);
            }
            catch
            {
            }
            var currentPanel = a.GetRibbonPanels(tabName).FirstOrDefault(ab => ab.Name == panelName);
            if (currentPanel != null)
            {
                return currentPanel;
            }
            else
            {
                try
                {
                    // If creation fails, currentPanel stays null and null is returned to the
                    // caller.
                    currentPanel = a.CreateRibbonPanel(tabName, panelName);
                }
                catch
                {
                }

                return currentPanel;
            }

        }


    }
}
