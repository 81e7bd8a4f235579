/*
 * Outcomes of a task start request, numbered implicitly from Success = 0 to InvalidParameters = 9.
 * Each member carries a DisplayAttribute whose Name is the nameof a LocalizedEnums property and
 * whose ResourceType is that class. As a result, the display text comes from the resources and not
 * from the member name.
 */
using System.ComponentModel.DataAnnotations;

namespace VALVINOR.Master.Enum
{
    public enum StartTaskStatus
    {
        /// <summary>
        /// nameof yields the literal "StartTaskStatus_Success", and DisplayAttribute.GetName then
        /// reads the static property with that name on LocalizedEnums. If that resource property is
        /// renamed, the build fails here instead of failing at run time.
        /// </summary>
        [Display(ResourceType = typeof(VALVINOR.Properties.LocalizedEnums), Name =nameof(VALVINOR.Properties.LocalizedEnums.StartTaskStatus_Success))]
        Success,

        [Display(ResourceType = typeof(VALVINOR.Properties.LocalizedEnums), Name = nameof(VALVINOR.Properties.LocalizedEnums.StartTaskStatus_NotRunningInvalidLicense))]
        NotRunningInvalidLicense,

        [Display(ResourceType = typeof(VALVINOR.Properties.LocalizedEnums), Name = nameof(VALVINOR.Properties.LocalizedEnums.StartTaskStatus_NotRunningAlreadyInProgress))]
        NotRunningAlreadyInProgress,
        
        [Display(ResourceType = typeof(VALVINOR.Properties.LocalizedEnums), Name = nameof(VALVINOR.Properties.LocalizedEnums.StartTaskStatus_NotRunningAgentIsBusy))]
        NotRunningAgentIsBusy,

        [Display(ResourceType = typeof(VALVINOR.Properties.LocalizedEnums), Name = nameof(VALVINOR.Properties.LocalizedEnums.StartTaskStatus_NotRunningAgentIsDisconnected))]
        NotRunningAgentIsDisconnected,

        /// <summary>
        /// AddedToQueue (value 5) is a separate outcome from Success (value 0), so code that checks
        /// only for Success will not match it.
        /// </summary>
        [Display(ResourceType = typeof(VALVINOR.Properties.LocalizedEnums), Name = nameof(VALVINOR.Properties.LocalizedEnums.StartTaskStatus_AddedToQueue))]
        AddedToQueue,

        [Display(ResourceType = typeof(VALVINOR.Properties.LocalizedEnums), Name = nameof(VALVINOR.Properties.LocalizedEnums.StartTaskStatus_NotAddedToQueueByTaskQueueLimit))]
        NotAddedToQueueByTaskQueueLimit,

        [Display(ResourceType = typeof(VALVINOR.Properties.LocalizedEnums), Name = nameof(VALVINOR.Properties.LocalizedEnums.StartTaskStatus_SoftStopIsInProcess))]
        SoftStopIsInProcess,

        [Display(ResourceType = typeof(VALVINOR.Properties.LocalizedEnums), Name = nameof(VALVINOR.Properties.LocalizedEnums.StartTaskStatus_MaintenanceModeActivated))]
        MaintenanceModeActivated,

        [Display(ResourceType = typeof(VALVINOR.Properties.LocalizedEnums), Name = nameof(VALVINOR.Properties.LocalizedEnums.StartTaskStatus_InvalidParameters))]
        InvalidParameters,
    }
}
