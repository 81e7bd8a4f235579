using System;
using VALVINOR.Core;
using VALVINOR.Core.Base;

namespace VALVINOR.Logic
{
    /// <summary>
    /// Creates the step for an activity: a <see cref="CommentStep"/> for <see cref="Comment"/>,
    /// otherwise an <see cref="ExecutableStep"/> with its fixed branches.
    /// </summary>
    public static class StepFactory
    {
        public static AbstractStep Create(Type activityType)
        {
            if (activityType == null)
            {
                throw new ArgumentNullException(nameof(activityType));
            }

            if (activityType == typeof(Comment))
            {
                return new CommentStep();
            }

            return new ExecutableStep((Activity)Activator.CreateInstance(activityType));
        }

        /// <summary> The step gets a new activity of the given one's type, not the instance itself. </summary>
        public static AbstractStep Create(Activity activity) => Create(activity.GetType());
    }
}
