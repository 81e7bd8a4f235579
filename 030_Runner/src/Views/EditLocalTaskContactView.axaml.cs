/*
 * Edit window for a local task contact. It binds the view model's text fields, icon, project path,
 * error text and commands while the window is active. It also answers the view model's file-dialog
 * and close-window requests. Every key-up in the text boxes, and every finished file dialog, runs
 * one validation pass that enables or disables the apply button and shows the first failing rule's
 * message. The file dialog and validation share the `_iconSizeIsTooBig` flag: the dialog writes it
 * and validation reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Converters;
using Runner.Core.Arguments;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Visual;
using Runner.Core.ViewModels;
using Rxn = System.Reactive;

namespace Runner.Views;

[ViewContract("EditContact")]
public partial class EditLocalTaskContactView : ReactiveWindow<EditLocalTaskContactViewModel>
{
    /// <summary>
    /// Set only when an image file is picked; once true, validation blocks saving until a later
    /// image pick comes in under the size limit.
    /// </summary>
    private bool _iconSizeIsTooBig;

    private static readonly int TaskContactDisplayNameMaxLength = 32;
    private static readonly int TaskContactDescriptionMaxLength = 200;
    /// <summary>
    /// Limit in megabytes; combined with the divisor below it gives 1 MB, i.e. 1048576 bytes.
    /// </summary>
    private static readonly int MaxIconSize = 1;
    private static readonly int BytesInOneMegabyte = 1048576;

    public EditLocalTaskContactView()
    {
        InitializeComponent();
        // The combo's item order must match the colour array order, because SelectedIndex is bound
        // two-way to DisplayIconBackgroundIndex.
        iconBackgroundComboBox.ItemsSource = IconHelper.GetArrayByteColors().Select(x => x.ConvertByteArrayToBitmap());
        // Validation runs on key-up, after the key has changed the text, so CheckData sees the
        // current content.
        displayNameTextBox.AddHandler(KeyUpEvent, EditTextBox_KeyUpEvent, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        descriptionTextBox.AddHandler(KeyUpEvent, EditTextBox_KeyUpEvent, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        iconCharactersTextBox.AddHandler(KeyUpEvent, IconLettersTextBox_KeyUpEvent, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        // Enter presses apply and Escape presses cancel, so keyboard use goes through the same
        // bound commands.
        HotKeyManager.SetHotKey(applyChangesButton, new KeyGesture(Key.Enter));
        HotKeyManager.SetHotKey(cancelButton, new KeyGesture(Key.Escape));
        // All bindings are tied to the activation scope and are disposed when the window
        // deactivates, so they do not outlive it.
        this.WhenActivated(
            d =>
            {
                this.BindCommand(ViewModel, vm => vm.CancelChangesCommand, v => v.cancelButton)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.ApplyChangesCommand, v => v.applyChangesButton)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.ChangeIconPathCommand, v => v.changeIconPathButton)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.ChangeProjectPathCommand, v => v.changeProjectPathButton)
                    .DisposeWith(d);
                this.BindInteraction(ViewModel, vm => vm.ShowFileDialog, ShowFileDialogInteraction)
                    .DisposeWith(d);
                this.BindInteraction(ViewModel, vm => vm.CloseWindow, CloseWindowInteraction)
                    .DisposeWith(d);
                this.Bind(ViewModel, vm => vm.DisplayIconLetters, v => v.iconCharactersTextBox.Text)
                    .DisposeWith(d);
                this.Bind(ViewModel, vm => vm.DisplayIconBackgroundIndex, v => v.iconBackgroundComboBox.SelectedIndex)
                    .DisposeWith(d);
                this.Bind(ViewModel, vm => vm.DisplayName, v => v.displayNameTextBox.Text)
                    .DisposeWith(d);
                this.Bind(ViewModel, vm => vm.Description, v => v.descriptionTextBox.Text)
                    .DisposeWith(d);
                this.Bind(ViewModel, vm => vm.WriteRobotStepsToHistory, v => v.writeRobotStepsToHistoryCheckBox.IsChecked)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.DisplayProjectPath, v => v.projectPathTextBlock.Text)
                    .DisposeWith(d);
                // The icon arrives as bytes and is turned into a bitmap each time TaskIcon
                // changes.
                this.OneWayBind(ViewModel, vm => vm.TaskIcon, v => v.contactIcon.Source, value => value.ConvertByteArrayToBitmap())
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.ErrorText, v => v.errorTextBlock.Text)
                    .DisposeWith(d);
            });
    }

    /// <summary>
    /// Sets the interaction output before closing, on the main thread, so the view model's awaiting
    /// call completes and the window is closed from the UI thread.
    /// </summary>
    private IObservable<Rxn.Unit> CloseWindowInteraction(IInteractionContext<Rxn.Unit, Rxn.Unit> interaction)
    {
        return Observable.Start(() =>
        {
            interaction.SetOutput(Rxn.Unit.Default);
            Close();
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// Result defaults to the incoming FileName and stays that way when there is no top level, the
    /// picker is cancelled, or the picked image is too large.
    /// </summary>
    private async Task<IObservable<Rxn.Unit>> ShowFileDialogInteraction(IInteractionContext<FileDialogArgs, string> interaction)
    {
        var args = interaction.Input;
        var topLevel = TopLevel.GetTopLevel(this);

        var newIconPath = args.FileName;

        if (topLevel is not null)
        {
            var filtersOpenImageFile = new List<FilePickerFileType>();

            // Each filter's bare extensions become glob patterns, e.g. "png" becomes "*.png".
            foreach (var filter in args.Filters)
            {
                var filePatterns = new string[filter.Extensions.Count];

                for (var i = 0; i < filter.Extensions.Count; i++)
                {
                    filePatterns[i] = "*." + filter.Extensions[i];
                }

                var fileFilter = new FilePickerFileType(filter.FilterName)
                {
                    Patterns = filePatterns,
                };
                filtersOpenImageFile.Add(fileFilter);
            }

            var openOptions = new FilePickerOpenOptions
            {
                Title = LocalizationUI.Resources.FileDialog_ChooseFile,
                AllowMultiple = false,
                FileTypeFilter = filtersOpenImageFile,
            };

            var files = await topLevel.StorageProvider.OpenFilePickerAsync(openOptions);

            // An empty or null result keeps the previous path.
            if (files != null && files.Count > 0)
            {
                switch (args.FileType)
                {
                    case DialogArgsFileType.OpenFile:
                        // A plain file pick takes any chosen path and does not touch the size
                        // flag.
                        newIconPath = files[0].Path.LocalPath;

                        break;

                    case DialogArgsFileType.OpenImageFile:
                        var fileInfo = new System.IO.FileInfo(files[0].Path.LocalPath);

                        // The double cast avoids integer division. For example, 1,100,000 bytes
                        // gives about 1.049, which is more than 1, so the file is too big. Exactly
                        // 1,048,576 bytes gives 1.0, which is allowed.
                        _iconSizeIsTooBig = (double)fileInfo.Length / BytesInOneMegabyte > MaxIconSize;

                        // A too-large image keeps the old path, so the icon does not change.
                        newIconPath = _iconSizeIsTooBig ? args.FileName : files[0].Path.LocalPath;

                        break;
                }
            }

            // Revalidates after the dialog so a new size verdict shows up at once, even when
            // nothing was picked.
            CheckData();
        }

        return Observable.Start(() => interaction.SetOutput(newIconPath), RxApp.MainThreadScheduler);
    }

    private void EditTextBox_KeyUpEvent(object? sender, KeyEventArgs e)
    {
        CheckData();
    }

    private void IconLettersTextBox_KeyUpEvent(object? sender, KeyEventArgs e)
    {
        CheckData();
    }

    /// <summary>
    /// Clears and hides the error, so it fully resets the error display.
    /// </summary>
    private void EnableSaveButton()
    {
        errorTextBlock.IsVisible = false;
        errorTextBlock.Text = string.Empty;
        applyChangesButton.IsEnabled = true;
    }

    /// <summary>
    /// The message text is always replaced. Visibility is switched on only when the button goes
    /// from enabled to disabled. If the button is already disabled, only the wording changes.
    /// </summary>
    private void DisableSaveButton(string message)
    {
        errorTextBlock.Text = message;

        if (applyChangesButton.IsEnabled)
        {
            applyChangesButton.IsEnabled = false;
            errorTextBlock.IsVisible = true;
        }
    }

    /// <summary>
    /// Rules are checked in a fixed order and the first failure wins. For example, a 33-character
    /// display name with forbidden characters reports the length error, because the length check
    /// comes before the character checks. Saving is enabled only when every rule passes.
    /// </summary>
    private void CheckData()
    {
        var iconChars = iconCharactersTextBox.Text;

        // Icon size is checked first, so an oversized image hides all other errors.
        if (_iconSizeIsTooBig)
        {
            DisableSaveButton(string.Format(LocalizationUI.Resources.EditContactWindow_IconSizeIsTooBig, MaxIconSize));

            return;
        }

        if (string.IsNullOrWhiteSpace(iconChars))
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexEmptyIconCharacters);

            return;
        }

        if (!ContactHelper.ContactCharactersRegex.IsMatch(iconChars))
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexInvalidIconCharacters);

            return;
        }

        var displayName = displayNameTextBox.Text;

        if (string.IsNullOrWhiteSpace(displayName))
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexEmptyTaskDisplayName);

            return;
        }

        if (displayName.Length > TaskContactDisplayNameMaxLength)
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexLongContactDisplayName);

            return;
        }

        // An empty or null description is allowed. 200 characters pass and 201 fail.
        if (!string.IsNullOrEmpty(descriptionTextBox.Text) && descriptionTextBox.Text.Length > TaskContactDescriptionMaxLength)
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexLongTaskDescription);

            return;
        }

        if (!ContactHelper.ContactDisplayNameRegex.IsMatch(displayName))
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexInvalidTaskDisplayNameCharacters);

            return;
        }

        // Unlike the regex above, a match here means the name contains characters that must be
        // rejected.
        if (ContactHelper.TaskContactDisplayNameReplaceRegex.IsMatch(displayName))
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexInvalidTaskDisplayNameCharacters);

            return;
        }

        // Name availability comes from the view model, and this check needs ViewModel to be set.
        if (ViewModel!.IsNameOccupied)
        {
            DisableSaveButton(LocalizationUI.Resources.EditContact_NameOccupied);

            return;
        }

        EnableSaveButton();
    }
}
