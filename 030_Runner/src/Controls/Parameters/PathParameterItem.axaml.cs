/*
 * Shows one script parameter whose value is a filesystem path, and lets the user type that path or
 * pick it with the platform's file or folder dialog. The text box is two-way bound to the
 * parameter's ValueJson, so a picked path is written into the text box and reaches the view model
 * through that same binding. Bindings are created on activation and released with the activation's
 * disposables. The picker handler is attached once, in the constructor.
 */
using Avalonia;
using Avalonia.ReactiveUI;
using VALVINOR.Enums;
using ReactiveUI;
using Runner.Core.Models.Parameters;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using System.Linq;
using System.Reactive.Disposables;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Converters;
using System;

namespace Runner.Controls.Parameters
{
    public partial class PathParameterItem : ReactiveUserControl<ScriptParameter>
    {
        public PathParameterItem()
        {
            InitializeComponent();
            // Every binding is disposed with d, so the view stops tracking the view model while it
            // is deactivated.
            this.WhenActivated(d =>
            {
                this.Bind(ViewModel, vm => vm.ValueJson, v => v.valueTextBox.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.NameUI, v => v.nameTextBlock.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Name, v => v.subNameTextBlock.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Parameter.Type, v => v.typeTextBlock.Text, type => type.Name).DisposeWith(d);
                // A parameter flagged Result hides the whole grid rather than showing an editable
                // row.
                this.OneWayBind(ViewModel, vm => vm.Flags, v => v.containerGrid.IsVisible, flags => !flags.HasFlag(ScriptParameterType.Result)).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Flags, v => v.valueTextBox.IsEnabled, flags => !flags.HasFlag(ScriptParameterType.Lock)).DisposeWith(d);
                // Lock both disables the box and greys its background, while unlocked boxes stay
                // transparent.
                this.OneWayBind(ViewModel, vm => vm.Flags, v => v.valueTextBox.Background,
                    flags => flags.HasFlag(ScriptParameterType.Lock) ?
                    new SolidColorBrush(Colors.LightGray) :
                    new SolidColorBrush(Colors.Transparent)).DisposeWith(d);
            });
            // Registered for the tunnel phase, so this runs before the button's own press
            // handling; already-handled presses are skipped.
            this.selectButton.AddHandler(InputElement.PointerPressedEvent, async (object? sender, PointerPressedEventArgs eventArgs) => await ClickOnChosePathButtonAsync(sender, eventArgs), RoutingStrategies.Tunnel, handledEventsToo: false);
        }
        private async Task ClickOnChosePathButtonAsync(object? sender, PointerPressedEventArgs eventArgs)
        {
            // Marking non-left presses as handled stops them from reaching the button.
            if (!eventArgs.GetCurrentPoint(this).Properties.IsLeftButtonPressed || this.ViewModel == null)
            {
                eventArgs.Handled = true;
                return;
            }
            var topLevel = TopLevel.GetTopLevel(this);
            if (topLevel == null)
            {
                return;
            }
            // File is tested first, so a parameter carrying both flags gets the file picker; one
            // with neither does nothing.
            if (this.ViewModel.Flags.HasFlag(ScriptParameterType.File))
            {
                await SetFileNameAsync(topLevel);
            }
            else if (this.ViewModel.Flags.HasFlag(ScriptParameterType.Directory))
            {
                await SetDirectoryNameAsync(topLevel);
            }
        }
        private async Task SetDirectoryNameAsync(TopLevel topLevel)
        {
            var storageProvider = topLevel.StorageProvider;
            var folderPickerOptions = new FolderPickerOpenOptions()
            {
                Title = LocalizationUI.Resources.FileDialog_ChooseFile,
                AllowMultiple = false
            };
            var folders = await storageProvider.OpenFolderPickerAsync(folderPickerOptions);
            // A cancelled dialog returns no items and leaves the current text unchanged.
            if (folders.Any())
            {
                // Backslashes become forward slashes, e.g. C:\data\in becomes C:/data/in.
                valueTextBox.Text = folders[0].Path.LocalPath.Replace("\\", "/") ?? "";
            }
        }
        private async Task SetFileNameAsync(TopLevel topLevel)
        {
            var storageProvider = topLevel.StorageProvider;
            var filePickerOptions = new FilePickerOpenOptions()
            {
                Title = LocalizationUI.Resources.FileDialog_ChooseFile,
                AllowMultiple = false
            };
            var files = await storageProvider.OpenFilePickerAsync(filePickerOptions);
            if (files.Any())
            {
                // Only the first file is used; the picker is limited to one selection.
                valueTextBox.Text = files[0].Path.LocalPath.Replace("\\", "/") ?? "";
            }
        }
    }
}
