/*
 * Abstract base for SAP GUI elements. TryParse maps a raw scripting object to the matching wrapper
 * class. GetDpiAwareRectangle scales GetRectangle by the DPI of the SAP GUI main window.
 * GetIdentifier builds an XPath identifier from GetXPathToElement, so a subclass that overrides
 * that method changes what gets serialized.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using Activities.Desktop.Enums;
using VALVINOR.Serialization;
using sapfewse;
using VisualProvider;
using VisualProvider.WindowsDesktop;

namespace Activities.Desktop.Core.Sap
{
    [Serializable]
    public abstract class SapGuiElement : UIElement, IDpiAwareVisualElementBounds, IVisualElementBounds, IIdentifiable<SapGuiElement>
    {
        protected SapGuiElement()
        {
        }

        public override bool IsOffScreen => throw new NotImplementedException();

        public override void HoverOn()
        {
        }

        public override bool Exist() => false;

        public override void Scroll(ScrollDirection scrollDirection, double scrollPercent)
        {
            throw new NotImplementedException();
        }

        public Rectangle GetDpiAwareRectangle()
        {
            var rect = GetRectangle();
            // With no recorded SAP GUI process there is no window to measure, so the rectangle is
            // returned unscaled.
            if (SapGuiProvider.SapGuiProcessId is null)
            {
                return rect;
            }
            IntPtr hWnd;
            // The Process object is disposed right after the handle is read, and only the handle
            // value is kept.
            using (var p = Process.GetProcessById(SapGuiProvider.SapGuiProcessId.Value))
            {
                hWnd = p.MainWindowHandle;
            }
            double dpi;
            // A process without a main window reports IntPtr.Zero, so the current DPI is used
            // instead.
            if (hWnd != IntPtr.Zero)
            {
                dpi = Dpi.GetDpiforWindow(hWnd);
            }
            else
            {
                dpi = Dpi.Current;
            }
            // The scale is the default DPI divided by the window DPI: a window at 1.5 times the
            // default gives 1/1.5, and that factor is passed to Scale.
            double scale = Dpi.Default / dpi;

            return rect.Scale(scale);
        }

        public virtual ISerializableIdentifier<SapGuiElement> GetIdentifier()
        {
            return new SapGuiElementXPathIdentifier
            {
                XPath = GetXPathToElement(),
            };
        }

        internal static bool TryParse(object obj, out SapGuiElement element)
        {
            // Order matters here. The combo box and tree types are also accepted by
            // SapGuiVComponentElement's base constructor, so the GuiVComponent case must stay
            // after the specific cases. An unknown object yields a null element and false.
            switch (obj)
            {
                case GuiTree guiTree:
                    element = new SapGuiTreeElement(guiTree);
                    return true;

                case GuiGridView grid:
                    element = new SapGuiGridElement(grid);
                    return true;

                case GuiComboBox combobox:
                    element = new SapGuiComboBoxElement(combobox);
                    return true;

                case GuiVComponent component:
                    element = new SapGuiVComponentElement(component);
                    return true;

                default:
                    element = null;
                    return false;
            }
        }

        /// <summary>
        /// Forwards the non-generic interface call to the virtual method, so one override serves
        /// both interfaces.
        /// </summary>
        ISerializableIdentifier IIdentifiable.GetIdentifier()
        {
            return GetIdentifier();
        }
    }
}
