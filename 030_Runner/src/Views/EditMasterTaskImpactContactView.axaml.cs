/*
 * Backs a dialog window that edits a task contact's display name, description, icon letters, icon
 * background and icon file, while the view model holds the values and commands. When the window is
 * activated, ReactiveUI bindings connect the text boxes, combo box, buttons and read-only labels
 * to the view model, and these bindings are disposed on deactivation. Key-up in the three text
 * boxes and the end of each file pick call CheckData, which validates the controls' current text
 * and enables or disables the apply button with an error message. The file picker interaction also
 * records whether a chosen icon file is over the size limit, and CheckData tests that flag before
 * any text rule.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Converters;
using Avalonia.Markup.Xaml;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Interactivity;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Avalonia.Platform.Storage;
using Runner.Core.Arguments;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Visual;
using Runner.Core.ViewModels;
using Runner.LocalizationUI;

namespace Runner.Views;

public partial class EditMasterTaskImpactContactView : ReactiveWindow<EditMasterTaskImpactContactViewModel>
{
    /// <summary>
    /// Character limits, compared against the raw Text length of the name and description boxes in
    /// CheckData.
    /// </summary>
    private static readonly int TaskContactDisplayNameMaxLength = 32;
    private static readonly int TaskContactDescriptionMaxLength = 200;
    /// <summary>
    /// Icon size limit in megabytes. It is compared with the file length divided by
    /// BytesInOneMegabyte, and it also fills the placeholder in the size error message.
    /// </summary>
    private static readonly int MaxIconSize = 1;
    /// <summary>
    /// 1024 × 1024 bytes.
    /// </summary>
    private static readonly int BytesInOneMegabyte = 1048576;

    /// <summary>
    /// Set only when an Icon-type file is picked, and kept until the next such pick. One oversized
    /// pick therefore blocks saving on every later CheckData until a smaller icon is chosen.
    /// </summary>
    private bool _iconSizeIsTooBig;

    public EditMasterTaskImpactContactView()
    {
        this.InitializeComponent();

        // Each entry is a bitmap rendered from one colour byte array, so the combo box's
        // SelectedIndex is the value bound to DisplayIconBackgroundIndex below.
        iconBackgroundComboBox.ItemsSource = IconHelper.GetArrayByteColors().Select(BitmapExtension.ConvertByteArrayToBitmap);
        // Validation runs on key release, not on bound value changes, so changing the background
        // combo box does not trigger it.
        displayNameTextBox.AddHandler(KeyUpEvent, EditTextBox_KeyUpEvent, RoutingStrategies.Direct | RoutingStrategies.Tunnel);
        descriptionTextBox.AddHandler(KeyUpEvent, EditTextBox_KeyUpEvent, RoutingStrategies.Direct | RoutingStrategies.Tunnel);
        iconCharactersTextBox.AddHandler(KeyUpEvent, IconLettersTextBox_KeyUpEvent, RoutingStrategies.Direct | RoutingStrategies.Tunnel);

        // Enter applies and Escape cancels through the same buttons that carry the bound commands.
        HotKeyManager.SetHotKey(applyChangesButton, new KeyGesture(Key.Enter, KeyModifiers.None));
        HotKeyManager.SetHotKey(cancelButton, new KeyGesture(Key.Escape, KeyModifiers.None));

        // Bindings are created on each activation and disposed with d, so repeated activation does
        // not stack duplicate subscriptions.
        this.WhenActivated(d =>
        {
            this
                .BindCommand(ViewModel,
                    vm => vm.CancelChangesCommand,
                    v => v.cancelButton)
                .DisposeWith(d);

            this
                .BindCommand(ViewModel,
                    vm => vm.ApplyChangesCommand,
                    v => v.applyChangesButton)
                .DisposeWith(d);

            this
                .BindCommand(ViewModel,
                    vm => vm.ChangeIconPathCommand,
                    v => v.changeIconPathButton)
                .DisposeWith(d);

            this
                .BindCommand(ViewModel,
                    vm => vm.ResetDisplayNameCommand,
                    v => v.resetDisplayNameButton)
                .DisposeWith(d);

            this
                .BindInteraction(ViewModel,
                    vm => vm.ShowFileDialog,
                    ShowFileDialogInteraction)
                .DisposeWith(d);

            this
                .BindInteraction(ViewModel,
                    vm => vm.CloseWindow,
                    CloseWindowInteraction)
                .DisposeWith(d);

            this
                .Bind(ViewModel,
                    vm => vm.DisplayIconLetters,
                    v => v.iconCharactersTextBox.Text)
                .DisposeWith(d);

            this
                .Bind(ViewModel,
                    vm => vm.DisplayIconBackgroundIndex,
                    v => v.iconBackgroundComboBox.SelectedIndex)
                .DisposeWith(d);

            this
                .Bind(ViewModel,
                    vm => vm.DisplayName,
                    v => v.displayNameTextBox.Text)
                .DisposeWith(d);

            this
                .Bind(ViewModel,
                    vm => vm.Description,
                    v => v.descriptionTextBox.Text)
                .DisposeWith(d);

            // The stored icon bytes become a bitmap on each change, and nothing flows back to the
            // view model.
            this
                .OneWayBind(ViewModel,
                    vm => vm.TaskIcon,
                    v => v.contactIcon.Source,
                    value => value.ConvertByteArrayToBitmap())
                .DisposeWith(d);

            // CheckData also writes errorTextBlock.Text directly, so the text shown is whichever
            // of this binding or the check wrote last.
            this
                .OneWayBind(ViewModel,
                    vm => vm.ErrorText,
                    v => v.errorTextBlock.Text)
                .DisposeWith(d);

            this
                .OneWayBind(ViewModel,
                    vm => vm.Contact.MasterContactDisplayName,
                    v => v.connectionDisplayNameTextBlock.Text)
                .DisposeWith(d);

            this
                .OneWayBind(ViewModel,
                    vm => vm.Contact.TaskNameOnMaster,
                    v => v.storedProjectNameTextBlock.Text)
                .DisposeWith(d);

            this
                .OneWayBind(ViewModel,
                    vm => vm.Contact.IdInMaster,
                    v => v.storedProjectIdTextBlock.Text)
                .DisposeWith(d);
        });
    }

    #region EventHandlers

    private IObservable<Unit> CloseWindowInteraction(IInteractionContext<Unit, Unit> interaction)
    {
        // The output is set on the main thread before Close is called there.
        return Observable.Start(() =>
        {
            interaction.SetOutput(Unit.Default);
            Close();
        }, RxApp.MainThreadScheduler);
    }

    private async Task<IObservable<Unit>> ShowFileDialogInteraction(IInteractionContext<FileDialogArgs, string> interaction)
    {
        var fileDialogArgs = interaction.Input;
        var topLevel = GetTopLevel(this);

        // Starts with the incoming file name, so a cancelled picker, a missing top level or a
        // rejected icon returns the old path unchanged.
        var newPath = fileDialogArgs.FileName;

        if (topLevel != null)
        {
            var filters = new List<FilePickerFileType>();

            foreach (var filter in fileDialogArgs.Filters)
            {
                // Filter extensions arrive without a wildcard; for example "png" becomes the
                // pattern "*.png".
                var extensions = new string[filter.Extensions.Count];

                for (var i = 0; i < filter.Extensions.Count; i++)
                    extensions[i] = $"*.{filter.Extensions[i]}";

                var type = new FilePickerFileType(filter.FilterName)
                {
                    Patterns = extensions
                };

                filters.Add(type);
            }

            var fileOptions = new FilePickerOpenOptions
            {
                Title = LocalizationUI.Resources.FileDialog_ChooseFile,
                AllowMultiple = false,
                FileTypeFilter = filters
            };

            var path = await topLevel.StorageProvider.OpenFilePickerAsync(fileOptions);
            // An empty result means nothing was chosen, and newPath keeps its starting value.
            if (path != null && path.Count > 0)
            {
                switch (fileDialogArgs.FileType)
                {
                    // PNG files are taken with no size check and leave _iconSizeIsTooBig as it
                    // was.
                    case DialogArgsFileType.Png:
                        newPath = path[0].Path.LocalPath;
                        break;
                    case DialogArgsFileType.Icon:
                        var fileInfo = new FileInfo(path[0].Path.LocalPath);
                        // Example: 1,572,864 bytes / 1,048,576 = 1.5, which is above 1, so the
                        // file is refused. A file of exactly 1,048,576 bytes gives 1.0 and is
                        // accepted.
                        _iconSizeIsTooBig = fileInfo.Length / (double)BytesInOneMegabyte > MaxIconSize;
                        newPath = !_iconSizeIsTooBig ? path[0].Path.LocalPath : newPath = fileDialogArgs.FileName;

                        break;
                }
            }

            // Revalidates so a size error appears or clears right after the pick. This is skipped
            // when no top level was found.
            CheckData();
        }

        return Observable.Start(() =>
        {
            interaction.SetOutput(newPath);
        }, RxApp.MainThreadScheduler);
    }

    private void EditTextBox_KeyUpEvent(object? sender, KeyEventArgs e)
    {
        CheckData();
    }

    private void IconLettersTextBox_KeyUpEvent(object? sender, KeyEventArgs e)
    {
        CheckData();
    }

    #endregion
    
    /// <summary>
    /// Checks the rules in a fixed order and stops at the first failure, so only one message shows
    /// at a time. The order is: icon size, empty then invalid icon letters, empty name, name
    /// length, description length, then the name character rules, and finally a name already in
    /// use. All checks read the controls' current Text except IsNameOccupied, which comes from the
    /// view model.
    /// </summary>
    private void CheckData()
    {
        var displayIconLetters = iconCharactersTextBox.Text; 
        
        if (_iconSizeIsTooBig)
        {
            DisableSaveButton(string.Format(LocalizationUI.Resources.EditContactWindow_IconSizeIsTooBig, MaxIconSize));
            return;
        }
        if (string.IsNullOrWhiteSpace(displayIconLetters))
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexEmptyIconCharacters);
            return;
        }
        if (!ContactHelper.ContactCharactersRegex.IsMatch(displayIconLetters))
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexInvalidIconCharacters);
            return;
        }

        var name = displayNameTextBox.Text;

        if (string.IsNullOrWhiteSpace(name))
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexEmptyTaskDisplayName);
            return;
        }

        // A 33-character name fails here even if its characters are valid, because length is
        // checked before the character patterns.
        if (name.Length > TaskContactDisplayNameMaxLength)
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexLongContactDisplayName);
            return;
        }

        // An empty or null description passes; only more than 200 characters fails.
        if (!string.IsNullOrEmpty(descriptionTextBox.Text!) && descriptionTextBox.Text!.Length > TaskContactDescriptionMaxLength)
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexLongTaskDescription);
            return;
        }
        if (!ContactHelper.ContactDisplayNameRegex.IsMatch(name))
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexInvalidTaskDisplayNameCharacters);
            return;
        }
        // Unlike the check above, where a non-match fails, here a match fails; both cases show the
        // same message.
        if (ContactHelper.TaskContactDisplayNameReplaceRegex.IsMatch(name))
        {
            DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexInvalidTaskDisplayNameCharacters);
            return;
        }

        // The view model decides name clashes, and this line requires ViewModel to be set.
        if (ViewModel!.IsNameOccupied)
        {
            DisableSaveButton(LocalizationUI.Resources.EditContact_NameOccupied);
            return;
        }

        EnableSaveButton();
    }
    
    private void DisableSaveButton(string message)
    {
        // The message is always replaced. If the button is already disabled, the method returns
        // before touching visibility and leaves it as it was.
        errorTextBlock.Text = message;
        if (!applyChangesButton.IsEnabled) return;
        applyChangesButton.IsEnabled = false;
        errorTextBlock.IsVisible = true;
    }
    
    private void EnableSaveButton()
    {
        // Hides and empties the message before re-enabling the button, undoing everything
        // DisableSaveButton set.
        errorTextBlock.IsVisible = false;
        errorTextBlock.Text = string.Empty;
        applyChangesButton.IsEnabled = true;
    }
}
