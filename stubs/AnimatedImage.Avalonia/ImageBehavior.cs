// Stands for AnimatedImage.Avalonia's ImageBehavior (package not served): AnimatedSource (an avares/file URI or a
// stream) is decoded frame by frame with SkiaSharp and the frames are cycled on the Image by a DispatcherTimer.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using Avalonia.VisualTree;
using SkiaSharp;

namespace AnimatedImage.Avalonia;

public static class ImageBehavior
{
    public static readonly AttachedProperty<object?> AnimatedSourceProperty =
        AvaloniaProperty.RegisterAttached<Image, object?>("AnimatedSource", typeof(ImageBehavior));

    private static readonly AttachedProperty<DispatcherTimer?> TimerProperty =
        AvaloniaProperty.RegisterAttached<Image, DispatcherTimer?>("AnimationTimer", typeof(ImageBehavior));

    static ImageBehavior()
    {
        AnimatedSourceProperty.Changed.AddClassHandler<Image>((image, e) => Start(image, e.NewValue));
    }

    public static void SetAnimatedSource(Image image, object? value) => image.SetValue(AnimatedSourceProperty, value);

    public static object? GetAnimatedSource(Image image) => image.GetValue(AnimatedSourceProperty);

    private static void Start(Image image, object? source)
    {
        image.GetValue(TimerProperty)?.Stop();
        image.SetValue(TimerProperty, null);
        image.Source = null;
        if (source is null)
            return;

        using var stream = Open(source);
        var (frames, durations) = Decode(stream);
        if (frames.Count == 0)
            return;
        image.Source = frames[0];
        if (frames.Count == 1)
            return;

        var index = 0;
        var timer = new DispatcherTimer { Interval = durations[0] };
        timer.Tick += (_, _) =>
        {
            index = (index + 1) % frames.Count;
            image.Source = frames[index];
            timer.Interval = durations[index];
        };
        image.SetValue(TimerProperty, timer);
        // Runs only while the image is in a window, so a closed window leaves no timer behind.
        image.AttachedToVisualTree += (_, _) => timer.Start();
        image.DetachedFromVisualTree += (_, _) => timer.Stop();
        if (image.IsAttachedToVisualTree())
            timer.Start();
    }

    private static Stream Open(object source) => source switch
    {
        Stream s => s,
        Uri uri => OpenUri(uri),
        string text => OpenUri(new Uri(text, UriKind.RelativeOrAbsolute)),
        _ => throw new ArgumentException($"Unsupported animated source: {source.GetType()}"),
    };

    private static Stream OpenUri(Uri uri) => uri.IsAbsoluteUri && uri.IsFile ? File.OpenRead(uri.LocalPath) : AssetLoader.Open(uri);

    private static (List<Bitmap> Frames, List<TimeSpan> Durations) Decode(Stream stream)
    {
        var frames = new List<Bitmap>();
        var durations = new List<TimeSpan>();
        using var data = SKData.Create(stream);
        using var codec = SKCodec.Create(data);
        if (codec is null)
            return (frames, durations);

        var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Premul);
        var count = Math.Max(1, codec.FrameCount);
        var decoded = new SKBitmap[count];
        for (var i = 0; i < count; i++)
        {
            var frame = new SKBitmap(info);
            var required = count > 1 ? codec.FrameInfo[i].RequiredFrame : -1;
            // A frame drawn over an earlier one starts from a copy of it.
            if (required >= 0)
                decoded[required].CopyTo(frame);
            codec.GetPixels(info, frame.GetPixels(), new SKCodecOptions(i, required));
            decoded[i] = frame;
            using var png = frame.Encode(SKEncodedImageFormat.Png, 100);
            using var pngStream = png.AsStream();
            frames.Add(new Bitmap(pngStream));
            var ms = count > 1 ? codec.FrameInfo[i].Duration : 0;
            durations.Add(TimeSpan.FromMilliseconds(ms > 0 ? ms : 100));
        }
        foreach (var frame in decoded)
            frame.Dispose();
        return (frames, durations);
    }
}
