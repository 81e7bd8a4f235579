/*
 * Starts SAP GUI and logs on in one of three ways. Option 0 runs sapshcut with the system, client,
 * user, password and language as command-line arguments. Option 1 opens saplogon, double-clicks
 * the entry whose text equals SID, and types client, language, password and user into the logon
 * screen before pressing Enter. Any other option opens saplogon and double-clicks the SID entry
 * without entering credentials. All three end in WaitLogin, which polls for an info popup, the
 * main window's status bar or an SID error text until a deadline.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security;
using System.Threading.Tasks;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Desktop.Core.Keyboard;
using Activities.Desktop.Core;
using Activities.Desktop.Enums;
using Activities.SAP;
using Activities.SAP.Properties;
using VisualProvider.WindowsDesktop;
using Activities.Desktop.SAP;
using static Activities.SAP.Properties.Resources;

namespace Activities.Desktop.Sap
{
    [LocalizableScreenName(nameof(Logon_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Logon_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Logon_Option0), nameof(Logon_Option1), nameof(Logon_Option2))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Logon_Option0_Description), nameof(Logon_Option1_Description), nameof(Logon_Option2_Description))]
    [LocalizablePath(nameof(SapActivity_Path), typeof(Resources))]
    [Image(typeof(Logon), "Activities.SAP.Icons.sap.svg")]
    [PathIndex(270, 10)]
    public class Logon
        : VALVINOR.Core.Activity
    {
        #region Fields

        private const string XpathToSbar = "/SapGuiElement[@Id = '/app/con[0]/ses[0]/wnd[0]/sbar']";
        private const string XpathInfo = "/SapGuiElement[@Id = '/app/con[0]/ses[0]/wnd[1]/usr/txtMESSTXT1']";
        private const string XpathErrorSID = "/Window[@Name = 'SAP GUI']/Text[@ClassName = 'Static' and @ControlType = 'Text' and @IsDialog = 'False']";
        /// <summary>
        /// A new value is computed on every read, always 30 seconds after that moment, so callers
        /// store it once to get a fixed deadline.
        /// </summary>
        private DateTime EndTime => DateTime.UtcNow.AddSeconds(30);

        #endregion

        #region Properties

        [LocalizableScreenName(nameof(Logon_User_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Logon_User_Description), typeof(Resources))]
        [Options(0, 1)]
        public string User { get; set; }

        [LocalizableScreenName(nameof(Logon_SID_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Logon_SID_Description), typeof(Resources))]
        public string SID { get; set; } = "NPL";


        [LocalizableScreenName(nameof(Logon_Password_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Logon_Password_Description), typeof(Resources))]
        [Options(0, 1)]
        public string Password { get; set; }


        [LocalizableScreenName(nameof(Logon_SecurePassword_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Logon_SecurePassword_Description), typeof(Resources))]
        [Options(0, 1)]
        public SecureString SecurePassword { get; set; }


        [LocalizableScreenName(nameof(Logon_Client_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Logon_Client_Description), typeof(Resources))]
        [Options(0, 1)]
        public string Client { get; set; } = "001";


        [LocalizableScreenName(nameof(Logon_Language_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Logon_Language_Description), typeof(Resources))]
        [Options(0, 1)]
        public string Language { get; set; } = "EN";


        [LocalizableScreenName(nameof(Logon_PathToSapshcut_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Logon_PathToSapshcut_Description), typeof(Resources))]
        [Options(0)]
        public string PathToSapshcut { get; set; } = @"C:\Program Files (x86)\SAP\FrontEnd\SAPgui\sapshcut.exe";


        [LocalizableScreenName(nameof(Logon_PathToLogon_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Logon_PathToLogon_Description), typeof(Resources))]
        [Options(1, 2)]
        public string PathToLogon { get; set; } = @"C:\Program Files (x86)\SAP\FrontEnd\SAPgui\saplogon.exe";
        #endregion

        #region Public Methods
        public override void Execute(int? optionID)
        {
            var password = string.Empty;
            // Only options 0 and 1 need a password. A Password that is not blank wins; otherwise
            // SecurePassword is turned into plain text through NetworkCredential, and an empty
            // SecurePassword raises ArgumentException.
            if (optionID.HasValue && optionID.Value is 0 or 1)
            {
#pragma warning disable CA1062
                password = !string.IsNullOrWhiteSpace(Password) ? Password
                    : SecurePassword.Length > 0 ? new System.Net.NetworkCredential(string.Empty, SecurePassword).Password
                    : throw new ArgumentException(nameof(password));
#pragma warning restore CA1062
            }

            // This throws only when both executables are missing; the exception names
            // PathToSapshcut for option 0 and PathToLogon for every other option.
            if (!File.Exists(PathToSapshcut) && !File.Exists(PathToLogon))
            {
                if (optionID.HasValue && optionID == 0)
                    throw new FileNotFoundException(nameof(PathToSapshcut));
                throw new FileNotFoundException(nameof(PathToLogon));
            }

            // A null option, 2 or any other value falls to the default branch, which starts
            // saplogon without credentials.
            switch (optionID)
            {
                case 0:
                    StartSapByShcut(password);
                    break;
                case 1:
                    StartSapGui(password);
                    break;
                default:
                    StartSapGuiWithOutAutorization();
                    break;
            }
        }

        private void StartSapGui(string password)
        {
            // The process handle is discarded; the logon window is found afterwards by UI
            // Automation search.
            _ = Process.Start(PathToLogon);

            var keyboardSendHotkeyAct =
                new KeyboardSendHotkey { Key = EmulatedKeyCode.KEY_RETURN };

            // This blocks until one of the SID searches finishes, at most about 30 seconds.
            var uiElement = FindUiElementBySidAsync().Result;

            if (uiElement == null)
                throw new InvalidOperationException(Resources.SapLogon_SapWindow_NotFound);

            // Double-clicking the SID list entry opens that system's logon screen, where the
            // fields below are filled in.
            uiElement.Click(MouseClickType.DoubleClick, true);

            var waitForElementAct = new WaitForElement
            {
                XPath = "/SapGuiElement[@Id = '/app/con[0]/ses[0]/wnd[0]/usr/txtRSYST-MANDT']",
            };

            var enterTextAct = new EnterTextElement();

            // Option 0 waits for the client field to appear and throws TimeoutException after its
            // default 30 seconds, so text is typed only into an existing screen.
            waitForElementAct.Execute(0);
            // One EnterTextElement instance is reused; RunTypeTo overwrites its XPath and Text
            // before each run.
            RunTypeTo(enterTextAct, "/SapGuiElement[@Id = '/app/con[0]/ses[0]/wnd[0]/usr/txtRSYST-MANDT']", Client);
            RunTypeTo(enterTextAct, "/SapGuiElement[@Id = '/app/con[0]/ses[0]/wnd[0]/usr/txtRSYST-LANGU']", Language);
            RunTypeTo(enterTextAct, "/SapGuiElement[@Id = '/app/con[0]/ses[0]/wnd[0]/usr/pwdRSYST-BCODE']", password);
            RunTypeTo(enterTextAct, "/SapGuiElement[@Id = '/app/con[0]/ses[0]/wnd[0]/usr/txtRSYST-BNAME']", User);

            // The 300 ms pause comes before Enter is sent, and both the delay and the wait are cut
            // short by CancellationToken.
            Task.Delay(300, CancellationToken).Wait(CancellationToken);
            keyboardSendHotkeyAct.Execute(null);

            WaitLogin();
        }

        private void StartSapGuiWithOutAutorization()
        {
            _ = Process.Start(PathToLogon);

            var uiElement = FindUiElementBySidAsync().Result;

            if (uiElement == null)
                throw new InvalidOperationException(Resources.SapLogon_SapWindow_NotFound);

            uiElement.Click(MouseClickType.DoubleClick, true);

            WaitLogin();
        }
        #endregion

        /// <summary>
        /// Runs four XPath variants for the SID entry in parallel. Each one polls every 300 ms
        /// until the shared deadline and treats exceptions as not found. The result is that of
        /// whichever task finishes first, which is either a found element or null after the
        /// deadline; the other tasks are not awaited.
        /// </summary>
        private async Task<DesktopUIElementUIA3?> FindUiElementBySidAsync()
        {
            string[] xpaths = { 
                $"/Window[contains(@Name, 'SAP')]//List//ListItem//Text[@Name = '{SID}']",
                $"/Window[contains(@Name, 'SAP')]/List//ListItem//Text[@Name = '{SID}']",
                $"/Window[contains(@Name, 'SAP')]/List/ListItem//Text[@Name = '{SID}']",
                $"/Window[contains(@Name, 'SAP')]/List/ListItem/Text[@Name = '{SID}']"
            };
            var desktopProvider = new WindowsDesktopProvider();

            // Read once so all four searches stop at the same moment instead of each recomputing a
            // later deadline.
            var endTime = EndTime;
            var tasks = new List<Task<DesktopUIElementUIA3?>>();
            foreach (var xpath in xpaths)
            {
                var task = Task.Run(async () =>
                {
                    DesktopUIElementUIA3? uiElement = null;
                    do
                    {
                        try
                        {
                            // Any exception from the lookup is swallowed, and the loop keeps
                            // polling as if nothing were found.
                            uiElement = await desktopProvider.GetElementByXPathAsync(xpath!, CancellationToken).ConfigureAwait(false);
                        }
                        catch { }
                        if (uiElement != null)
                            break;

                        await Task.Delay(300);

                        CheckPauseOrCancel();
                    } while (DateTime.UtcNow < endTime);

                    return uiElement;
                });
                tasks.Add(task);
            }
            // WhenAny yields the first completed task, and the second await unwraps its element or
            // null.
            return await (await Task.WhenAny(tasks).ConfigureAwait(false)).ConfigureAwait(false);
        }

        private void RunTypeTo(EnterTextElement typeInto, string xpath, string text)
        {
            typeInto.XPath = xpath;
            typeInto.Text = text;
            typeInto.Execute(0);
        }

        private void StartSapByShcut(string password)
        {
            // The values are inserted unquoted; with the defaults SID NPL, Client 001 and Language
            // EN this gives -system=NPL -client=001 -user=… -password=… -language=EN.
            var arguments = $"-system={SID} -client={Client} -user={User} -password={password} -language={Language}";
            _ = Process.Start(PathToSapshcut, arguments);

            WaitLogin();
        }

        /// <summary>
        /// Gets represenatation to display as an activity
        /// </summary>
        public override string GetRepresentation(int? optionID) =>
            optionID switch
            {
                0 => Resources.Logon_Representation_Option0,
                1 => Resources.Logon_Representation_Option1,
                _ => Resources.Logon_Representation_Option2
            };

        /// <summary>
        /// Wait until login finish
        /// </summary>
        private void WaitLogin()
        {
            // Checks the three outcomes in order on each pass: an info popup in wnd[1] means
            // success, the main window's status bar means success unless it shows an error, and
            // the SID error text means failure.
            var findMainSapWindowAct = new ElementExists { XPath = XpathToSbar };

            var findInfoWindowAct = new ElementExists { XPath = XpathInfo };

            var findErrorWindowSIDAct = new ElementExist { XPath = XpathErrorSID };

            // endTime10Sec is t+10 and EndTime, read afterwards, is t+30, so the deadline is
            // always the 30-second one.
            var endTime10Sec = DateTime.UtcNow.AddSeconds(10);

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            var endTime = EndTime < endTime10Sec ? endTime10Sec : EndTime;

            do
            {
                try
                {
                    // Exceptions are ignored so that a missing window does not end the loop;
                    // Result is read right after either way.
                    findInfoWindowAct.Execute(0);
                }
                catch { }

                // An info popup counts as finished login, and the method returns without reading
                // the status bar.
                if (findInfoWindowAct.Result)
                    return;

                try
                {
                    findMainSapWindowAct.Execute(0);
                }
                catch { }

                if (findMainSapWindowAct!.Result)
                {
                    var message = "";
                    var type = "";
                    // MessageType and MessageText start as empty strings and are read back from
                    // the activity after Execute.
                    var getStatusBarInfoAct = new Activities.Desktop.SAP.GetStatusBarInfo
                    {
                        XPath = XpathToSbar,
                        MessageType = type,
                        MessageText = message
                    };
                    getStatusBarInfoAct.Execute(0);
                    type = getStatusBarInfoAct.MessageType;
                    message = getStatusBarInfoAct.MessageText;
                    // Status bar type E or A becomes an InvalidOperationException carrying the
                    // status bar text; any other type, including empty, counts as a successful
                    // login.
                    if (type is "E" or "A")
                    {
                        throw new InvalidOperationException(message);
                    }

                    return;
                }

                try
                {
                    findErrorWindowSIDAct.Execute(0);
                }
                catch { }

                // Once the SID error text exists, its element's Name is thrown as the message; if
                // FindDesktopElements sets no element, the method returns without error.
                if (findErrorWindowSIDAct!.Result)
                {
                    UIElement? errorMsg = null;
                    FindDesktopElements findDesktopElementsAct = new() { XPath = XpathErrorSID, Element = errorMsg };
                    findDesktopElementsAct.Execute(0);
                    if (findDesktopElementsAct.Element != null)
                    {
                        throw new InvalidOperationException(findDesktopElementsAct.Element.Name);
                    }
                    return;
                }

                // If the deadline passes with none of the three found, the loop ends and the
                // method returns without throwing.
                CheckPauseOrCancel();
            } while (DateTime.UtcNow < endTime);
        }

    }
}
