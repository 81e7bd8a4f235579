/*
 * Edit window for a task contact that re-validates the user's input after every key release and
 * after an icon file is chosen, enabling or disabling the apply button and showing the first error
 * found. The constructor fills the control fields, wires key, pointer and hotkey handlers, and on
 * activation binds commands, interactions and properties to the view model. The view model asks
 * the view to pick a file or to close through interactions. The file dialog handler stores whether
 * the picked image is over the size limit in a field that CheckData reads before any other check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Converters;
using Runner.Core.Arguments;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Visual;
using Runner.Core.ViewModels;
using Runner.LocalizationUI;
using static Runner.LocalizationUI.Resources;

namespace Runner.Views;

[ViewContract("EditContact")]
public class EditMasterTaskContactView : ReactiveWindow<EditMasterTaskContactViewModel>
{
    private static readonly int TaskContactDisplayNameMaxLength = 32;
    private static readonly int TaskContactDescriptionMaxLength = 200;
    /// <summary>
    /// Limit in megabytes: the image branch of the file dialog divides the file length by
    /// BytesInOneMegabyte before comparing, and CheckData puts this number into the error text.
    /// </summary>
    private static readonly int MaxIconSize = 1;
    private static readonly int BytesInOneMegabyte = 1048576;
    /// <summary>
    /// Written only by the image branch of the file dialog and read first by CheckData, so while it
    /// is true every other validation message is hidden behind the size error.
    /// </summary>
    private bool _iconSizeIsTooBig;

    internal TextBlock connectionDisplayNameHeaderTextBlock;
    internal TextBlock connectionDisplayNameTextBlock;
    internal TextBlock versionHeaderTextBlock;
    internal TextBlock versionTextBlock;
    internal TextBlock rollbackVersionTextBlock;
    internal TextBlock rollbackMessageTextBlock;
    internal TextBlock downloadDateTimeNameHeaderTextBlock;
    internal TextBlock downloadDateTimeNameTextBlock;
    internal Image contactIcon;
    internal Button changeIconPathButton;
    internal TextBlock iconBackgroundHeaderTextBlock;
    internal ComboBox iconBackgroundComboBox;
    internal TextBlock iconCharactersHeaderTextBlock;
    internal TextBox iconCharactersTextBox;
    internal TextBlock displayNameHeaderTextBlock;
    internal TextBox displayNameTextBox;
    internal TextBlock storedProjectNameHeaderTextBlock;
    internal TextBlock storedProjectNameTextBlock;
    internal TextBlock storedProjectIdHeaderTextBlock;
    internal TextBlock storedProjectIdTextBlock;
    internal TextBlock descriptionHeaderTextBlock;
    internal TextBox descriptionTextBox;
    internal CheckBox writeRobotStepsToHistoryCheckBox;
    internal TextBlock errorTextBlock;
    internal Button applyChangesButton;
    internal Button cancelButton;

    public EditMasterTaskContactView()
    {
        InitializeComponent();
        
        // Each entry is a bitmap built from one colour byte array, and the selected index is bound
        // two-way to DisplayIconBackgroundIndex, so the list order decides which colour an index
        // means.
        iconBackgroundComboBox.ItemsSource = IconHelper.GetArrayByteColors().Select(value => value.ConvertByteArrayToBitmap());

        // Both text boxes run the same full validation on each key release, so editing either
        // field can clear or raise an error for the other.
        displayNameTextBox.AddHandler(KeyUpEvent, EditTextBox_KeyUpEvent, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        descriptionTextBox.AddHandler(KeyUpEvent, EditTextBox_KeyUpEvent, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        iconCharactersTextBox.AddHandler(KeyUpEvent, IconLettersTextBox_KeyUpEvent, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        // Registered for the tunnel phase, so the handler runs as the press travels down to the
        // text block.
        rollbackVersionTextBlock.AddHandler(PointerPressedEvent, RollbackHandler, RoutingStrategies.Tunnel);
        
        HotKeyManager.SetHotKey(applyChangesButton, new KeyGesture(Key.Enter, KeyModifiers.None));
        HotKeyManager.SetHotKey(cancelButton, new KeyGesture(Key.Escape, KeyModifiers.None));

        // Every binding is handed to d so it is disposed when the view is deactivated.
        this.WhenActivated(d =>
        {
            d(this.BindCommand(ViewModel, vm => vm.CancelChangesCommand, v => v.cancelButton));
            d(this.BindCommand(ViewModel, vm => vm.ApplyChangesCommand, v => v.applyChangesButton));
            d(this.BindCommand(ViewModel, vm => vm.ChangeIconPathCommand, v => v.changeIconPathButton));

            d(this.BindInteraction(ViewModel, vm => vm.ShowFileDialog, ShowFileDialogInteraction));
            d(this.BindInteraction(ViewModel, vm => vm.CloseWindow, CloseWindowInteraction));
            
            d(this.Bind( ViewModel, vm => vm.DisplayIconLetters, v => v.iconCharactersTextBox.Text));
            d(this.Bind(ViewModel, vm => vm.DisplayIconBackgroundIndex, v => v.iconBackgroundComboBox.SelectedIndex));
            d(this.Bind(ViewModel, vm => vm.DisplayName, v => v.displayNameTextBox.Text));
            d(this.Bind(ViewModel, vm => vm.Description, v => v.descriptionTextBox.Text));
            d(this.Bind(ViewModel, vm => vm.WriteRobotStepsToHistory, v => v.writeRobotStepsToHistoryCheckBox.IsChecked));
            
            // TaskIcon holds raw bytes, which the converter turns into a bitmap for the image
            // control.
            d(this.OneWayBind(ViewModel, vm => vm.TaskIcon, v => v.contactIcon.Source, 
                value => BitmapExtension.ConvertByteArrayToBitmap(value)));
            d(this.OneWayBind(ViewModel, vm => vm.ErrorText, v => v.errorTextBlock.Text));
            d(this.OneWayBind(ViewModel, vm => vm.StoredMasterConnectionName, v => v.connectionDisplayNameTextBlock.Text));
            d(this.OneWayBind(ViewModel, vm => vm.StoredMasterProjectId, v => v.storedProjectIdTextBlock.Text));
            d(this.OneWayBind(ViewModel, vm => vm.StoredMasterProjectName, v => v.storedProjectNameTextBlock.Text));
            d(this.OneWayBind(ViewModel, vm => vm.DownloadDateTime, v => v.downloadDateTimeNameTextBlock.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Version, v => v.versionTextBlock.Text));
            // The version is inserted into a localized template before display, and the text
            // block's visibility follows HasRollback.
            d(this.OneWayBind(ViewModel, vm => vm.RollbackVersion, v => v.rollbackVersionTextBlock.Text, 
                version => string.Format(EditMasterTaskContactView_RollbackProjectVersion, version)));
            d(this.OneWayBind(ViewModel, vm => vm.HasRollback, v => v.rollbackVersionTextBlock.IsVisible));
        });
    }

#region Handlers

    /// <summary>
    /// Reacts only to the left button and shows the rollback message only when RollbackProjectAsync
    /// reports success; nothing here hides the message again.
    /// </summary>
    private async void RollbackHandler(object? sender, PointerPressedEventArgs e)
    {
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            if (ViewModel != null)
            {
                if (await ViewModel.RollbackProjectAsync())
                {
                    rollbackMessageTextBlock.IsVisible = true;
                }
            }
        }
    }

    /// <summary>
    /// Sets the output and closes the window on the main-thread scheduler, so the close call runs
    /// on the UI thread.
    /// </summary>
    private IObservable<Unit> CloseWindowInteraction(IInteractionContext<Unit, Unit> interaction)
    {
        return System.Reactive.Linq.Observable.Start(() =>
        {
            interaction.SetOutput(Unit.Default);
            Close();
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// newPath starts as the requested file name, so a missing top level, a cancelled picker or an
    /// oversized image all hand the original name back to the view model.
    /// </summary>
    private async System.Threading.Tasks.Task<IObservable<Unit>> ShowFileDialogInteraction(
        IInteractionContext<FileDialogArgs, string> interaction)
    {
        var args = interaction.Input;
        var storageProvider = TopLevel.GetTopLevel(this);
        var newPath = args.FileName;
        
        if (storageProvider != null)
        {
            var fileTypes = new List<FilePickerFileType>();

            foreach (var fileDialogFilter in args.Filters)
            {
                var fileExtensions = new string[fileDialogFilter.Extensions.Count];

                for (int i = 0; i < fileDialogFilter.Extensions.Count; i++)
                {
                    // Each bare extension becomes a glob pattern, e.g. the extensions "png" and
                    // "jpg" become "*.png" and "*.jpg".
                    fileExtensions[i] = "*." + fileDialogFilter.Extensions[i];
                }

                var fileType = new FilePickerFileType(fileDialogFilter.FilterName)
                {
                    Patterns = fileExtensions
                };
                
                fileTypes.Add(fileType);
            }
            
            var filePickerOpenOptions = new FilePickerOpenOptions
            {
                Title = FileDialog_ChooseFile,
                AllowMultiple = false,
                FileTypeFilter = fileTypes
            };

            // AllowMultiple is false, so only the first entry of the result is used below.
            var fileDialogResult = await storageProvider.StorageProvider.OpenFilePickerAsync(filePickerOpenOptions);
            
            // An empty or null result, as when the picker is cancelled, skips both cases and
            // leaves newPath unchanged.
            if (fileDialogResult != null && fileDialogResult.Count > 0)
            {
                switch (args.FileType)
                {
                    // Takes the local path of the picked file, not of a folder, since the picker
                    // opened above selects files.
                    case DialogArgsFileType.Folder:
                    {
                        newPath = fileDialogResult[0].Path.LocalPath;
                            break;
                    }
                    case DialogArgsFileType.Image:
                    {
                       var fileInfo =  new System.IO.FileInfo(fileDialogResult[0].Path.LocalPath);
                        // Example: a 1,572,864-byte file gives 1572864 / 1048576 = 1.5, which is
                        // greater than 1, so it is too big; a file of exactly 1,048,576 bytes
                        // gives 1.0 and is accepted.
                        _iconSizeIsTooBig = (double) fileInfo.Length / BytesInOneMegabyte > MaxIconSize;
                        // When the image is too big, the original file name is kept instead of the
                        // picked path.
                        newPath = !_iconSizeIsTooBig ? fileDialogResult[0].Path.LocalPath : newPath = args.FileName;
                        break;
                    }
                }
            }
                
            // Re-validating here makes the size error appear or clear at once, without waiting for
            // a key press.
            CheckData();
        }

        // The chosen path is delivered to the view model on the main-thread scheduler.
        return System.Reactive.Linq.Observable.Start(() =>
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

#region Methods

    private void EnableSaveButton()
    {
        errorTextBlock.IsVisible = false;
        errorTextBlock.Text = string.Empty;
        applyChangesButton.IsEnabled = true;
    }

    /// <summary>
    /// The message text is always replaced, but the error block is made visible only on the switch
    /// from enabled to disabled.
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
    /// Checks run in a fixed order and stop at the first failure, so only one message shows at a
    /// time. For example, a 40-character name with invalid characters reports the length error,
    /// because the length check comes before the character checks.
    /// </summary>
    private void CheckData()
    {
        string? displayIconLetters = iconCharactersTextBox.Text;

        if (_iconSizeIsTooBig)
        {
            DisableSaveButton(string.Format(EditContactWindow_IconSizeIsTooBig, MaxIconSize));
            return;
        }

        if (string.IsNullOrWhiteSpace(displayIconLetters))
        {
            DisableSaveButton(EditContactWindow_RegexEmptyIconCharacters);
            return;
        }

        if (!ContactHelper.ContactCharactersRegex.IsMatch(displayIconLetters))
        {
            DisableSaveButton(EditContactWindow_RegexInvalidIconCharacters);
            return;
        }

        string? taskNameString = displayNameTextBox.Text;

        if (string.IsNullOrWhiteSpace(taskNameString))
        {
            DisableSaveButton(EditContactWindow_RegexEmptyTaskDisplayName);
            return;
        }
        
        if (taskNameString.Length > TaskContactDisplayNameMaxLength)
        {
            DisableSaveButton(EditContactWindow_RegexLongContactDisplayName);
            return;
        }
        
        // An empty or null description passes, and only descriptions over 200 characters are
        // rejected.
        if (!string.IsNullOrEmpty(descriptionTextBox.Text) && 
            descriptionTextBox.Text.Length > TaskContactDescriptionMaxLength)
        {
            DisableSaveButton(EditContactWindow_RegexLongTaskDescription);
            return;
        }

        // The name must match the allowed-characters pattern.
        if (!ContactHelper.ContactDisplayNameRegex.IsMatch(taskNameString))
        {
            DisableSaveButton(EditContactWindow_RegexInvalidTaskDisplayNameCharacters);
            return;
        }
        
        // A match of the replace pattern also rejects the name, with the same invalid-characters
        // message as the check above.
        if(ContactHelper.TaskContactDisplayNameReplaceRegex.IsMatch(taskNameString))
        {
            DisableSaveButton(EditContactWindow_RegexInvalidTaskDisplayNameCharacters);
            return;
        }
        
        // Relies on ViewModel being set, and uses the view model's flag for whether another
        // contact already has this name.
        if (ViewModel!.IsNameOccupied)
        {
            DisableSaveButton(EditContact_NameOccupied);
            return;
        }

        EnableSaveButton();
    }

    /// <summary>
    /// With loadXaml false the markup is not loaded, and each lookup then depends on whatever name
    /// scope already exists. A name that is not found leaves its field null, which the constructor
    /// would then dereference.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        connectionDisplayNameHeaderTextBlock = this.FindNameScope()?.Find<TextBlock>("connectionDisplayNameHeaderTextBlock");
        connectionDisplayNameTextBlock = this.FindNameScope()?.Find<TextBlock>("connectionDisplayNameTextBlock");
        versionHeaderTextBlock = this.FindNameScope()?.Find<TextBlock>("versionHeaderTextBlock");
        versionTextBlock = this.FindNameScope()?.Find<TextBlock>("versionTextBlock");
        rollbackVersionTextBlock = this.FindNameScope()?.Find<TextBlock>("rollbackVersionTextBlock");
        rollbackMessageTextBlock = this.FindNameScope()?.Find<TextBlock>("rollbackMessageTextBlock");
        downloadDateTimeNameHeaderTextBlock = this.FindNameScope()?.Find<TextBlock>("downloadDateTimeNameHeaderTextBlock");
        downloadDateTimeNameTextBlock = this.FindNameScope()?.Find<TextBlock>("downloadDateTimeNameTextBlock");
        contactIcon = this.FindNameScope()?.Find<Image>("contactIcon");
        changeIconPathButton = this.FindNameScope()?.Find<Button>("changeIconPathButton");
        iconBackgroundHeaderTextBlock = this.FindNameScope()?.Find<TextBlock>("iconBackgroundHeaderTextBlock");
        iconBackgroundComboBox = this.FindNameScope()?.Find<ComboBox>("iconBackgroundComboBox");
        iconCharactersHeaderTextBlock = this.FindNameScope()?.Find<TextBlock>("iconCharactersHeaderTextBlock");
        iconCharactersTextBox = this.FindNameScope()?.Find<TextBox>("iconCharactersTextBox");
        displayNameHeaderTextBlock = this.FindNameScope()?.Find<TextBlock>("displayNameHeaderTextBlock");
        displayNameTextBox = this.FindNameScope()?.Find<TextBox>("displayNameTextBox");
        storedProjectNameHeaderTextBlock = this.FindNameScope()?.Find<TextBlock>("storedProjectNameHeaderTextBlock");
        storedProjectNameTextBlock = this.FindNameScope()?.Find<TextBlock>("storedProjectNameTextBlock");
        storedProjectIdHeaderTextBlock = this.FindNameScope()?.Find<TextBlock>("storedProjectIdHeaderTextBlock");
        storedProjectIdTextBlock = this.FindNameScope()?.Find<TextBlock>("storedProjectIdTextBlock");
        descriptionHeaderTextBlock = this.FindNameScope()?.Find<TextBlock>("descriptionHeaderTextBlock");
        descriptionTextBox = this.FindNameScope()?.Find<TextBox>("descriptionTextBox");
        writeRobotStepsToHistoryCheckBox = this.FindNameScope()?.Find<CheckBox>("writeRobotStepsToHistoryCheckBox");
        errorTextBlock = this.FindNameScope()?.Find<TextBlock>("errorTextBlock");
        applyChangesButton = this.FindNameScope()?.Find<Button>("applyChangesButton");
        cancelButton = this.FindNameScope()?.Find<Button>("cancelButton");
    }

#endregion
}
