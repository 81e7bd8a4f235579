/*
 * Turns a recorded user action into a script step. The recorder mode picks the desktop or web
 * branch, and the concrete action type picks which activity the step factory builds and which
 * properties are set on it. Only click and type-into-element actions in those two modes produce a
 * step; every other case returns false with a null step.
 */
using VALVINOR.Logic;
using CodeContractor.Helpers;
using EVVIVIO.Recorder.Actions;
using VALVINOR.Recorder;
using System.Diagnostics.CodeAnalysis;
using Web.Core;

namespace Studio.RecorderIntegration
{
    public sealed class GlobalRecorderActionToStepConverter : IRecorderActionToStepConverter
    {
        public bool TryConvert([NotNullWhen(true)] RecorderAction action, [NotNullWhen(true)] out AbstractStep step)
        {
            // A null action gives a null mode, which matches no case and falls through to the
            // false result below.
            switch (action?.RecorderMode)
            {
                case RecorderOrPickerMode.DesktopRPA:
                    return TryConvertActionToWindowsDesktopStep(action, out step);
                case RecorderOrPickerMode.WebAutomation:
                    return TryConvertActionToWebStep(action, out step);
            }

            step = null;
            return false;
        }

        /// <summary>
        /// Desktop steps address the element directly by the recorded XPath settings, and the click
        /// type or typed text is copied from the action.
        /// </summary>
        private static bool TryConvertActionToWindowsDesktopStep(RecorderAction action, [NotNullWhen(true)] out AbstractStep? step)
        {
            switch (action)
            {
                case ClickElementRecorderAction clickElementAction:
                    step = StepFactory.Create(typeof(Activities.Desktop.ClickElement));
                    step.SetPropertyXPathSettings("XPath", clickElementAction.XPathSettings);
                    step.SetPropertyValue("ClickType", clickElementAction.ClickType);
                    return true;

                case TypeIntoElementRecorderAction typeIntoElementAction:
                    step = StepFactory.Create(typeof(Activities.Desktop.EnterTextElement));
                    step.SetPropertyXPathSettings("XPath", typeIntoElementAction.XPathSettings);
                    // The raw recorded text is turned into an expression first, since this
                    // property is set as an expression rather than as a plain value.
                    step.SetPropertyExpression("Text", CodeEditorHelper.TranslateStringToExpression(typeIntoElementAction.Text));
                    return true;
            }

            step = null;
            return false;
        }

        /// <summary>
        /// Web steps need the search mode set explicitly to XPath, with the XPath settings stored
        /// under the search-string property. Both web step kinds also get a fixed timeout
        /// expression of 10.
        /// </summary>
        private static bool TryConvertActionToWebStep(RecorderAction action, [NotNullWhen(true)] out AbstractStep? step)
        {
            switch (action)
            {
                case ClickElementRecorderAction clickElementAction:
                    step = StepFactory.Create(typeof(Activities.Web.ClickElement));
                    step.SetPropertyValue("SearchBy", ElementSearchBy.XPath);
                    step.SetPropertyXPathSettings("SearchString", clickElementAction.XPathSettings);
                    step.SetPropertyExpression("Timeout", "10");
                    return true;

                case TypeIntoElementRecorderAction typeIntoElementAction:
                    step = StepFactory.Create(typeof(Activities.Web.SendKeysInElement));
                    step.SetPropertyValue("SearchBy", ElementSearchBy.XPath);
                    step.SetPropertyXPathSettings("SearchString", typeIntoElementAction.XPathSettings);
                    step.SetPropertyExpression("Timeout", "10");
                    step.SetPropertyExpression("Keys", CodeEditorHelper.TranslateStringToExpression(typeIntoElementAction.Text));
                    return true;
            }

            step = null;
            return false;
        }
    }
}
