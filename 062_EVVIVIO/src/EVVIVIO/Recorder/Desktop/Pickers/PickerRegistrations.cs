using Activities.Web.Core;
using EVVIVIO.Recorder.Picker;
using Splat;
using VALVINOR.Recorder;
using Web.Core.VisualProvider;

namespace EVVIVIO.Recorder.Desktop.Pickers;

/// <summary>
/// The pickers of this app by mode: the browser picker for WebPicker, and the same web provider inside
/// a Citrix session for OtherWebPicker (the mode 056 chooses for RuntimerKind.Citrix).
/// </summary>
public static class PickerRegistrations
{
    public static IEnumerable<ElementPickerRegistration> Create()
    {
        // CompositeWebProvider works through every browser provider registered in Splat.
        Locator.CurrentMutable.RegisterConstant<WebVisualProviderBase>(new ChromeBrowserProvider());
        Locator.CurrentMutable.RegisterConstant<WebVisualProviderBase>(new YandexBrowserProvider());

        return
        [
            new(RecorderOrPickerMode.WebPicker, new Factory<IElementPicker>(() => new WebBrowserElementPicker(new CompositeWebProvider()))),
            new(RecorderOrPickerMode.OtherWebPicker, new Factory<IElementPicker>(() => new CitrixElementPicker<CompositeWebProvider>(new CitrixVisualProvider.CitrixVisualProvider<CompositeWebProvider>()))),
        ];
    }

    internal sealed class Factory<T>(Func<T> create) : IAbstractFactory<T>
    {
        public T Create() => create();
    }
}
