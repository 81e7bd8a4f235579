using DynamicData;
using ReactiveUI;
using Runner.Core.Arguments;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.OldData;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Localization;
using Runner.Core.MessageBox;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Util;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Tasks;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Runner.Core.ViewModels;

/// <summary>
/// Модель представления главного окна приложения.
/// </summary>
public partial class MainWindowViewModel : ViewModelBase, IActivatableViewModel
{
    #region Команды
    /// <summary>
    /// Показать окно магистрали.
    /// </summary>
    private async Task ShowMasterConnectionWindowAsync()
    {
        var masterConnectionContact = await ShowMasterConnectionWindowInteraction.Handle(null);

        // Null means the window was closed without creating a connection.
        if (masterConnectionContact is not null)
        {
            await AddNewMasterConnectionContactAsync(masterConnectionContact);
        }
    }

    /// <summary>
    /// Добавить пиксити-проект из файловой системы.
    /// </summary>
    private async Task AddEvvivioProjectFromFileSystemAsync()
    {
        var fileDialogArgs = new FileDialogArgs()
        {
            FileName = string.Empty,

            FileType = DialogArgsFileType.EvvivioProject,
        };

        var filter = new OpenFileDialogFilter()
        {
            FilterName = "Projects"
        };

        filter.Extensions.Add(PathBuilder.EvvivioProjectExtensions);
        fileDialogArgs.Filters.Add(filter);

        var path = await ShowFileDialogInteraction.Handle(fileDialogArgs);

        // A cancelled dialog yields an empty or whitespace path; nothing is added in that case.
        if (string.IsNullOrWhiteSpace(path))
            return;

        // Invalid paths stop here; ValidatePath is expected to inform the user itself.
        if (await ValidatePath(path) is false)
            return;

        await AddNewLocalTaskContactAsync(path);
    }

    /// <summary>
    /// Конфигурировать задачу.
    /// </summary>
    private async Task ConfigureTaskAsync(LocalTaskContactViewModel localTaskContactViewModel)
    {
        // Snapshot is taken before the edit dialog runs, because the dialog may change the same
        // contact instance that is later restored.
        var backData = new OldLocalTaskData();

        backData.CloneData(localTaskContactViewModel.Contact);

        var contact = await EditLocalTaskContactInteraction.Handle(localTaskContactViewModel.Contact);

        // Nothing is saved unless CompareData returns true for the edited contact.
        if (backData.CompareData(contact) is not true)
            return;

        try
        {
            // The previous display name is passed alongside the edited contact; the service
            // receives the name from before the edit as well as the new data.
            contact = await ContactService.EditLocalTaskContactAsync(contact, backData.DisplayName);

            await UpdateTaskContactAsync(localTaskContactViewModel, contact);
        }
        catch (Exception e)
        {
            // Rollback writes the snapshot taken before the dialog back into the contact, so a
            // failed save leaves the view model showing the old settings.
            backData.RestoreContact(contact);

            await _messagesManager.MakeAndSendErrorMessage(
                string.Format(Resources.MainWindowViewModel_ContactEditingError, e.Message),
                MessageReceiverContactType.Current, true);
        }
    }

#if RUNNER_FOREIGN_WINDOW_DESIGN // repeats EditConnectionsContacts (ContactEditingAndCommandExecution piece) in another design (child view models, UpdateMasterTaskContactAsync)
    /// <summary>
    /// Конфигурация контакта с подключением.
    /// </summary>
    private async Task ConfigureMasterConnectionAsync(MasterConnectionContactViewModel masterConnectionContactViewModel)
    {
        var backData = new OldMasterConnectionData();

        backData.CloneData(masterConnectionContactViewModel.Contact);

        var contact = await EditMasterConnectionContactInteraction.Handle(masterConnectionContactViewModel.Contact);

        try
        {
            // Asymmetric with task editing: here the service call and child updates run only when
            // CompareData returns true, and that check sits inside the try, so a throw from it is
            // also rolled back and reported.
            if (backData.CompareData(contact))
            {
                contact = await ContactService.EditMasterConnectionContactAsync(contact, backData.DisplayName);

                SetMasterConnectionDataToViewModel(masterConnectionContactViewModel, contact);

                foreach (var child in masterConnectionContactViewModel.ChildContactViewModels)
                {
                    if (child is MasterTaskContactViewModel masterTaskContactViewModel)
                    {
                        // Each task under this connection is re-saved against the edited
                        // connection; an exception here aborts the remaining children and triggers
                        // the rollback below.
                        var taskContact = await ContactService.UpdateMasterTaskContactAsync(masterTaskContactViewModel.Contact, contact);

                        /* UI-поток может не пустить колеса, если будет попытка обработать множество событий без задержек. */
                        await Task.Delay(10);

                        // Child view model updates are marshalled to the UI thread; the service
                        // call above runs on the current context, one child at a time.
                        MainThreadInvokeNeeded(() => UpdateMasterTaskContactAsync(masterTaskContactViewModel, taskContact));
                    }
                }
            }
        }
        catch (Exception e)
        {
            backData.RestoreContact(contact);

            await _messagesManager.MakeAndSendErrorMessage(
                string.Format(Resources.MainWindowViewModel_ContactEditingError, e.Message));
        }
    }
#endif

