/*
 * Edits user settings in a dialog. The constructor copies a SettingsModel and a license flag into
 * bindable properties. Apply and Cancel record a DialogResult, then ask the view through
 * CloseWindow to close; the caller can then read DialogResult and build a new SettingsModel from
 * GetModel. MessagesPortion is held as text and becomes a bounded count only in GetMessagePortion.
 * UnloadLogsCommand asks the view for a save path and collects diagnostics there.
 */
using System.Reactive.Linq;
using VALVINOR.Diagnostic;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Models.Settings;
using Runner.Core.Settings;
using Runner.Core.Util;
using System.Reactive;
using System.Threading.Tasks;
using System;

using Language = Runner.Core.Settings.Language;

namespace Runner.Core.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        public Interaction<Unit, Unit> CloseWindow { get; } = new Interaction<Unit, Unit>();

        public Interaction<string, string> ShowSaveFileDialogInteraction { get; } = new Interaction<string, string>();

        public DialogResult DialogResult { get; set; } = DialogResult.None;

        [Reactive] public Language Language { get; set; }
        [Reactive] public Theme Theme { get; set; }
        [Reactive] public ExistingProjectActionType ExistingProjectActionType { get; set; }
        [Reactive] public bool HaveLicense { get; set; }
        [Reactive] public string MessagesPortion { get; set; }
        [Reactive] public bool RemoveHistoryOrder { get; set; }
        public static int MessagesCountMin => 20;
        public static int MessagesCountMax => 200;

        public ReactiveCommand<Unit, Unit> ApplyChangesCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelChangesCommand { get; }
        public ReactiveCommand<Unit, Unit> UnloadLogsCommand { get; }

        /// <summary>
        /// Without data, every setting keeps its type default and MessagesPortion stays null, which
        /// GetMessagePortion turns into 20.
        /// </summary>
        public SettingsViewModel() : this(null)
        {
        }
        public SettingsViewModel(AllSettingsWindowData allSettingsWindowData)
        {

            // Each source part is checked separately, so a missing settings model still lets the
            // license flag be read, and vice versa.
            if (allSettingsWindowData?.SettingsModel != null)
            {
                Language = allSettingsWindowData.SettingsModel.Language;
                Theme = allSettingsWindowData.SettingsModel.Theme;
                ExistingProjectActionType = allSettingsWindowData.SettingsModel.ExistingProjectActionType;
                MessagesPortion = allSettingsWindowData.SettingsModel.MessagesPortion.ToString();
                RemoveHistoryOrder = allSettingsWindowData.SettingsModel.RemoveSelectOrderHistory;
            }

            if (allSettingsWindowData?.DisplayedData != null)
            {
                HaveLicense = allSettingsWindowData.DisplayedData.HaveLicense;
            }
            ApplyChangesCommand = ReactiveCommand.Create(ApplyChanges, null, RxApp.MainThreadScheduler);
            CancelChangesCommand = ReactiveCommand.Create(CancelChanges, null, RxApp.MainThreadScheduler);
            // No output scheduler is given here, unlike the apply and cancel commands.
            UnloadLogsCommand = ReactiveCommand.CreateFromTask(UnloadLogsAsync);
        }
        private async void  ApplyChanges()
        {
            // DialogResult is set before the close request so the view's handler can already read
            // it.
            DialogResult = DialogResult.Ok;
            await CloseWindow.Handle(Unit.Default);
        }

        private async void CancelChanges()
        {
            DialogResult = DialogResult.Cancel;
            await CloseWindow.Handle(Unit.Default);
        }


        /// <summary>
        /// Builds a fresh model on every read; nothing is written back to the model passed to the
        /// constructor.
        /// </summary>
        public SettingsModel GetModel =>
            new SettingsModel
            {
                ExistingProjectActionType = ExistingProjectActionType,
                Language =  Language,
                Theme = Theme,
                MessagesPortion = GetMessagePortion(),
                RemoveSelectOrderHistory = RemoveHistoryOrder
            };

        /// <summary>
        /// Clamps to 20..200: empty gives 20, "500" gives 200, "50" stays 50. Non-numeric text
        /// gives 20 like empty, and a number past int still clamps.
        /// </summary>
        public int GetMessagePortion()
        {
            // The result of TryParse is ignored; on failure the out value is zero, which falls
            // below the minimum.
            System.Numerics.BigInteger.TryParse(MessagesPortion, System.Globalization.NumberStyles.Integer, null, out var messagesCount);
            if (messagesCount < MessagesCountMin)
                return MessagesCountMin;
            if (messagesCount > MessagesCountMax)
                return MessagesCountMax;
            // The value is already within 20..200 here, so the cast cannot overflow.
            return (int)messagesCount;
        }

        private async Task UnloadLogsAsync()
        {
            var path = DiagnosticsCollectionManager.GetUniqueName("Studio");
            // The view's handler returns the chosen path; a null or empty result, as from a
            // cancelled dialog, skips collection.
            var result = await ShowSaveFileDialogInteraction.Handle(path);
            path = result;
            if (!string.IsNullOrEmpty(path))
            {
                // Collection runs on the thread pool so the UI thread stays free while the command
                // awaits it.
                await Task.Run(() => DiagnosticsCollectionManager.CollectDiagnostics(path));
            }
        }
    }
}
