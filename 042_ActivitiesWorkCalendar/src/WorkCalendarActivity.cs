/*
 * Serves as the common abstract root of the work calendar activities and carries their shared
 * path, icon and platform attributes. It declares no members of its own, and each subclass
 * overrides Execute(int?) from Activity.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Base;
using VALVINOR.Enums;
using Activities.WorkCalendar.Properties;
using Activities.WorkCalendar.Core;

namespace Activities.WorkCalendar
{
    [LocalizablePath(nameof(Resources.WorkCalendarActivity_Path), typeof(Resources))]
    [Image(typeof(DateTimeActivityBase), "BR.BaseActivities.Icons.datetime.png")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Web)]
    public abstract class WorkCalendarActivity : Activity
    {

    }
}
