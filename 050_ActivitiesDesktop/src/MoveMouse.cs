/*
 * Moves the mouse cursor in one of three ways, chosen by the option ID. Option 0 moves it to an
 * absolute screen point, option 1 moves it by an offset from the current position, and option 2
 * presses, moves and releases a button between a start and an end point. The Options attribute on
 * each property ties it to the options that use it: the X/Y pair serves options 0 and 1, and the
 * start, end, button, speed and delay settings serve option 2. All movement goes through FlaUI's
 * static Mouse class. Its speed setting is shared process-wide, so the smooth drag saves it before
 * changing it and restores it afterwards.
 */
using System.Threading.Tasks;
using System.Drawing;
using Activities.Desktop.Enums;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using FlaUI.Core.Input;

namespace Activities.Desktop
{
    [LocalizableScreenName("MoveMouse_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("MoveMouse_Description", typeof(Properties.Resources))]
    [Image(typeof(MoveMouse), "Activities.Desktop.Icons.move_mouse.svg")]
    [LocalizablePath("DesktopMouseActivity_Path", typeof(global::Desktop.Core.Properties.Resources))]
    [PathIndex(50, 80, 40)]
    [Tags("Windows")]
    [LocalizableOptionList(typeof(Properties.Resources), new string[] { "MoveMouse_Option0", "MoveMouse_Option1", "MoveMouse_Option2" })]
    [LocalizableOptionsDescriptions(typeof(Properties.Resources), new string[] { "MoveMouse_Option0_Description", "MoveMouse_Option1_Description", "MoveMouse_Option2_Description" })]
    public class MoveMouse : DesktopUIBaseActivity
    {
        public MoveMouse() : base(null, null)
        {
        }

        // Absolute X coordinate for option 0, or a signed horizontal offset for option 1.
        [LocalizableScreenName("MoveMouse_PositionX_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("MoveMouse_PositionX_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [Options(new int[] { 0, 1 })]
        public int PositionX { get; set; }

        [LocalizableScreenName("MoveMouse_PositionY_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("MoveMouse_PositionY_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [Options(new int[] { 0, 1 })]
        public int PositionY { get; set; }

        [LocalizableScreenName("MoveMouse_StartPositionX_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("MoveMouse_StartPositionX_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [Options(new int[] { 2 })]
        public int StartX { get; set; }

        [LocalizableScreenName("MoveMouse_StartPositionY_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("MoveMouse_StartPositionY_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [Options(new int[] { 2 })]
        public int StartY { get; set; }

        [LocalizableScreenName("MoveMouse_EndPositionX_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("MoveMouse_EndPositionX_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [Options(new int[] { 2 })]
        public int EndX { get; set; }

        [LocalizableScreenName("MoveMouse_EndPositionY_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("MoveMouse_EndPositionY_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [Options(new int[] { 2 })]
        public int EndY { get; set; }

        // Only LEFT maps to the left button; every other value presses the right button.
        [LocalizableScreenName("MoveMouse_MouseButtonType_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("MoveMouse_MouseButtonType_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [Options(new int[] { 2 })]
        public MouseButtonType MouseButtonType { get; set; }

        // When true, option 2 runs the stepwise press, wait, move and release sequence; when false
        // it makes a single Mouse.Drag call, and the speed and delay settings below go unused.
        [LocalizableScreenName("MoveMouse_SmoothMovement_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("MoveMouse_SmoothMovement_Description", typeof(Properties.Resources))]
        [Options(new int[] { 2 })]
        public bool IsSmoothMovement { get; set; }

        // Speed written into Mouse.MovePixelsPerMillisecond for the length of the smooth drag;
        // with the default of 4, a 400-pixel move takes roughly 100 ms.
        [LocalizableScreenName("MoveMouse_PixelsPerMillisecond_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("MoveMouse_PixelsPerMillisecond_Description", typeof(Properties.Resources))]
        [Options(new int[] { 2 })]
        public double PixelsPerMillisecond { get; set; } = 4;

        // Milliseconds the button stays held at the start point before the move begins.
        [LocalizableScreenName("MoveMouse_TimeDelay_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("MoveMouse_TimeDelay_Description", typeof(Properties.Resources))]
        [Options(new int[] { 2 })]
        public int TimeDelay { get; set; } = 100;


        // A null option ID, or any value other than 0, 1 or 2, matches no branch and the method
        // does nothing.
        public override void Execute(int? optionID)
        {
            if (optionID == 0)
            {
                Mouse.Position = new Point(PositionX, PositionY);
            }
            else if (optionID == 1)
            {
                // Each read of Mouse.Position queries the live cursor, so the offset is added to
                // wherever the cursor is at call time; a cursor at (100, 200) with offsets 10 and
                // -5 ends at (110, 195).
                Mouse.Position = new Point(Mouse.Position.X + PositionX,
                    Mouse.Position.Y + PositionY);
            }
            else if (optionID == 2)
            {
                if (IsSmoothMovement)
                {
                    FlaUI.Core.Input.MouseButton button = MouseButtonType == MouseButtonType.LEFT
                      ? FlaUI.Core.Input.MouseButton.Left
                      : FlaUI.Core.Input.MouseButton.Right;
                    // Mouse.MovePixelsPerMillisecond is static, so the old value is saved here and
                    // restored in the finally block; otherwise this activity's speed would stay in
                    // force for every later mouse move in the process.
                    double previousPixelsPerMillisecond = Mouse.MovePixelsPerMillisecond;

                    try
                    {
                        Mouse.MovePixelsPerMillisecond = PixelsPerMillisecond;
                        Mouse.Position = new Point(StartX, StartY);
                        Mouse.Down(button);
                        // The wait observes the activity's CancellationToken, so a cancel during
                        // the hold throws out of the try block and the finally block still
                        // releases the button.
                        Task.Delay(TimeDelay).Wait(CancellationToken);
                        Mouse.MoveTo(EndX, EndY);
                    }
                    finally
                    {
                        // Runs even if positioning, the wait or the move throws, so a failure part
                        // way through does not leave the button pressed or the speed changed.
                        Mouse.Up(button);
                        Mouse.MovePixelsPerMillisecond = previousPixelsPerMillisecond;
                    }
                }
                else
                {
                    // Uses the same LEFT-or-right button mapping as the smooth path.
                    Mouse.Drag(new Point(StartX, StartY), new Point(EndX, EndY),
                           MouseButtonType == MouseButtonType.LEFT
                           ? FlaUI.Core.Input.MouseButton.Left
                           : FlaUI.Core.Input.MouseButton.Right);
                }
            }

        }
        // Any option other than 0 or 1, including null, gets the drag text.
        public override string GetRepresentation(int? optionID)
        {
            if (optionID == 0)
            {
                return Activities.Desktop.Properties.Resources.MoveMouse_Representation_Option0;
            }
            else if (optionID == 1)
            {
                return Activities.Desktop.Properties.Resources.MoveMouse_Representation_Option1;
            }
            else
            {
                return Activities.Desktop.Properties.Resources.MoveMouse_Representation_Option2;
            }
        }
    }
}
