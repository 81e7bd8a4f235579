/*
 * Produces one random value per run, selected by option ID: an integer in [MinValue, MaxValue), a
 * double in [MinValueD, MaxValueD), or a short random string. The Options attribute ties each
 * input and output property to its option. Execute writes only the output of the chosen option and
 * leaves the others as they were. A null or unknown option throws. GetRepresentation picks display
 * text for the same three options and treats anything other than 0 and 1 as the string option.
 */
using System;
using System.IO;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.BaseActivities
{
    /// <summary>
    /// The activity returns a random value int, double or string.
    /// </summary>
    [LocalizablePath(nameof(LocalizedStrings.Activities_RandomValue_Path), typeof(LocalizedStrings))]
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_RandomValue_ScreenName), typeof(LocalizedStrings))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_RandomValue_Description), typeof(LocalizedStrings))]
    [LocalizableOptionsDescriptions(typeof(LocalizedStrings), nameof(LocalizedStrings.RandomValue_Option0_Description), nameof(LocalizedStrings.RandomValue_Option1_Description), nameof(LocalizedStrings.RandomValue_Option2_Description))]
    [LocalizableOptionList(typeof(LocalizedStrings), nameof(LocalizedStrings.Activities_RandomValue_Option0), nameof(LocalizedStrings.Activities_RandomValue_Option1), nameof(LocalizedStrings.Activities_RandomValue_Option2))]
    [Image(typeof(RandomValue), "VALVINOR.BaseActivities.Icons.Random.svg")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 20)]
    public class RandomValue : Core.Activity
    {
        /// <summary>
        /// Static, so every RandomValue instance draws from one generator, created once when the
        /// type is first used.
        /// </summary>
        private static Random rnd = new Random();

        /// <summary>
        /// Gets or sets the minimum inclusive value.
        /// </summary>
        [LocalizableScreenName(nameof(LocalizedStrings.RandomValue_MinValue_ScreenName), typeof(LocalizedStrings))]
        [LocalizableDescription(nameof(LocalizedStrings.RandomValue_MinValue_Description), typeof(LocalizedStrings))]
        [Options(0)]
        public int MinValue { get; set; }

        /// <summary>
        /// Gets or sets the minimum inclusive value.
        /// </summary>
        [LocalizableScreenName(nameof(LocalizedStrings.RandomValue_MinValue_ScreenName), typeof(LocalizedStrings))]
        [LocalizableDescription(nameof(LocalizedStrings.RandomValue_MinValue_Description), typeof(LocalizedStrings))]
        [Options(1)]
        public double MinValueD { get; set; }

        /// <summary>
        /// Gets or sets the maximum value (exclusive).
        /// </summary>
        [LocalizableScreenName(nameof(LocalizedStrings.RandomValue_MaxValue_ScreenName), typeof(LocalizedStrings))]
        [LocalizableDescription(nameof(LocalizedStrings.RandomValue_MaxValue_Description), typeof(LocalizedStrings))]
        [Options(0)]
        public int MaxValue { get; set; } = 1;

        /// <summary>
        /// Gets or sets the maximum value (exclusive).
        /// </summary>
        [LocalizableScreenName(nameof(LocalizedStrings.RandomValue_MaxValue_ScreenName), typeof(LocalizedStrings))]
        [LocalizableDescription(nameof(LocalizedStrings.RandomValue_MaxValue_Description), typeof(LocalizedStrings))]
        [Options(1)]
        public double MaxValueD { get; set; } = 1;

        /// <summary>
        /// Gets the random value
        /// </summary>
        [LocalizableScreenName(nameof(LocalizedStrings.RandomValue_ValueI_ScreenName), typeof(LocalizedStrings))]
        [LocalizableDescription(nameof(LocalizedStrings.RandomValue_ValueI_Description), typeof(LocalizedStrings))]
        [Options(0)]
        [IsOut]
        public int ValueI { get; set; }

        /// <summary>
        /// Gets the random value
        /// </summary>
        [LocalizableScreenName(nameof(LocalizedStrings.RandomValue_ValueD_ScreenName), typeof(LocalizedStrings))]
        [LocalizableDescription(nameof(LocalizedStrings.RandomValue_ValueD_Description), typeof(LocalizedStrings))]
        [Options(1)]
        [IsOut]
        public double ValueD { get; set; }

        /// <summary>
        /// Gets the random value
        /// </summary>
        [LocalizableScreenName(nameof(LocalizedStrings.RandomValue_ValueS_ScreenName), typeof(LocalizedStrings))]
        [LocalizableDescription(nameof(LocalizedStrings.RandomValue_ValueS_Description), typeof(LocalizedStrings))]
        [Options(2)]
        [IsOut]
        public string ValueS { get; set; }

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        {
            // A null option skips the switch and reaches the throw at the end, as does any number
            // other than 0, 1 or 2.
            if (optionID.HasValue)
            {
                switch (optionID)
                {
                    case 0:
                        // Equal bounds pass this check, and Random.Next then returns MinValue.
                        // Because the upper bound is exclusive, the defaults 0 and 1 always give
                        // 0.
                        if (MaxValue < MinValue)
                        {
                            throw new ArgumentException(LocalizedStrings.ErrorValueMaxMin);
                        }

                        // With MinValue 3 and MaxValue 6 the result is 3, 4 or 5.
                        ValueI = rnd.Next(MinValue, MaxValue);
                        return;

                    case 1:
                        // As in the integer case, equal bounds are allowed, and the result is then
                        // always MinValueD.
                        if (MaxValueD < MinValueD)
                        {
                            throw new ArgumentException(LocalizedStrings.ErrorValueMaxMin);
                        }

                        // NextDouble is in [0, 1), and the result is scaled to the span and
                        // shifted. With MinValueD 2, MaxValueD 5 and a draw of 0.5, the value is
                        // 0.5 * 3 + 2 = 3.5.
                        ValueD = (rnd.NextDouble() * (MaxValueD - MinValueD)) + MinValueD;
                        return;

                    case 2:
                        // GetRandomFileName returns a random name in 8.3 form: a base and an
                        // extension separated by a dot.
                        string fileName = System.IO.Path.GetRandomFileName();
                        // Cuts everything from the dot onward and keeps the part before it, so
                        // 'abcd1234.xyz' becomes 'abcd1234'.
                        ValueS = fileName.Remove(fileName.IndexOf("."));
                        return;
                }
            }

            // The message is the parameter name itself, not localized text as in the range errors
            // above.
            throw new ArgumentException(nameof(optionID));
        }

        /// <inheritdoc/>
        public override string GetRepresentation(int? optionID)
        {
            // Null and any unknown option get the string option's text here, while Execute throws
            // for them.
            if (optionID == 0)
            {
                return LocalizedStrings.RandomValue_Representation_Option0;
            }
            else if (optionID == 1)
            {
                return LocalizedStrings.RandomValue_Representation_Option1;
            }
            else
            {
                return LocalizedStrings.RandomValue_Representation_Option2;
            }
        }
    }
}
