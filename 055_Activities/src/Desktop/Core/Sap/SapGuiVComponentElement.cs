/*
 * Wraps a single SAP GUI scripting component as a UIElement and maps the generic element
 * operations onto it. Reads such as enabled state, bounds and text go straight to the COM object.
 * Actions pick the scripting call that fits the concrete component type, and navigation wraps
 * children and the parent through TryParse. Named properties come either from a fixed set or from
 * reflection over the COM object. Dispose releases the wrapped COM object, so the instance must
 * not be used after that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using sapfewse;

namespace Activities.Desktop.Core.Sap
{
    [Serializable]
    public class SapGuiVComponentElement : SapGuiElement
    {
        private readonly GuiVComponent _element;

        public SapGuiVComponentElement(GuiVComponent element)
        {
            _element = element ?? throw new ArgumentNullException(nameof(element));
        }

        public override bool IsEnabled => _element.Changeable;

        /// <summary>
        /// Only shells, status bars and frame windows expose a window handle; every other component
        /// reports IntPtr.Zero.
        /// </summary>
        public override nint NWHandle => _element switch
        {
            GuiShell guiShell => new IntPtr(guiShell.Handle),
            GuiStatusbar guiStatusbar => new IntPtr(guiStatusbar.Handle),
            GuiFrameWindow guiFrameWindow => new IntPtr(guiFrameWindow.Handle),
            _ => IntPtr.Zero
        };

        public string Id => _element.Id;

        public override string Name => _element.Name;

        public string Type => _element.Type;

        public string SubType => (_element as GuiShell)?.SubType;

        public string Text => _element.Text;

        public string Tooltip => _element.Tooltip;

        /// <summary>
        /// Acts only for LeftClick on a button (press), a radio button (select), a check box
        /// (toggles its current state) or a tab (select). Other component types or click kinds do
        /// nothing beyond the optional focus.
        /// </summary>
        public override void Click(MouseClickType clickType = MouseClickType.LeftClick, bool focusBeforeClick = true, int offsetX = 50, int offsetY = 50)
        {
            if (focusBeforeClick)
            {
                Focus();
            }

            switch (_element)
            {
                case GuiButton guiButton when clickType == MouseClickType.LeftClick:
                    guiButton.Press();
                    break;

                case GuiRadioButton guiRadioButton when clickType == MouseClickType.LeftClick:
                    guiRadioButton.Select();
                    break;

                case GuiCheckBox guiCheckBox when clickType == MouseClickType.LeftClick:
                    guiCheckBox.Selected = !guiCheckBox.Selected;
                    break;

                case GuiTab guiTab when clickType == MouseClickType.LeftClick:
                    guiTab.Select();
                    break;
            }
        }

        public override void EnterText(string text)
        {
            _element.Text = text;
        }

        public override void Focus()
        {
            _element.SetFocus();
        }

        /// <summary>
        /// Only containers have children, and a child is included only when TryParse succeeds in
        /// wrapping it.
        /// </summary>
        public override List<UIElement> GetChildElements()
        {
            List<UIElement> list = new List<UIElement>();

            if (_element is GuiVContainer guiVContainer)
            {
                foreach (var guiVComponent in guiVContainer.Children)
                {
                    if (TryParse(guiVComponent, out SapGuiElement element))
                    {
                        list.Add(element);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns whatever TryParse placed in its out value, without checking the success flag.
        /// </summary>
        public override UIElement GetParent()
        {
            TryParse(_element.Parent, out SapGuiElement element);
            return element;
        }

        public override Rectangle GetRectangle()
        {
            return new Rectangle(_element.ScreenLeft, _element.ScreenTop, _element.Width, _element.Height);
        }

        /// <summary>
        /// Check boxes and radio buttons report their Selected state as "True" or "False" instead
        /// of their text.
        /// </summary>
        public override string GetText() => _element switch
        {
            GuiCheckBox guiCheckBox => guiCheckBox.Selected.ToString(),
            GuiRadioButton guiRadioButton => guiRadioButton.Selected.ToString(),
            _ => _element.Text
        };

        public override string GetXPathToElement()
        {
            return $"/SapGuiElement[@Id='{Id}']";
        }

        public override void Highlight(int milliseconds = 0)
        {
            Task.Run(async () =>
            {
                _element.Visualize(true);
                await Task.Delay(milliseconds);
                _element.Visualize(false);
            });
        }

        public override void Dispose()
        {
            Marshal.ReleaseComObject(_element);
        }

        /// <summary>
        /// ControlType joins type and subtype: for example, Type GuiShell with SubType Tree gives
        /// "GuiShell (Tree)". Names outside the fixed four are looked up on the COM object.
        /// </summary>
        protected override string GetPropertyValue(string propertyName)
        {
            return propertyName switch
            {
                "ControlType" => SubType is null ? Type : $"{Type} ({SubType})",
                "ProcessId" => SapGuiProvider.SapGuiProcessId?.ToString(),
                "Id" => Id,
                "Text" => Text,
                _ => GetComProperty(propertyName)
            };
        }

        protected override IEnumerable<string> GetPropertyNames()
        {
            yield return "ControlType";
            yield return "ProcessId";
            yield return "Id";
        }

        /// <summary>
        /// Looks the property up by name, ignoring case, through TypeDescriptor. Returns null when
        /// the object exposes no properties or when none of them matches.
        /// </summary>
        private string GetComProperty(string name)
        {
            var properties = TypeDescriptor.GetProperties(_element);

            if (properties.Count == 0)
            {
                return null;
            }

            var property = properties.Find(name, true);

            return property?.GetValue(_element).ToString();
        }
    }
}
