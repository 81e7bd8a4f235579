/*
 * Base for the builders that fill a step control's text blocks. It reads the step through the
 * control on every access, so a builder always sees the control's current step. It also turns a
 * base64 screenshot into a size-bounded Image that the builders use as an icon tooltip.
 */
using VALVINOR.Logic;
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using UI.Controls.Flowchart.StepRepresentationItemFactories;

namespace UI.Controls.Flowchart;

internal abstract class RepresentationBuilder
{
    private protected readonly FlowchartStepRepresentation _representationControl;

    private protected RepresentationBuilder(FlowchartStepRepresentation representationControl)
    {
        _representationControl = representationControl;
    }

    public AbstractStep Step => _representationControl.Step;

    /// <summary>
    /// Convert.FromBase64String throws FormatException on text that is not valid base64.
    /// </summary>
    private protected Image GetImageFromBase64(string base64)
    {
        var data = Convert.FromBase64String(base64);
        var image = new BitmapImage();

        using (var mem = new System.IO.MemoryStream(data))
        {
            image.BeginInit();
            image.StreamSource = mem;
            // OnLoad makes the bitmap read all its pixels during EndInit, which lets the memory
            // stream be disposed right after.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
        }

        // The image is at least 50 by 50 and at most 500 in each dimension. For example, a 1200 by
        // 300 bitmap gets MaxWidth 500 and MaxHeight 300.
        return new Image
        {
            Source = image,
            MinHeight = 50,
            MinWidth = 50,
            MaxHeight = Math.Min(image.Height, 500),
            MaxWidth = Math.Min(image.Width, 500)
        };
    }
}
