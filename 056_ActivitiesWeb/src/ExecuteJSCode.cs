/*
 * Runs a JavaScript string given by the user in the activity's browser and stores what the browser
 * call returns as a string output. Execute ignores the option ID, so the activity has a single
 * mode.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using BR.AN.PackagesServices;
using System.Security;
using Activities.Web.Properties;
using Web.Core;
using Web.Core.Enums;
using Web.Core.Exceptions;

namespace Activities.Web
{
    [LocalizableScreenName("ExecuteJSCode_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("ExecuteJSCode_Representation", typeof(Resources))]
    [LocalizableDescription("ExecuteJSCode_Description", typeof(Resources))]
    [Image(typeof(ExecuteJSCode), "Activities.Web.Icons.execute_js_code.svg")]
    [PathIndex(40, 150)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class ExecuteJSCode : ABrowserActivity
    {
        /// <summary>
        /// Required input, handed to Browser.ExecuteJSCode exactly as entered.
        /// </summary>
        [LocalizableScreenName("ExecuteJSCode_JSCode_ScreenName", typeof(Resources))]
        [LocalizableDescription("ExecuteJSCode_JSCode_Description", typeof(Resources))]
        [IsRequired(true)]
        public string JSCode { get; set; }

        [LocalizableScreenName("ExecuteJSCode_JSCode_ResultName", typeof(Resources))]
        [LocalizableDescription("ExecuteJSCode_JSCode_ResultDescription", typeof(Resources))]
        [IsOut(true, false)]
        public string Result { get; set; }

        public override void Execute(int? optionID)
        {
            // Result is overwritten on every run; any exception from the browser call is not
            // caught here and ends the activity.
            Result = this.Browser.ExecuteJSCode(this.JSCode);
        }
    }
}
