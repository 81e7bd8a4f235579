/*
 * Adds a search-time setting with a default of 30 to the XPath search base. It is shown only for
 * option 0, through its Options attribute.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

namespace Activities.Desktop
{
    /// <summary>
    /// Отбрабатывает xpath и ищет элементы
    /// </summary>
    public abstract class DesktopUISearchWithTimeOutBaseActivity : DesktopUIXPathSearchBaseActivity
    {
        #region Constructors

        /// <summary>
        /// Uses the parameterless base constructor, so the input blocker comes lazily from the
        /// service locator.
        /// </summary>
        protected DesktopUISearchWithTimeOutBaseActivity()  { }

        #endregion

        #region Properties

        [LocalizableScreenName(
            nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_TimeToSearchElement_ScreenName),
            typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(
            nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_TimeToSearchElement_Description),
            typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int TimeToSearchElement { get; set; } =  30;
        #endregion

    }
}
