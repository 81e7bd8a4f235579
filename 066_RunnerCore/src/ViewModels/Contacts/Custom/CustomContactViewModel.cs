/*
 * Builds the view model for a custom contact: it fills in missing storage paths and copies the
 * name, description and representation from the model. When a display style exists, it also picks
 * an icon and wires the history-related flags. The main-window commands passed in are stored
 * directly, so no later setup call is needed.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Contacts.Custom;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Visual;
using Runner.Core.ViewModels.Contacts.Tasks;
using System.Reactive;
using System.Reactive.Linq;

namespace Runner.Core.ViewModels.Contacts.Custom
{
    public class CustomContactViewModel : ContactViewModel
    {
        private readonly bool _reserved = false;

        protected ReactiveCommand<TaskContactViewModel, Unit> _moveContactInListCommand;

        public CustomContactViewModel(CustomContact model, ReactiveCommand<string, Unit> clearChatHistoryMainWindowCommand,
            ReactiveCommand<TaskContactViewModel, Unit> moveContactInListMainWindowCommand,
            ReactiveCommand<Unit, Unit> openHistoryFolderMainWindowCommand) : base(model)
        {
            // Paths are built from the display name only when the model has none, so existing
            // paths are kept; the name may be null here.
            if (Contact.Paths == null)
            {
                Contact.Paths = new CustomContactPaths();
                (Contact.Paths as CustomContactPaths)?.BuildPaths(model.DisplayStyle?.DisplayName);
            }

            _clearChatHistoryCommand = clearChatHistoryMainWindowCommand;
            _moveContactInListCommand = moveContactInListMainWindowCommand;
            _openHistoryFolderCommand = openHistoryFolderMainWindowCommand;

            DisplayName = model.DisplayStyle?.DisplayName;
            Description = model.Description;
            Representation = model.SelectedContactRepresentation;

            // Anything after this point runs only with a display style present; the earlier lines
            // read DisplayName from it only when it is present.
            if (model.DisplayStyle == null)
                return;

            bool iconLoadedDirectly = false;

            // A path ending in one of the known image extensions is loaded as is; a blank path or
            // any other ending falls through to a generated thumbnail.
            if ((string.IsNullOrWhiteSpace(model.DisplayStyle.IconPath) == false))
            {
                for (int i = 0; i < PathBuilder.ImageExtensions.Length; i++)
                {
                    var File = PathBuilder.ImageExtensions[i];
                    if (model.DisplayStyle.IconPath.EndsWith(File))
                    {
                        ContactIcon = IconHelper.GetIcon(model.DisplayStyle);
                        iconLoadedDirectly = true;
                        break;
                    }
                }
            }

            if (iconLoadedDirectly == false)
            {
                ContactIcon = IconHelper.GenerateThumbnailIcon(model.DisplayStyle);
            }

            // Clearing history needs the main-window command to be executable and IsExecuting to
            // be false; for example, while IsExecuting is true the flag is false even if the
            // command can run.
            this.WhenAnyValue(x => x._clearChatHistoryCommand.CanExecute).Switch().CombineLatest(this.WhenAnyValue(x => x.IsExecuting), (a, b) => a == true && b == false).ToPropertyEx(this, x => x.CanClearHistory, initialValue: true, scheduler: RxApp.MainThreadScheduler);

            this.WhenAnyValue(x => x._openHistoryFolderCommand.CanExecute).Switch().ToPropertyEx(this, x => x.CanOpenHistoryFolder, initialValue: true, scheduler: RxApp.MainThreadScheduler);

            CreateDateTimeObservable();
        }

        #region Public properties

        public bool CanClearHistory
        {
            [ObservableAsProperty]
            get;
        }

        /// <summary>
        /// Set from outside; within this class it only gates CanClearHistory.
        /// </summary>
        [Reactive]
        public bool IsExecuting { get; set; }

        [Reactive]
        public string Representation { get; set; }

        #endregion
    }
}
