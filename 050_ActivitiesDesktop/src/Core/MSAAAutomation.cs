/*
 * Produces MSAAElement instances from a screen point, a window handle or the desktop window
 * through Win32MSAA accessibility calls. FromPoint refines the object hit at a point by looking
 * one level down its children. The class holds no state, and each call builds new elements.
 */
using System;
using System.Drawing;
using System.Linq;

namespace Activities.Desktop.Core
{
    public sealed class MSAAAutomation
    {
        public MSAAElement? FromPoint(Point point)
        {
            // The second out value is not used.
            Win32MSAA.AccessibleObjectFromPoint(point, out var accessible, out var x);
            var element = new MSAAElement(accessible);
            return CheckAndGetFromChildren(element, point);
        }

        public MSAAElement GetDesktop()
        {
            var accessable = Win32MSAA.GetAccessibleObjectFromHandle(Win32MSAA.GetDesktopWindow());
            var desktopParent = new MSAAElement(accessable);
            // Returns the first child whose Name equals the desktop object's own Name. First
            // throws InvalidOperationException when no child matches.
            return desktopParent.Children.Where(child => child.Name == desktopParent.Name).First();
        }

        public MSAAElement FromHandle(IntPtr hWnd)
        {
            var accessible = Win32MSAA.GetAccessibleObjectFromHandle(hWnd);
            return new MSAAElement(accessible);
        }

        /// <summary>
        /// Returns the first visible child that has a clickable point and whose bounds contain
        /// point, after setting that child's Parent to element. Otherwise element itself is
        /// returned, and a leaf element is returned whichever way its own checks turn out.
        /// </summary>
        private MSAAElement CheckAndGetFromChildren(MSAAElement element, Point point)
        {
            if (element.Children.Count > 0)
            {
                foreach (var child in element.Children)
                {
                    if (!child.IsOffscreen && child.TryGetClickablePoint(out var res))
                    {
                        if (child.BoundingRectangle.Contains(point))
                        {
                            child.Parent = element;
                            return child;
                        }
                    }
                }
            }
            else
            {
                if (!element.IsOffscreen && element.TryGetClickablePoint(out var res))
                {
                    element.BoundingRectangle.Contains(point);
                    return element;
                }
            }
            return element;
        }
    }
}
