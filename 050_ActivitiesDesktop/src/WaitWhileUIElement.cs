/*
 * Polls for a desktop element by XPath. With option 0 it returns as soon as the element exists;
 * with option 1 it returns as soon as the element is absent. If that state is not reached within
 * Timeout seconds, it throws. Each check is delegated to a fresh ElementExist activity that
 * carries this activity's provider and XPath.
 */
using System;
using Activities.Desktop.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Desktop.Core;
namespace Activities.Desktop
{
    [LocalizableScreenName("WaitWhileUIElement_ScreenName",  typeof(Properties.Resources))]
    [LocalizableDescription("WaitWhileUIElement_Description",  typeof(Properties.Resources))]
    [Image(typeof(WaitWhileUIElement), "Activities.Desktop.Icons.wait_while_ui_element.svg")]
    [PathIndex(50, 50)]
    [Tags("Windows")]
    [LocalizableOptionList(typeof(Properties.Resources), new string[] { "WaitWhileUIElement_Option0", "WaitWhileUIElement_Option1" })]
    [LocalizableOptionsDescriptions(typeof(Properties.Resources), new string[] { "WaitWhileUIElement_Option0_Description", "WaitWhileUIElement_Option1_Description" })]
    public class WaitWhileUIElement : DesktopUIXPathSearchBaseActivity
    {
        [LocalizableScreenName("WaitWhileUIElement_Timeout_ScreenName",  typeof(Properties.Resources))]
        [LocalizableDescription("WaitWhileUIElement_Timeout_Description",  typeof(Properties.Resources))]
        public int Timeout { get; set; }= 30;
        public override void Execute(int? optionID)
        {
            var startTime = DateTime.Now;
            var timeout = TimeSpan.FromSeconds(Timeout);
          
            // Elapsed time is tested only before each check, so a check that starts just before
            // the deadline can run past it.
            while (DateTime.Now.Subtract(startTime) <= timeout)
            {
           
                // Timeout is also passed on as ElementExist's search time for each check.
                var elementExist = new ElementExist
                {
                    VisualDesktopProvider = this.VisualDesktopProvider,
                    XPath = this.XPath,
                    TimeToSearchElement = this.Timeout,
                 };

                elementExist.Execute(null);
                // Runs after every check, so pause and cancel take effect between polls.
                CheckPauseOrCancel();

                // A null option ID makes optionID.Value throw InvalidOperationException. An option
                // other than 0 or 1 never returns and ends in the timeout exception.
                if (optionID.Value == 0 && elementExist.Result)
                {
                    return;
                }
                else if (optionID.Value == 1 && !elementExist.Result)
                {

                    return;
                }
            }
            throw new Exception(Activities.Desktop.Properties.Resources.WaitWhileUIElement_Exception_Timeout);
        }
        public override string GetRepresentation(int? optionID)
        {
            // Option 0 gets its own text; every other non-null option gets option 1's.
            return optionID.Value == 0 ? Activities.Desktop.Properties.Resources.WaitWhileUIElement_Option0_Representation : Activities.Desktop.Properties.Resources.WaitWhileUIElement_Option1_Representation;
        }
    }
}
