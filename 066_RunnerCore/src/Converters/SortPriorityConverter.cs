/*
 * Gives each contact view model a SortPriority, based on its runtime type and, for tasks and task
 * impacts, on its status. Several task statuses share one priority. Task impacts read their status
 * from a different place depending on whether they are connected. Anything unmatched, including
 * null, gets SortPriority.Default.
 */
using Runner.Core.Statuses;
using Runner.Core.Util;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Custom;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Runner;
using Runner.Core.ViewModels.Contacts.Tasks;
namespace Runner.Core.Converters
{
    public class SortPriorityConverter
    {
        public static SortPriority GetSortPriority(ContactViewModel contactToSort)
        {
            // Type patterns are tried from top to bottom, and none of them matches null, so a null
            // contact reaches the default branch.
            switch (contactToSort)
            {
                case TaskContactViewModel taskContactViewModel:
                    // Error and NetworkError both map to NetworkError, and UpdateRequired and
                    // Unloaded share UpdateNeededOrUnloaded. Any task status not listed falls to
                    // Default.
                    return taskContactViewModel.TaskStatus switch
                    {
                        TaskStatus.Error or TaskStatus.NetworkError => SortPriority.NetworkError,
                        TaskStatus.Busy => SortPriority.Busy,
                        TaskStatus.Disabled => SortPriority.Disabled,
                        TaskStatus.UpdateRequired or TaskStatus.Unloaded => SortPriority.UpdateNeededOrUnloaded,
                        TaskStatus.Free => SortPriority.Free,
                        _ => SortPriority.Default
                    };
                case ConnectionContactViewModel:
                    return SortPriority.Connection;
                case CustomContactViewModel:
                    return SortPriority.CustomContact;
                case RunnerContactViewModel:
                    return SortPriority.Runner;
                case MasterTaskImpactContactViewModel impactContact:
                {
                    // While disconnected, the view model's own TaskStatus decides: Canceled or
                    // Unknown gives Default, and any other status gives Free. So Pending gives
                    // Free here but Disabled when connected.
                    if (impactContact.IsConnected == false)
                    {
                        return impactContact.TaskStatus switch
                        {
                            MasterTaskImpactStatus.Canceled or MasterTaskImpactStatus.Unknown => SortPriority.Default,
                            _ => SortPriority.Free
                        };
                    }

                    // When connected, the status comes from the underlying Contact instead. Error
                    // and Rejected both sort as NetworkError.
                    return impactContact.Contact.MasterTaskImpactStatus switch
                    {
                        MasterTaskImpactStatus.Error => SortPriority.NetworkError,
                        MasterTaskImpactStatus.Rejected => SortPriority.NetworkError,
                        MasterTaskImpactStatus.Pending => SortPriority.Disabled,
                        MasterTaskImpactStatus.ConditionallyAccepted => SortPriority.UpdateNeededOrUnloaded,
                        MasterTaskImpactStatus.Accepted => SortPriority.UpdateNeededOrUnloaded,
                        MasterTaskImpactStatus.Unknown => SortPriority.Free,
                        MasterTaskImpactStatus.Canceled => SortPriority.Default,
                        _ => SortPriority.Default
                    };
                }
                default:
                    return SortPriority.Default;
            }
        }
    }
}
