/*
 * Shows the name of a dropped file with a list of suggested activities, and keeps the list's
 * selection in step with the view model.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Input;
using ReactiveUI;
using Studio.Extensions;
using Studio.LocalizationUI;
using Studio.ViewModels.DragDrop;
using Studio.Views.CustomControls;
using Key = System.Windows.Input.Key;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using UserControl = System.Windows.Controls.UserControl;

namespace Studio.Views.DragDrop;

/// <summary>
///     Interaction logic for FileDropSuggestionsView.xaml
/// </summary>
public partial class FileDropSuggestionsView : ReactiveUserControl<FileDropSuggestionsViewModel>
{
    public FileDropSuggestionsView()
    {
        InitializeComponent();
        this.WhenActivated(HandleActivation);

        void HandleActivation(System.Reactive.Disposables.CompositeDisposable d)
        {
            // The file name is inserted into the localized
            // UIElements.ActivitySuggestion_FileName_Format string rather than shown bare.
            this.OneWayBind(ViewModel!, vm => vm.FileName, v => v.FileNameTextBlock.Text,
                    fileName => string.Format(UIElements.ActivitySuggestion_FileName_Format, fileName))
                .DisposeWith(d);

            this.OneWayBind(ViewModel!, vm => vm.Activities, v => v.SuggestionsListBox.ItemsSource)
                .DisposeWith(d);

            // This binding is two-way, so picking a row sets SelectedActivity, and setting
            // SelectedActivity in the view model moves the list's selection.
            this.Bind(ViewModel!, vm => vm.SelectedActivity, v => v.SuggestionsListBox.SelectedItem)
                .DisposeWith(d);
        }
    }
}
