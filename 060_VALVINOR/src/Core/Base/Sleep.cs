/*
 * Activity that blocks the current thread for Count seconds (option 0) or Count milliseconds (any
 * other option). It sleeps in one-second slices and checks for pause or cancel after each slice.
 */
using System;
using System.Threading;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    [LocalizableScreenName("Activities_Sleep_ScreenName")]
    [LocalizableDescription("Activities_Sleep_Description")]
    [LocalizablePath("Activities_Sleep_Path")]
    [LocalizableOptionList(new[] { "Activities_Sleep_Option1", "Activities_Sleep_Option2" })]
    [LocalizableOptionsDescriptions(new[] { "Activities_Sleep_Option1_Description", "Activities_Sleep_Option2_Description" })]
    [Image(typeof(Sleep), "BR.BaseActivities.Icons.sleep.svg")]
    [DisallowExceptionHandling]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 130)]
    public class Sleep : Activity
    {
        // Length in milliseconds of each sleep slice between pause and cancel checks.
        private const int _partDurationMs = 1000;
        
        #region Properties

        [LocalizableScreenName("Activities_Sleep_Count_ScreenName")]
        [LocalizableDescription("Activities_Sleep_Count_Description")]
        [IsRequired]
        public int Count { get; set; }

        #endregion

        
        /// <summary>
        /// Выполнить операцию
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Option 0 scales Count by 1000, so Count=3 gives 3000 ms. Every other option, null
            // included, uses Count as milliseconds.
            int count = (optionID == 0) ? Count * _partDurationMs : Count; 
            // The total is split into whole slices and a tail: 2500 ms gives 2 slices of 1000 ms
            // and a remainder of 500 ms.
            var wholeParts = Math.DivRem(count, _partDurationMs, out int remainder);

            for (var i = 0; i < wholeParts; i++)
            {
                Thread.Sleep(_partDurationMs);
                CheckPauseOrCancel(); //чтобы можно было нажать паузу и возобновить работу во время сна шага
            }

            // No pause check follows the remainder sleep. A total of zero or less skips both the
            // loop and this sleep and returns at once.
            if (remainder > 0)
            {
                Thread.Sleep(remainder);
            }
        }

        public override string GetRepresentation(int? optionID)
		{
            return (optionID == 0) ? LocalizedStrings.Activities_Sleep_Representation_Option1 : LocalizedStrings.Activities_Sleep_Representation_Option2;
		}
	}
}