    /// <summary>
    /// Очистить историю.
    /// </summary>
    /// <param name="contactDisplayName">Отображаемое имя контакта.</param>
    private async Task ClearHistoryAsync(string? contactDisplayName)
    {
        // No contact name means there is nothing to clear and no prompt is shown.
        if (string.IsNullOrEmpty(contactDisplayName))
            return;

        var dialogResult = await ShowMessageBoxInteraction.Handle(new MessageBoxArgs()
        {
            Message = string.Format(Resources.MainWindowViewModel_ClearHistory_Message, contactDisplayName),

            Header = Resources.MainWindowViewModel_ClearHistory_Header,

            Buttons = MessageBoxButtons.YesNo,
            MessageBoxImage = SelectedContactViewModel!.ContactIcon
        });

        // Only an explicit Yes clears history; No or closing the box keeps it.
        if (dialogResult.Equals(DialogResult.Yes))
        {
            await _messagesManager.ClearHistoryAsync(ActiveChatViewModel!, SelectedContactViewModel.Contact);

            // Reloads the chat so the cleared history disappears from the view.
            await LoadChatHistoryAndLaunchesAsync();
        }
    }
    #endregion

    #region Методы

    /// <summary>
    /// Диалог удаления.
    /// </summary>
    /// <param name="message">Сообщение.</param>
    /// <param name="contactDisplayName">Отображаемое имя контакта.</param>
    /// <param name="image">Изображение.</param>
    /// <returns>Диалоговый результат.</returns>
    private async Task<DialogResult> RemoveViewModelContactDialogAsync(string message, string contactDisplayName, byte[] image)
    {
        var dialogResult = await ShowMessageBoxInteraction.Handle(new MessageBoxArgs
        {
            Message = string.Format(message, contactDisplayName),
            Header = Resources.MainWindowViewModel_RemoveContact_Header,
            Buttons = MessageBoxButtons.YesNo,
            MessageBoxImage = image
        });

        return dialogResult;
    }

    /// <summary>
    /// Диалог удаления.
    /// </summary>
    /// <param name="message">Сообщение.</param>
    /// <param name="contactDisplayName">Отображаемое имя контакта.</param>
    /// <param name="image">Изображение.</param>
    /// <param name="optionHeader">Заголовок к чекбоксу</param>
    /// <returns>Диалоговый результат.</returns>
    private async Task<DialogResult> RemoveViewModelContactDialogAsync(string message, string? contactDisplayName, byte[] image, string optionHeader)
    {
        // Same prompt as the overload above, plus a checkbox whose header is optionHeader; a null
        // display name formats as empty text.
        var dialogResult = await ShowMessageBoxWithCheckboxInteraction.Handle(new MessageBoxArgsWithOption
        {
            Message = string.Format(message, contactDisplayName),
            Header = Resources.MainWindowViewModel_RemoveContact_Header,
            Buttons = MessageBoxButtons.YesNo,
            MessageBoxImage = image,
            OptionHeader = optionHeader
        });

        return dialogResult;
    }

    #endregion
}
