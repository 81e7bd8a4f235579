/*
 * Base for activities that locate an element in the Browser by SearchString, using the SearchBy
 * method and a Timeout that defaults to 10. It also supplies two services that subclasses use for
 * debug highlighting: a run-mode getter and highlight settings. Each can be passed through a
 * constructor or left null. A null service is fetched from Splat's Locator on first access and
 * cached in its field. The run-mode getter must be available, while the highlight settings may be
 * absent.
 */
using System;
using System.Runtime.Serialization;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.ScriptEnvironment;
using VALVINOR.Core.Extensions;
using VALVINOR.Core.Parsers;
using VALVINOR.Core.Utils;
using VALVINOR.Enums;
using System.Xml.Serialization;
using VALVINOR.Core.Attributes.OptionsAuxAttributes;
using Splat;
using Web.Core;
using Activities.Web.Properties;

namespace Activities.Web
{
    public abstract class ASearchElementActivity : ABrowserActivity
    {
        /// <summary>
        /// IgnoreDataMember keeps the injected service out of data-contract serialization, so a
        /// deserialized activity starts with null and resolves the service lazily.
        /// </summary>
        [IgnoreDataMember]
        private IRunModeGetter _runModeGetter;

        [IgnoreDataMember]
        private IDebugHighliteInfo _debugHighliteInfo;

        /// <summary>
        /// The parameterless path leaves both services null, so both come from the Locator when
        /// first used.
        /// </summary>
        public ASearchElementActivity() : this(runModeGetter: null, debugHighliteInfo: null) { }

        public ASearchElementActivity(IRunModeGetter runModeGetter) : this(runModeGetter, null) { }

        public ASearchElementActivity(IDebugHighliteInfo debugHighliteInfo) : this(null, debugHighliteInfo) { }

        [LocalizableScreenName(nameof(Resources.ASearchElementActivity_Timeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ASearchElementActivity_Timeout_Description), typeof(Resources))]
        public int Timeout { get; set; } = 10;

        /// <summary>
        /// Either argument may be null; null means "resolve later" rather than "no service".
        /// </summary>
        public ASearchElementActivity(IRunModeGetter runModeGetter, IDebugHighliteInfo debugHighliteInfo)
        {
            _runModeGetter = runModeGetter;
            _debugHighliteInfo = debugHighliteInfo;
        }

        [LocalizableScreenName(nameof(Resources.ASearchElementActivity_SearchBy_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ASearchElementActivity_SearchBy_Description), typeof(Resources))]
        [Options(0)]
        [IsRequired]
        public ElementSearchBy SearchBy { get; set; }


        [LocalizableScreenName(nameof(Resources.ASearchElementActivity_SearchString_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ASearchElementActivity_SearchString_Description), typeof(Resources))]
        [Options(0)]
        [IsRequired]
        [VisualProviderConverter(typeof(WebVisualProviderConverter))]
        [PickerModeConverter(typeof(WebPickerModeConverter))]        
        public string SearchString { get; set; }


        /// <summary>
        /// The service is fetched once and then reused from the field. A missing registration
        /// throws at first access, not at construction.
        /// </summary>
        protected IRunModeGetter RunModeGetter => _runModeGetter ?? (_runModeGetter = GetDefaultScriptRunMode());

        /// <summary>
        /// The ??= pattern only caches a non-null value. If IDebugHighliteInfo is not registered,
        /// every access queries the Locator again and returns null. Callers must therefore
        /// null-check the result, as the subclasses do.
        /// </summary>
        protected IDebugHighliteInfo DebugHighliteInfo => _debugHighliteInfo ?? (_debugHighliteInfo = GetDefaultDebugHighliteInfo());

        private static IRunModeGetter GetDefaultScriptRunMode()
        {
            // The error message names the missing interface type.
            return Locator.Current.GetService<IRunModeGetter>()
                ?? throw new InvalidOperationException($"Service of type {typeof(IRunModeGetter)} is not registered.");
        }

        private static IDebugHighliteInfo GetDefaultDebugHighliteInfo()
        {
            return Locator.Current.GetService<IDebugHighliteInfo>();
        }
    }
}
