/*
 * Runs the view model's ReadHotKey command when ActionHotkeyButton is clicked, and binds the
 * read-hotkey window, for as long as the view is activated.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows;
using System.Reactive.Linq;
using System.Windows.Controls.Primitives;
using VALVINOR.Core.Attributes;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using UI.Themes;

namespace Studio.Views.ProjectScreen.Panels;

[ViewContract("ButtonActionStepPropertyView")]
[PropertyView(nameof(StepPropertyDescriptionKey.HotkeyArguments))]
public partial class ButtonActionStepPropertyView
{
    public ButtonActionStepPropertyView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            // Switch keeps only the click stream built for the current ViewModel, so replacing the
            // view model drops the old subscription. Each click becomes Unit.Default before the
            // command is invoked.
            this.WhenAnyValue(v => v.ViewModel)
                .Select(vm => Observable.Select(ActionHotkeyButton.Events().Click, _ => vm))
                .Switch()
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel!.ReadHotKey)
                .DisposeWith(d);

            this.BindShowReadHotkeyWindow()
                .DisposeWith(d);
        });
    }

}
