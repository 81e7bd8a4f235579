using Avalonia;
using Avalonia.ReactiveUI;

namespace EVVIVIO.Recorder.Desktop;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>().UsePlatformDetect().LogToTrace().UseReactiveUI();
}
