/*
 * Shows the product version, the ID and the license details in text blocks, wires the copy, add,
 * delete and close buttons to view model commands, and answers the view model's deletion prompts
 * with message boxes. Every binding and interaction handler is created inside WhenActivated and
 * disposed with that activation, so they exist only while the view is active.
 */
using ReactiveUI;
using Studio.Assistive;
using Studio.ViewModels;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using UI;
using UI.Windows;

namespace Studio.Views
{
    /// <summary>
    /// Interaction logic for AboutProductView.xaml
    /// </summary>
    public sealed partial class AboutProductView : ReactiveUserControl<AboutProductViewModel>
    {
        public AboutProductView()
        {
            this.InitializeComponent();
            this.WhenActivated
            (
                d =>
                {
                    this.OneWayBind(ViewModel, vm => vm.ProductVersion, v => v.VersionContentTextBlock.Text).DisposeWith(d);
                    this.OneWayBind(ViewModel, vm => vm.Guid, v => v.IDContentTextBlock.Text).DisposeWith(d);
                    // A licensed status shows only the date range; any other status puts the
                    // localized demo-mode label and a space before it. The range comes from
                    // ViewModel each time LicenseInfo changes.
                    this.OneWayBind(ViewModel, vm => vm.LicenseInfo,
                                    v => v.LicenseContentTextBlock.Text,
                                    licenseInfo => licenseInfo.Status == QLicense.LicenseStatus.Licensed ?
                                                     ViewModel.GetLicenceDateRange() : LocalizationUI.UIElements.AboutWindow_LicenseContentLabel_DemoMode + ' ' + ViewModel.GetLicenceDateRange()).DisposeWith(d);

                    // Shows nothing when there is no entity or its type is Invalid; otherwise
                    // shows the type name in parentheses.
                    this.OneWayBind(ViewModel, vm => vm.LicenseInfo,
                                v => v.LicenseTypeTextBlock.Text,
                                licenseInfo => licenseInfo.Entity == null || licenseInfo.Entity.LicenseType == QLicense.LicenseTypes.Invalid ? string.Empty : $"({licenseInfo.Entity.LicenseType})").DisposeWith(d);

                    this.BindCommand(ViewModel, vm => vm.CopyGuid, v => v.CopyIdButton).DisposeWith(d);
                    this.BindCommand(ViewModel, vm => vm.AddLicense, v => v.LicenseAddButton).DisposeWith(d);
                    // The Add button's visibility follows CanAddLicense, and the Delete button's
                    // visibility follows CanDeleteLicense below.
                    this.OneWayBind(ViewModel, vm => vm.CanAddLicense, v => v.LicenseAddButton.Visibility).DisposeWith(d);
                    this.BindCommand(ViewModel, vm => vm.DeleteLicense, v => v.LicenseDeleteButton).DisposeWith(d);
                    this.OneWayBind(ViewModel, vm => vm.CanDeleteLicense, v => v.LicenseDeleteButton.Visibility).DisposeWith(d);
                    // Both interactions reach these handlers only while the view is activated.
                    this.BindInteraction(ViewModel, vm => vm.ConfirmLicenseDeletion, ConfirmLicenseDeletionHandler).DisposeWith(d);
                    this.BindInteraction(ViewModel, vm => vm.ShowDeletionResult, ShowDeletionResultHandler).DisposeWith(d);

                    this.BindCommand(ViewModel, vm => vm.CloseViewCommand, v => v.CloseBtn).DisposeWith(d);
                }
            );
        }

        /// <summary>
        /// Blocks on a Yes/No box and reports true only for Yes, so closing the box any other way
        /// counts as No.
        /// </summary>
        private IObservable<System.Reactive.Unit> ConfirmLicenseDeletionHandler(IInteractionContext<System.Reactive.Unit, bool> interaction)
        {
            var result = MessageBoxes.Show(this.GetWindow(), LocalizationUI.Messages.MessageBox_AboutWindow_DeleteLicense_Message, LocalizationUI.Messages.MessageBox_AboutWindow_DeleteLicense_Caption, MessageBoxButton.YesNo);

            interaction.SetOutput(result == MessageBoxResult.Yes);

            // A single Unit completes the handler right after the output is set.
            return Observable.Return(System.Reactive.Unit.Default);
        }

        private IObservable<System.Reactive.Unit> ShowDeletionResultHandler(IInteractionContext<(bool, string), System.Reactive.Unit> interaction)
        {
            // The error text is used only on failure, where it is appended directly after the
            // localized error prefix.
            var (isSuccessful, error) = interaction.Input;

            if (isSuccessful)
            {
                MessageBoxes.Show(this.GetWindow(), LocalizationUI.Messages.MessageBox_AboutWindow_DeleteLicenseSuccess_Message, LocalizationUI.Messages.MessageBox_AboutWindow_DeleteLicenseSuccess_Caption, MessageBoxButton.OK);
            }
            else
            {
                MessageBoxes.ShowError(this.GetWindow(), LocalizationUI.Messages.MessageBox_AboutWindow_DeleteLicenseError_Error + error, LocalizationUI.Messages.MessageBox_AboutWindow_DeleteLicenseError_Caption, "", false);
            }

            // The output must be set for ReactiveUI to treat the interaction as handled, even
            // though Unit carries no data.
            interaction.SetOutput(System.Reactive.Unit.Default);

            return Observable.Return(System.Reactive.Unit.Default);
        }

        private void EvvivioKbStudioActivationHyperlink_Click(object sender, RoutedEventArgs e)
        {
            KnowledgeBaseManager.OpenActivationInstructionsPage();
            // Marking the event handled stops the routed click from travelling further up the
            // element tree.
            e.Handled = true;
        }
    }
}
