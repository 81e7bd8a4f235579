using System.Collections.Generic;
using VALVINOR.Collections;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Runs its ExecuteScript children at the same time and waits for all of them; Snapshots gets
    /// each script's final variables, in child order.
    /// </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_ExecuteScriptsInParallelActivity_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_ExecuteScriptsInParallelActivity_Description))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_ExecuteScriptsInParallelActivity_Representation))]
    [LocalizablePath(nameof(LocalizedStrings.Activities_ExecuteScriptsInParallelActivity_Path))]
    [CanHasChilds(typeof(ExecuteScript))]
    [DisallowExceptionHandling]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class ExecuteScriptsInParallelActivity : Activity
    {
        [LocalizableScreenName(nameof(LocalizedStrings.Activities_ExecuteScriptsInParallelActivity_Snapshots_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_ExecuteScriptsInParallelActivity_Snapshots_Description))]
        [IsOut]
        public List<ContextSnapshot> Snapshots { get; set; }

        public override void Execute(int? optionID)
        { }
    }

    /// <summary>
    /// Runs its ExecuteScript children at the same time and goes on as soon as one of them has
    /// finished; the others are cancelled.
    /// </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_ExecuteScriptsInParallelUntilAnyIsCompletedActivity_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_ExecuteScriptsInParallelUntilAnyIsCompletedActivity_Description))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_ExecuteScriptsInParallelUntilAnyIsCompletedActivity_Representation))]
    [LocalizablePath(nameof(LocalizedStrings.Activities_ExecuteScriptsInParallelActivity_Path))]
    [CanHasChilds(typeof(ExecuteScript))]
    [DisallowExceptionHandling]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class ExecuteScriptsInParallelUntilAnyIsCompletedActivity : Activity
    {
        public override void Execute(int? optionID)
        { }
    }
}
