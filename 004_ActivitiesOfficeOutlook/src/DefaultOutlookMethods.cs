using System;
using System.Linq;
using Activities.Office.Outlook.Properties;
using NetOffice.OutlookApi;

namespace Activities.Office.Outlook
{
    internal static class DefaultOutlookMethods
    {
        /// <summary>
        /// The Outlook of the signed-in user; NetOffice attaches to it, starting it when it is not running.
        /// </summary>
        internal static Application GetOutlookApp() => new Application();

        /// <summary>
        /// The profile's account whose SMTP address or display name is the given text (case ignored).
        /// </summary>
        internal static Account FindAccount(Application app, string account) =>
            app.Session.Accounts.FirstOrDefault(a => string.Equals(a.SmtpAddress, account, StringComparison.OrdinalIgnoreCase)
                                                  || string.Equals(a.DisplayName, account, StringComparison.OrdinalIgnoreCase))
            ?? throw new ArgumentException(Resources.AccountError);
    }
}
