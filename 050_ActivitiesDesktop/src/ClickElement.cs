using BR.PerformanceProvider;
using VALVINOR.Core.Attributes;
using VALVINOR.Remote;
using Desktop.Core.Keyboard;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Splat;
using System.Collections.Concurrent;
using Activities.Desktop.Core;
using Desktop.Core;
using System.Drawing;
using Activities.Desktop.Enums;
namespace Activities.Desktop
{
    [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
    [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_Description), typeof(global::Desktop.Core.Properties.Resources))]
    [ImageAttribute(typeof(ClickElement), "Activities.Desktop.Icons.click_element.svg")]
    [LocalizableOptionList(typeof(global::Desktop.Core.Properties.Resources), new string[] { nameof(global::Desktop.Core.Properties.Resources.ClickElement_Option0), nameof(global::Desktop.Core.Properties.Resources.ClickElement_Option1), nameof(global::Desktop.Core.Properties.Resources.ClickElement_Option2) })]
    [LocalizableOptionsDescriptions(typeof(global::Desktop.Core.Properties.Resources), new string[] { nameof(global::Desktop.Core.Properties.Resources.ClickElement_Option0_Description), nameof(global::Desktop.Core.Properties.Resources.ClickElement_Option1_Description), nameof(global::Desktop.Core.Properties.Resources.ClickElement_Option2_Description) })]
    [LocalizablePath(nameof(global::Desktop.Core.Properties.Resources.DesktopMouseActivity_Path), typeof(global::Desktop.Core.Properties.Resources))]
    [DefaultOption(1)]
    [PathIndex(50, 80, 20)]
    [Tags("Windows")]
    public class ClickElement : DesktopUISearchWithTimeOutBaseActivity, ICitrixRuntimerActivity
    {
        // Upper bound in milliseconds handed to Click for the pointer click; it is separate from
        // the search timeouts.
        private const int DefaultTimeoutToClickMilliseconds = 7000;

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1)]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// Time parameter to search the element. 30 by default.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_TimeToSearchElement_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_TimeToSearchElement_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1)]
        public int TimeToSearchElement { get; set; } = 30;

        [IgnoreDataMember]
        private IKeyboardEmulator _keyboardEmulator;

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_FocusBeforeClick_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_FocusBeforeClick_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1, 2)]
        public bool FocusBeforeClick { get; set; } = true;

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_PercentX_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_PercentX_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1, 2)]
        public int PercentX { get; set; } = 50;

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_PercentY_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_PercentY_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1, 2)]
        public int PercentY { get; set; } = 50;

        public ClickElement() : this(null)
        {

        }

        public ClickElement(IKeyboardEmulator keyboardEmulator)
        {
            _keyboardEmulator = keyboardEmulator;
        }


        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_ClickType_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_ClickType_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public MouseClickType ClickType { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_IsProgrammatic_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_IsProgrammatic_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1, 2)]
        public bool IsProgrammatic { get; set; }

        [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.ClickElement_CoordinateType_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.ClickElement_CoordinateType_Description), typeof(Activities.Desktop.Properties.Resources))]
        [Options(1, 2)]
        public CoordinateType CoordinateType { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_CoordinateX_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_CoordinateX_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public double CoordinateX { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_CoordinateY_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_CoordinateY_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public double CoordinateY { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1)]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter))]
        [PickerModeConverter(typeof(WindowsPickerModeConverter))]
        [IsRequired]
        public string XPath { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_Element_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_Element_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(2)]
        [IsRequired]
        public UIElement Element { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.RuntimerKind_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.RuntimerKind_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1, 2)]
        public RuntimerKind RuntimerKind { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.VisualDesktopProvider_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.VisualDesktopProvider_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1, 2)]
        public VisualDesktopProvider VisualDesktopProvider { get; set; }

        [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.ClickElement_KeyToPress_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.RuntimerKind_KeyToPress_Description), typeof(Activities.Desktop.Properties.Resources))]
        public KeyToPress KeyToPress { get; set; }

        // Created lazily from the Splat locator on first use, so a missing registration throws
        // only when a key actually has to be held or released.
        protected IKeyboardEmulator KeyboardEmulator => _keyboardEmulator ?? (_keyboardEmulator = GetDefaultKeyboardEmulator());

        public override void Execute(int? optionID)
        {
            // Option 0 clicks a raw screen point. The finally block releases the held key even
            // when the click throws.
            if (optionID == 0)
            {
                try
                {
                    HoldKey();
                    // Coordinates are rounded to the nearest integer, with ties going to the even
                    // value; for example 10.5 becomes 10 and 11.5 becomes 12.
                    var point = new Point(Convert.ToInt32(CoordinateX), Convert.ToInt32(CoordinateY));
                    // Input is unblocked for the click and blocked again when the returned object
                    // is disposed, so the emulated click is not swallowed inside a blocking
                    // activity.
                    using (BlockInputProvider.UnblockAndCreateBlocker())
                        switch (ClickType)
                        {
                            case MouseClickType.LeftClick:
                                FlaUI.Core.Input.Mouse.LeftClick(point);
                                return;
                            case MouseClickType.RightClick:
                                FlaUI.Core.Input.Mouse.RightClick(point);
                                return;
                            case MouseClickType.DoubleClick:
                                FlaUI.Core.Input.Mouse.LeftDoubleClick(point);
                                return;
                            case MouseClickType.MiddleClick:
                                FlaUI.Core.Input.Mouse.Click(point, FlaUI.Core.Input.MouseButton.Middle);
                                return;
                            // MouseDown and MouseUp move the pointer first and then press or
                            // release only the left button. A pair of these activities can form a
                            // drag.
                            case MouseClickType.MouseDown:
                                FlaUI.Core.Input.Mouse.Position = point;
                                FlaUI.Core.Input.Mouse.Down(FlaUI.Core.Input.MouseButton.Left);
                                return;
                            case MouseClickType.MouseUp:
                                FlaUI.Core.Input.Mouse.Position = point;
                                FlaUI.Core.Input.Mouse.Up(FlaUI.Core.Input.MouseButton.Left);
                                return;
                        }
                }
                finally
                {
                    Release();
                }
            }
            // An unlisted provider value does nothing. After option 0 finishes a click it returns,
            // but an unlisted ClickType falls through to here.
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:
                    ExecuteUIA3(optionID);
                    return;
                case VisualDesktopProvider.MSAA:
                    ExecuteMSAA(optionID);
                    return;
            }
        }

        private void ExecuteUIA3(int? optionID)
        {
            DesktopUIElementUIA3 element = null;

            // Option 1 searches by XPath and option 2 uses the stored Element. Only the element
            // found by searching is disposed at the end.
            if (optionID == 1)
            {
                WindowsDesktopProvider provider = new WindowsDesktopProvider();
                var startTime = DateTime.Now;
                // Retries until an element is found or SearchTimeout seconds pass; for example 4 ×
                // DurationOfSecond ms gives 4 s. A value of zero or less means one attempt only.
                if (SearchTimeout > 0)
                {
                    while (element == null && (DateTime.Now - startTime).TotalMilliseconds < SearchTimeout * DurationOfSecond)
                    {
                        // Checked before each attempt so pause and cancel take effect during a
                        // long search.
                        CheckPauseOrCancel();
                        element = GetElement(provider, XPath, TimeToSearchElement);
                    }
                }
                else
                {
                    element = GetElement(provider, XPath, TimeToSearchElement);
                }
            }
            else
            {
                // A stored element from the other back end fails this cast, becomes null and is
                // reported as not found.
                element = Element as DesktopUIElementUIA3;
            }
            if (element == null)
            {
                throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
            }
            // Highlighting is awaited before the click, so the click never lands while the
            // highlight is still running.
            HighliteOnDebugAsync(element).Wait();

            try
            {
                // The key is pressed before the click and released in finally, so a failed click
                // never leaves a modifier held down.
                HoldKey();
                if (IsProgrammatic)
                {
                    // Programmatic clicks ignore ClickType, the focus setting and the percent
                    // offsets. An element with no invoke support fails rather than falling back to
                    // a pointer click.
                    if (!element.StandardInvoke())
                        throw new NotSupportedException(global::Desktop.Core.Properties.Resources.ClickElement_ProgramClickNotSupported);
                }
                else
                {
                    Click(element, ClickType, FocusBeforeClick, PercentX, PercentY, CoordinateType,
                        DefaultTimeoutToClickMilliseconds).Wait();
                }
            }
            finally
            {
                Release();
            }

            // Disposal is skipped when an exception is thrown above, because it is not inside the
            // finally block.
            if (optionID == 1)
            {
                element.Dispose();
            }
        }


        // Same flow as ExecuteUIA3 but uses the MSAA provider and element types; keep the two in
        // step.
        private void ExecuteMSAA(int? optionID)
        {
            DesktopUIElementMSAA element = null;

            if (optionID == 1)
            {
                WindowsDesktopProviderMSAA provider = new WindowsDesktopProviderMSAA();
                var startTime = DateTime.Now;
                if (SearchTimeout > 0)
                {
                    // Same timed retry as in UIA3: SearchTimeout seconds, or one attempt when it
                    // is zero or less.
                    while (element == null && (DateTime.Now - startTime).TotalMilliseconds < SearchTimeout * DurationOfSecond)
                    {
                        CheckPauseOrCancel();
                        element = GetElement(provider, XPath, TimeToSearchElement);
                    }
                }
                else
                {
                    element = GetElement(provider, XPath, TimeToSearchElement);
                }
            }
            else
            {
                // A stored UIA3 element fails this cast and is reported as not found.
                element = Element as DesktopUIElementMSAA;
            }
            if (element == null)
            {
                throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
            }
            HighliteOnDebugAsync(element).Wait();

            try
            {
                HoldKey();
                if (IsProgrammatic)
                {
                    if (!element.StandardInvoke())
                        throw new NotSupportedException(global::Desktop.Core.Properties.Resources.ClickElement_ProgramClickNotSupported);
                }
                else
                {
                    Click(element, ClickType, FocusBeforeClick, PercentX, PercentY, CoordinateType,
                        DefaultTimeoutToClickMilliseconds).Wait();
                }
            }
            finally
            {
                Release();
            }

            if (optionID == 1)
            {
                element.Dispose();
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            if (optionID == 0)
            {
                return global::Desktop.Core.Properties.Resources.ClickElement_Representation_Option0;
            }
            if (optionID == 1)
            {
                return global::Desktop.Core.Properties.Resources.ClickElement_Representation_Option1;
            }
            return global::Desktop.Core.Properties.Resources.ClickElement_Representation_Option2;
        }

        public override IRemoteRuntimer GetRemoteRuntimer(int? selectedOption)
        {
            // Raw-coordinate clicks never run remotely. Only the Citrix kind returns a runtimer;
            // any other kind runs locally.
            if (selectedOption.HasValue && selectedOption.GetValueOrDefault() == 0)
                return null;
            switch (RuntimerKind)
            {
                case RuntimerKind.Citrix:
                    return this.GetCitrixRuntimer<ClickElement>();
            }
            return null;
        }

        private static IKeyboardEmulator GetDefaultKeyboardEmulator()
        {
            return Locator.Current.GetService<IKeyboardEmulator>()
                ?? throw new InvalidOperationException($"Service of type {typeof(IKeyboardEmulator)} is not registered.");
        }

        private void Release()
        {
            // The KeyToPress value is cast directly to the emulator key code, so its numeric
            // values must match EmulatedKeyCode.
            if (KeyToPress != KeyToPress.None)
                KeyboardEmulator.ReleaseKey((EmulatedKeyCode)KeyToPress);
        }

        private void HoldKey()
        {
            if (KeyToPress != KeyToPress.None)
                KeyboardEmulator.HoldKey((EmulatedKeyCode)KeyToPress);
        }
    }
}
