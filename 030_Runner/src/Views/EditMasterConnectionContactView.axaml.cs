/*
 * A dialog window for creating or editing a master connection contact. The constructor first fills
 * the control fields through InitializeComponent, then hooks key-up on the four text boxes and
 * maps Enter and Escape to the apply and cancel buttons. On activation it binds commands and the
 * close interaction, two-way binds the editable fields, one-way binds the two status texts, and
 * subscribes to three view model flags that drive text colors and captions. CheckData validates
 * the text boxes and either enables the apply button or disables it and shows the first error
 * found.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Core.Contacts;
using Runner.Core.Statuses;
using Runner.Core.ViewModels;

namespace Runner.Views
{
    public class EditMasterConnectionContactView : ReactiveWindow<EditMasterConnectionViewModel>
    {
        internal Image contactIcon;
        internal TextBlock viewWindowTextBlock;
        internal TextBlock displayNameHeaderTextBlock;
        internal TextBox displayNameTextBox;
        internal TextBlock addressHeaderTextBlock;
        internal TextBox addressTextBox;
        internal TextBlock loginHeaderTextBlock;
        internal TextBox loginTextBox;
        internal TextBlock passwordHeaderTextBlock;
        internal TextBox passwordTextBox;
        internal Button showPasswordButton;
        internal CheckBox autoconnectCheckBox;
        internal Button connectionTestButton;
        internal TextBlock connectionTestTextBlock;
        internal TextBlock masterVersionTextBlock;
        internal TextBlock errorTextBlock;
        internal Button applyButton;
        internal Button cancelButton;

        /// <summary>
        /// Names longer than this fail validation, so a 33-character name disables apply while a
        /// 32-character one can pass.
        /// </summary>
        private static readonly int ConnectionContactDisplayNameMaxLength = 32;

        public EditMasterConnectionContactView()
        {
            this.InitializeComponent();
            // Direct plus Bubble routing lets the handler see key releases raised on the box
            // itself and those bubbling up from inside it. These handlers and the hotkeys use the
            // control fields, so InitializeComponent must run first.
            this.displayNameTextBox.AddHandler(KeyUpEvent, Fields_KeyUpEvent, Avalonia.Interactivity.RoutingStrategies.Direct | Avalonia.Interactivity.RoutingStrategies.Bubble);
            this.addressTextBox.AddHandler(KeyUpEvent, Fields_KeyUpEvent, Avalonia.Interactivity.RoutingStrategies.Direct | Avalonia.Interactivity.RoutingStrategies.Bubble);
            this.loginTextBox.AddHandler(KeyUpEvent, Fields_KeyUpEvent, Avalonia.Interactivity.RoutingStrategies.Direct | Avalonia.Interactivity.RoutingStrategies.Bubble);
            this.passwordTextBox.AddHandler(KeyUpEvent, Fields_KeyUpEvent, Avalonia.Interactivity.RoutingStrategies.Direct | Avalonia.Interactivity.RoutingStrategies.Bubble);
            HotKeyManager.SetHotKey(this.applyButton, new KeyGesture(Key.Enter, KeyModifiers.None));
            HotKeyManager.SetHotKey(this.cancelButton, new KeyGesture(Key.Escape, KeyModifiers.None));

            // Everything registered here is added to disposables, so it is removed when the window
            // is deactivated and registered again on the next activation.
            this.WhenActivated(disposables =>
            {
                this.BindCommand(this.ViewModel, x => x.CancelChangesCommand, x => x.cancelButton)
                .DisposeWith(disposables);

                this.BindCommand(this.ViewModel, x => x.ApplyChangesCommand, x => x.applyButton)
                .DisposeWith(disposables);

                this.BindCommand(this.ViewModel, x => x.ConnectionTestCommand, x => x.connectionTestButton)
                .DisposeWith(disposables);

                // When the view model raises CloseWindow, CloseWindowInteraction handles it and
                // closes this window.
                this.BindInteraction(this.ViewModel, x => x.CloseWindow, CloseWindowInteraction)
                .DisposeWith(disposables);

                this.Bind(ViewModel,
                    vm => vm.DisplayName,
                    view => view.displayNameTextBox.Text)
                    .DisposeWith(disposables);

                this.Bind(ViewModel,
                    vm => vm.Address,
                    view => view.addressTextBox.Text)
                    .DisposeWith(disposables);

                this.Bind(ViewModel,
                    vm => vm.Login,
                    view => view.loginTextBox.Text)
                    .DisposeWith(disposables);

                this.Bind(ViewModel,
                    vm => vm.Password,
                    view => view.passwordTextBox.Text)
                    .DisposeWith(disposables);

                this.Bind(ViewModel,
                    vm => vm.AutoConnect,
                    view => view.autoconnectCheckBox.IsChecked)
                    .DisposeWith(disposables);
                
                this.OneWayBind(ViewModel,
                    vm => vm.ConnectionTestText,
                    view => view.connectionTestTextBlock.Text)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.MasterVersionText,
                    view => view.masterVersionTextBlock.Text)
                    .DisposeWith(disposables);

                // WhenAnyValue emits the current value on subscription, so the color is set as
                // soon as the window activates, not only after a later change.
                this.WhenAnyValue(x => x.ViewModel!.IsMasterVersionOk)
                    .Subscribe(x => SetColorForMasterVersion(x))
                    .DisposeWith(disposables);

                this.WhenAnyValue(x => x.ViewModel!.IsSuccessfulConnection)
                    .Subscribe(x => SetColorForConnectionTest(x))
                    .DisposeWith(disposables);

                // Because of the initial emission, this subscription also causes the first
                // CheckData run, which sets the apply button state before the user types anything.
                this.WhenAnyValue(x => x.ViewModel!.IsNewMasterConnection)
                    .Subscribe(x => SetTextForControls(x))
                    .DisposeWith(disposables);
            });
        }

        private void SetColorForMasterVersion(bool isMasterVersionOk)
        {
            // The status name passed to ColorGetter is chosen by the flag: true gives "Canceled",
            // false gives "Failed".
            string status = isMasterVersionOk ? "Canceled" : "Failed";
            masterVersionTextBlock.Foreground = new SolidColorBrush(ColorGetter.GetColor(status, ColorType.Status));
        }

        private void SetColorForConnectionTest(bool isConnectionTestOk)
        {
            // Uses the same status names as the master version color, with the same true and false
            // mapping.
            string status = isConnectionTestOk ? "Canceled" : "Failed";
            connectionTestTextBlock.Foreground = new SolidColorBrush(ColorGetter.GetColor(status, ColorType.Status));
        }

        private void SetTextForControls(bool isNewConnection)
        {
            this.applyButton.Content = isNewConnection ? LocalizationUI.Resources.Window_CreateButton : LocalizationUI.Resources.Window_SaveButton;
            this.viewWindowTextBlock.Text = isNewConnection ? LocalizationUI.Resources.EditMasterConnectionContactView_AddNewEvvivioMasterConnection : LocalizationUI.Resources.EditMasterConnectionContactView_EditEvvivioMasterConnection;

            // Revalidating here refreshes the apply button and error text every time the
            // new-or-edit flag changes.
            CheckData();
        }
        private IObservable<Unit> CloseWindowInteraction(IInteractionContext<Unit, Unit> interaction)
        {
            // The work is scheduled on the main thread scheduler so that Close runs on the UI
            // thread. The output is set before the window closes.
            return Observable.Start(() =>
            {
                interaction.SetOutput(Unit.Default);
                this.Close();
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Each key release in any of the four text boxes revalidates. Toggling the auto-connect
        /// checkbox does not trigger CheckData.
        /// </summary>
        private void Fields_KeyUpEvent(object? sender, KeyEventArgs e)
        {
            CheckData();
        }

        private void EnableSaveButton()
        {
            // Clears any message left by an earlier failed check.
            this.errorTextBlock.Text = string.Empty;
            this.applyButton.IsEnabled = true;
        }

        private void DisableSaveButton(string message)
        {
            this.errorTextBlock.Text = message;

            if (this.applyButton.IsEnabled)
            {
                this.applyButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure wins. For example, if both the
        /// name and the address are empty, only the empty-name message appears. The occupied-name
        /// check runs only after every field passes, and it is skipped when no view model is
        /// attached.
        /// </summary>
        private void CheckData()
        {
            // Reads the control text directly instead of the view model, so the result reflects
            // what is currently typed.
            string displayName = this.displayNameTextBox.Text;

            if (string.IsNullOrWhiteSpace(displayName))
            {
                this.DisableSaveButton(LocalizationUI.Resources.EditMasterConnectionContactView_RegexEmptyConnectionDisplayName);
                return;
            }
            else if (displayName.Length > ConnectionContactDisplayNameMaxLength)
            {
                // The name is not blank but is longer than ConnectionContactDisplayNameMaxLength.
                this.DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexLongContactDisplayName);
                return;
            }
            else if (!ContactHelper.ContactDisplayNameRegex.IsMatch(displayName))
            {
                // The name has an allowed length but contains characters rejected by
                // ContactHelper.ContactDisplayNameRegex.
                this.DisableSaveButton(LocalizationUI.Resources.EditContactWindow_RegexInvalidConnectionDisplayNameCharacters);
                return;
            }

            string address = this.addressTextBox.Text;

            if (string.IsNullOrWhiteSpace(address))
            {
                this.DisableSaveButton(LocalizationUI.Resources.EditMasterConnectionContactView_RegexEmptyConnectionAddress);
                return;
            }

            string login = this.loginTextBox.Text;

            if (string.IsNullOrWhiteSpace(login))
            {
                this.DisableSaveButton(LocalizationUI.Resources.EditMasterConnectionContactView_RegexEmptyConnectionLogin);
                return;
            }

            string password = this.passwordTextBox.Text;

            if (string.IsNullOrWhiteSpace(password))
            {
                this.DisableSaveButton(LocalizationUI.Resources.EditMasterConnectionContactView_RegexEmptyConnectionPassword);
                return;
            }
            else if (this.ViewModel != null && this.ViewModel.IsNameOccupied)
            {
                // Every field is filled, but the view model reports that the name is already
                // taken.
                this.DisableSaveButton(LocalizationUI.Resources.EditContact_NameOccupied);
                return;
            }

            this.EnableSaveButton();
        }

        /// <summary>
        /// With loadXaml false the markup is not loaded, and the fields are only looked up among
        /// existing controls. Each string must match a control name in the markup.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);

            this.contactIcon = this.FindControl<Image>("contactIcon");
            this.viewWindowTextBlock = this.FindControl<TextBlock>("viewWindowTextBlock");

            this.displayNameHeaderTextBlock = this.FindControl<TextBlock>("displayNameHeaderTextBlock");
            this.displayNameTextBox = this.FindControl<TextBox>("displayNameTextBox");

            this.addressHeaderTextBlock = this.FindControl<TextBlock>("addressHeaderTextBlock");
            this.addressTextBox = this.FindControl<TextBox>("addressTextBox");

            this.loginHeaderTextBlock = this.FindControl<TextBlock>("loginHeaderTextBlock");
            this.loginTextBox = this.FindControl<TextBox>("loginTextBox");

            this.passwordHeaderTextBlock = this.FindControl<TextBlock>("passwordHeaderTextBlock");
            this.passwordTextBox = this.FindControl<TextBox>("passwordTextBox");
            this.showPasswordButton = this.FindControl<Button>("showPasswordButton");

            this.autoconnectCheckBox = this.FindControl<CheckBox>("autoconnectCheckBox");

            this.connectionTestButton = this.FindControl<Button>("connectionTestButton");
            this.connectionTestTextBlock = this.FindControl<TextBlock>("connectionTestTextBlock");
            this.masterVersionTextBlock = this.FindControl<TextBlock>("masterVersionTextBlock");

            this.errorTextBlock = this.FindControl<TextBlock>("errorTextBlock");

            this.applyButton = this.FindControl<Button>("applyButton");
            this.cancelButton = this.FindControl<Button>("cancelButton");
        }
    }
}
