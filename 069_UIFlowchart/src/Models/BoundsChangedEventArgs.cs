/*
 * Holds a rectangle's old and new position and size as eight floats, read from both
 * RectangleBounds values at construction.
 */
namespace UI.Flowchart.Models;

public sealed class BoundsChangedEventArgs
{
  public float OldX { get; }
  public float OldY { get; }
  public float OldWidth { get; }
  public float OldHeight { get; }
  public float NewX { get; }
  public float NewY { get; }
  public float NewWidth { get; }
  public float NewHeight { get; }
  /// <summary>
  /// Uses exact float comparison, so X going from 10 to 10.0001 counts as moved; a pure resize
  /// leaves this false while IsSizeChanged is true.
  /// </summary>
  public bool IsPositionChanged { get => OldX != NewX || OldY != NewY; }
  public bool IsSizeChanged { get => OldWidth != NewWidth || OldHeight != NewHeight; }

  internal BoundsChangedEventArgs(RectangleBounds oldBounds, RectangleBounds newBounds)
  {
    OldX = oldBounds.X;
    OldY = oldBounds.Y;
    OldWidth = oldBounds.Width;
    OldHeight = oldBounds.Height;
    NewX = newBounds.X;
    NewY = newBounds.Y;
    NewWidth = newBounds.Width;
    NewHeight = newBounds.Height;
  }
}
