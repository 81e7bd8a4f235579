/*
 * Collects information about the running system through an ISystemFingerprint and gives it to the
 * workflow in one of two forms, chosen by the option ID: the fingerprint object itself or its hash
 * string. The service comes from the internal constructor when one is given. Otherwise it is
 * resolved from the Splat service locator on each Execute. GetInfo runs before either output is
 * taken, so both describe freshly gathered data. GetRepresentation mirrors the same two-way choice
 * for the display text.
 */
using System;
using System.Runtime.Serialization;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.Fingerprint;
using VALVINOR.Enums;
using VALVINOR.Properties;
using Splat;

namespace VALVINOR.BaseActivities
{
    /// <summary>
    /// Activity represents System Fingerprint
    /// </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.GetFingerPrint_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.GetFingerPrint_Description))]
    [LocalizableOptionList(typeof(LocalizedStrings), nameof(LocalizedStrings.GetFingerPrint_Option0), nameof(LocalizedStrings.GetFingerPrint_Option1))]
    [LocalizablePath(nameof(LocalizedStrings.GetFingerPrint_Path), typeof(LocalizedStrings))]
    [Image(typeof(GetFingerprint), "VALVINOR.BaseActivities.Icons.default.svg")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class GetFingerprint : Core.Activity
    {
        /// <summary>
        /// Excluded from data-contract serialization. It is null when the object is built through
        /// the public constructor, and then Execute falls back to the locator.
        /// </summary>
        [IgnoreDataMember]
        private readonly ISystemFingerprint _systemFingerprint;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetFingerprint"/> class.
        /// </summary>
        public GetFingerprint() : this(null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetFingerprint"/> class.
        /// </summary>
        /// <param name="systemFingerprint"> <see cref="ISystemFingerprint"/>.</param>
        internal GetFingerprint(ISystemFingerprint systemFingerprint)
        {
            _systemFingerprint = systemFingerprint;
        }

        /// <summary>
        /// Gets or sets Fingerprint object that has information about the system.
        /// </summary>
        [LocalizableScreenName(nameof(LocalizedStrings.GetFingerPrint_FingerPrint_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.GetFingerPrint_FingerPrint_Description))]
        [Options(0)]
        [IsOut]
        public ISystemFingerprint Fingerprint { get; set; }

        /// <summary>
        /// Gets or sets hash string of the system fingerprint.
        /// </summary>
        [LocalizableScreenName(nameof(LocalizedStrings.GetFingerPrint_HashString_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.GetFingerPrint_HashString_Description))]
        [Options(1)]
        [IsOut]
        public string HashString { get; set; }

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        {
            // An injected instance wins; the locator is consulted, and may throw, only when none
            // was injected.
            ISystemFingerprint fingerprint = _systemFingerprint ?? GetDefaultSystemFingerprint();

            // Must run before either output is taken, since both the returned object and its hash
            // depend on the gathered data.
            fingerprint.GetInfo();

            // Only option 0 yields the object; 1, any other number and null all fall through to
            // the hash branch.
            if (optionID == 0)
            {
                Fingerprint = fingerprint;
                return;
            }

            HashString = fingerprint.GetHashString();
        }

        /// <inheritdoc/>
        public override string GetRepresentation(int? optionID)
        {
            if (optionID == 0)
            {
                return LocalizedStrings.GetFingerPrint_Representation0;
            }

            return LocalizedStrings.GetFingerPrint_Representation1;
        }

        private static ISystemFingerprint GetDefaultSystemFingerprint()
        {
            // Throws InvalidOperationException instead of returning null, so Execute never calls
            // GetInfo on a missing service.
            return Locator.Current.GetService<ISystemFingerprint>() ?? throw new InvalidOperationException($"Service of type {typeof(ISystemFingerprint)} is not registered.");
        }
    }
}
