/*
 * Gathers what the browser reports as its opened tabs into a list of strings for the output
 * property, in the order the browser enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Activities.Web.Properties;

namespace Activities.Web
{
    [LocalizableScreenName("GetOpenedTabs_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("GetOpenedTabs_Representation", typeof(Resources))]
    [LocalizableDescription("GetOpenedTabs_Description", typeof(Resources))]
    [LocalizablePath("WebTabsActivity_Path", typeof(Resources))]
    [Image(typeof(GetOpenedTabs), "Activities.Web.Icons.get_opened_tabs.svg")]
    [PathIndex(40, 30, 10)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class GetOpenedTabs : ABrowserActivity
    {
        /// <summary>
        /// Marked both required and output; Execute assigns a new list on each run rather than
        /// adding to an existing one.
        /// </summary>
        [LocalizableScreenName("GetOpenedTabs_List_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetOpenedTabs_List_Description", typeof(Resources))]
        [IsRequired(true)]
        [IsOut(true, false)]
        public List<String> List { get; set; }

        public override void Execute(int? optionID)
        {
            // ToList enumerates the result now and stores a new List, so the output does not
            // change as the browser's tabs change later.
            List = Browser.GetOpenedTabs().ToList();
        }
    }
}
