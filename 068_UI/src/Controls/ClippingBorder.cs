using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UI.Controls;

/// <summary>
/// Border that clips its child to its rounded inner corners, so the child does not paint over them.
/// </summary>
public class ClippingBorder : Border
{
    private readonly RectangleGeometry _clipRect = new();
    private object? _oldClip;

    public override UIElement Child
    {
        get => base.Child;
        set
        {
            if (Child == value)
            {
                return;
            }

            // The previous child gets back the clip it had before it was put in this border.
            Child?.SetValue(ClipProperty, _oldClip);
            _oldClip = value?.ReadLocalValue(ClipProperty);
            base.Child = value;
        }
    }

    protected override void OnRender(DrawingContext dc)
    {
        if (Child is not null)
        {
            _clipRect.RadiusX = _clipRect.RadiusY = Math.Max(0.0, CornerRadius.TopLeft - BorderThickness.Left * 0.5);
            _clipRect.Rect = new Rect(Child.RenderSize);
            Child.Clip = _clipRect;
        }

        base.OnRender(dc);
    }
}
