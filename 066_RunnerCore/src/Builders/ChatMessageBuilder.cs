/*
 * Builds chat texts from localized resource strings, with no state of its own. Most methods either
 * return a resource as stored or pass it to string.Format with a contact or connection name, a
 * version, a count or the current time. The groups cover licensing, task and robot status, default
 * command texts, activity dialogs, connection progress, task loading and robot log recording. The
 * timeout texts first pick a count-dependent wording from a DeclensionNumberData and then insert
 * the number into that wording.
 */
using System;
using Runner.Core.Arguments;
using Runner.Core.Contacts;
using Runner.Core.History;
using Runner.Core.Localization;
using Runner.Core.Models.ChatCommands;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Settings;

namespace Runner.Core.Builders
{
    public static class ChatMessageBuilder
    {

        public static string CommandPrefix()
        {
            // The prefix is one Unicode code point turned into a string, followed by a single
            // space, so any command text placed after it is separated by that space.
            return char.ConvertFromUtf32(8594) + " ";
        }

        public static string LicenseMessage(bool demo, bool local, bool master, bool masterError)
        {
            // The flags are checked in a fixed order: demo, local, master, masterError. The first
            // true flag wins, so demo and master both true yields the demo text. With every flag
            // false the result is an empty string, not null.
            if (demo)
                return Resources.ChatMessageBuilder_LicenseDemoMessage;
            if (local)
                return Resources.ChatMessageBuilder_LicenseLocalMessage;
            if (master)
                return Resources.ChatMessageBuilder_LicenseMasterMessage;
            if (masterError)
                return Resources.ChatMessageBuilder_LicenseMasterMessageError;

            return string.Empty;
        }

        public static string ActivityRunnerUserContinue(string contactName)
        {
            // contactName fills placeholder {0} of the resource. If the resource asked for more
            // arguments than are passed, string.Format would throw FormatException.
            return string.Format(Resources.ChatMessageBuilder_Activity_Runner_UserContinue, contactName);
        }

        public static string ActivityRunnerTimeoutMessage(string contactName)
        {
            return string.Format(Resources.ChatMessageBuilder_Activity_Runner_TimeoutMessage, contactName);
        }

        // USER COMMANDS

        public static string TaskNotFound()
        {
            // Even with no arguments, string.Format still parses the resource. Doubled braces are
            // unescaped, and any placeholder in the resource would throw FormatException.
            return string
                .Format(Resources.ChatMessageBuilder_TaskNotFound);
        }

        public static string ParameterHasError()
        {
            // Reuses the parameter window's invalid-parameter resource instead of a
            // ChatMessageBuilder key.
            return Resources.ParameterWindow_InvalidParameterMessage;
        }

        public static string LicenseError()
        {
            return Resources.ChatMessageBuilder_LicenseError;
        }

        #region Task

        public static string TaskStatusNotAllowToExecuteCommand(string contactDisplayName)
        {
            return string.Format(Resources.ChatMessageBuilder_TaskStatusNotAllowToExecuteCommand, contactDisplayName);
        }

        public static string TaskNotAssignedQueueExecuteCommand(string contactDisplayName)
        {
            return string.Format(Resources.ChatMessageBuilder_TaskNotAssignedQueueExecuteCommand, contactDisplayName);
        }

        public static string OutOfDateVersionOfMasterToExecuteCommand(Version minSupported)
        {
            // The Version is formatted through its ToString, so a version built as 2.1 appears as
            // 2.1, with no zero build or revision added.
            return string.Format(Resources.ChatMessageBuilder_OutOfDateVersionOfMasterToExecuteCommand, minSupported);
        }

        public static string ConnectionsStatusNotAllowToExecuteCommand(string contactDisplayName)
        {
            return string.Format(Resources.ChatMessageBuilder_ConnectionStatusNotAllowToExecuteCommand, contactDisplayName);
        }

        public static string ContactTypeNotAllowToExecuteCommand(string contactDisplayName)
        {
            return string.Format(Resources.ChatMessageBuilder_TypeOfContactNotAllowToExecuteCommand, contactDisplayName);
        }

        public static string RobotStarted(string contactDisplayName)
        {
            // The current local time from ToLongTimeString is the second format argument, so the
            // resource can show it at {1} next to the name at {0}. The time layout follows the
            // current culture.
            return string.Format(Resources.ChatMessageBuilder_RobotStarted, contactDisplayName, DateTime.Now.ToLongTimeString());
        }

        public static string RobotStopped(string contactDisplayName)
        {
            // Uses the same name-and-local-time formatting as RobotStarted, with the stop
            // resource.
            return string.Format(Resources.ChatMessageBuilder_RobotStopped, contactDisplayName, DateTime.Now.ToLongTimeString());
        }

        public static string RobotFinished(string contactDisplayName)
        {
            // Uses the same name-and-local-time formatting as RobotStarted, with the finish
            // resource.
            return string.Format(Resources.ChatMessageBuilder_RobotFinished, contactDisplayName, DateTime.Now.ToLongTimeString());
        }

        public static string RobotWasNotStarted(string contactDisplayName)
        {
            // Unlike the start, stop and finish texts, this one has no timestamp argument.
            return string.Format(Resources.ChatMessageBuilder_RobotWasNotStarted, contactDisplayName);

        }
        public static string RobotException(string contactDisplayName)
        {
            // Also adds the current local time as {1}, like the start, stop and finish texts.
            return string.Format(Resources.ChatMessageBuilder_RobotException, contactDisplayName, DateTime.Now.ToLongTimeString());

        }

        public static string CanNotStartRobot(string contactDisplayName)
        {
            return string.Format(Resources.ChatMessageBuilder_CanNotStartRobot, contactDisplayName);
        }

        public static string RobotIsBusy(string contactDisplayName)
        {
            return string.Format(Resources.ChatMessageBuilder_RobotIsBusy, contactDisplayName);
        }

        public static string RunnerIsAlreadyUsingConnection(string contactDisplayName)
        {
            return string.Format(Resources.ChatMessageBuilder_RunnerIsAlreadyUsingConnection, contactDisplayName);
        }

        public static string RobotIsFree()
        {
            // Returned unformatted, so this text takes no contact name.
            return Resources.ChatMessageBuilder_RobotIsFree;
        }
        #endregion

        // DEFAULT COMMANDS
        public static string StartRobotDefultCommand()
        {
            // The default command texts below are returned exactly as stored in resources, with no
            // formatting and no arguments.
            return Resources.ChatMessageBuilder_StartRobot;
        }

        public static string StopRobotDefaultCommand()
        {
            return Resources.ChatMessageBuilder_StopRobot;
        }

        public static string StartTaskImpactDefultCommand()
        {
            return Resources.ChatMessageBuilder_StartTaskImpact;
        }

        public static string CancelTaskImpactDefultCommand()
        {
            return Resources.ChatMessageBuilder_CancelTaskImpact;
        }

        public static string SendAnswerToRobotDefaultCommand()
        {
            return Resources.ChatMessageBuilder_AnswerToRobot;
        }

        public static string AskHowAreYouDefaultCommand()
        {
            return Resources.ChatMessageBuilder_HowAreYou;
        }

        public static string SayHelloDefaultCommand()
        {
            return Resources.ChatMessageBuilder_Hello;
        }

        public static string CallToadDefaultCommand()
        {
            return Resources.ChatMessageBuilder_YouAreAToad;
        }

        public static string CallShowImageDefaultCommand()
        {
            return Resources.ChatMessageBuilder_ShowImage;
        }

        #region Robot Shorts

        #region ACTIVITIES
        // header

        public static string ActivityHeader()
        {
            // The activity header texts are plain resource lookups with no arguments.
            return Resources.ChatMessageBuilder_Activity_Header;
        }

        public static string ActivityMessageBoxHeader()
        {
            return Resources.ChatMessageBuilder_Activity_MessageBox_Header;
        }

        public static string ActivityInputBoxHeader()
        {
            return Resources.ChatMessageBuilder_Activity_InputBox_Header;
        }

        // content

        public static string ActivityTitle(string title)
        {
            // The title is passed as an argument, not as the format, so braces inside the title
            // are inserted literally and cannot cause a FormatException.
            return string.Format(Resources.ChatMessageBuilder_Activity_TitleMessage, title);
        }

        public static string ActivityText(string text)
        {
            return string.Format(Resources.ChatMessageBuilder_Activity_TextMessage, text);
        }


        public static string ActivityTimeoutMessageBox(int timeoutSeconds)
        {
            // timeoutSeconds is used twice: first to choose a wording from the declension data,
            // then as {0} inside that wording. For example, 30 selects a form and then appears as
            // 30 in it. If the chosen wording has no placeholder, the number is left out.
            return string.Format(ActivityDeclensionTimeoutMessageBox().GetString(timeoutSeconds), timeoutSeconds);
        }

        public static string ActivityTimeoutMessageBox()
        {
            // This overload takes no count. It returns the generic notification with no declension
            // step and no formatting.
            return Resources.ChatMessageBuilder_Activity_Timeout_MessageBox_Notification;
        }

        public static DeclensionNumberData ActivityDeclensionTimeoutMessageBox()
        {
            // A new DeclensionNumberData is built on every call from four variants, passed in the
            // order _1, _2, _5, _Last. How one is chosen depends on GetString in that type.
            return new DeclensionNumberData(Resources.ChatMessageBuilder_Activity_Timeout_MessageBox_Notification_1, Resources.ChatMessageBuilder_Activity_Timeout_MessageBox_Notification_2, Resources.ChatMessageBuilder_Activity_Timeout_MessageBox_Notification_5, Resources.ChatMessageBuilder_Activity_Timeout_MessageBox_Notification_Last);
        }

        public static string ActivityTimeoutInputBox(int timeoutSeconds)
        {
            // Uses the same two-step choose-then-format path as the message box timeout, but with
            // the input box variants.
            return string.Format(ActivityDeclensionTimeoutInputBox().GetString(timeoutSeconds), timeoutSeconds);
        }

        public static string ActivityTimeoutInputBox()
        {
            return Resources.ChatMessageBuilder_Activity_Timeout_InputBox_Notification;
        }

        public static DeclensionNumberData ActivityDeclensionTimeoutInputBox()
        {
            // Passes the input box variants in the same _1, _2, _5, _Last order as the message box
            // version.
            return new DeclensionNumberData(Resources.ChatMessageBuilder_Activity_Timeout_InputBox_Notification_1, Resources.ChatMessageBuilder_Activity_Timeout_InputBox_Notification_2, Resources.ChatMessageBuilder_Activity_Timeout_InputBox_Notification_5, Resources.ChatMessageBuilder_Activity_Timeout_InputBox_Notification_Last);
        }

        public static string ActivityRunnerNotification(string contactName)
        {
            // contactName is inserted as {0} of the runner notification resource.
            return string.Format(Resources.ChatMessageBuilder_Activity_Runner_Notification, contactName);
        }

        public static string ActivityInputBoxNotification()
        {
            return Resources.ChatMessageBuilder_Activity_InputBox_Notification;
        }

        #endregion ACTIVITIES

        #region Connection activities

        public static string Connect()
        {
            // Connect and Disconnect return bare resource texts. The methods that follow take the
            // connection name as {0}.
            return Resources.ChatMessageBuilder_Connect;
        }

        public static string Disconnect()
        {
            return Resources.ChatMessageBuilder_Disconnect;
        }

        public static string StartingConnecting(string connectionName)
        {
            return string.Format(Resources.ChatMessageBuilder_StartingConnecting, connectionName);
        }

        public static string Connected(string connectionName)
        {
            return string.Format(Resources.ChatMessageBuilder_Connected, connectionName);
        }

        public static string ConnectingCanceled(string connectionName)
        {
            return string.Format(Resources.ChatMessageBuilder_ConnectingCanceled, connectionName);
        }

        public static string Disconnected(string connectionName)
        {
            return string.Format(Resources.ChatMessageBuilder_Disconnected, connectionName);
        }

        /// <summary>
        /// The lost, failed, restored and restoring texts differ only in their resource key. Each
        /// one inserts connectionName.
        /// </summary>
        public static string ConnectionLost(string connectionName)
        {
            return string.Format(Resources.ChatMessageBuilder_ConnectionLost, connectionName);
        }

        public static string ConnectingFailed(string connectionName)
        {
            return string.Format(Resources.ChatMessageBuilder_ConnectingFailed, connectionName);
        }


        public static string ConnectionRestored(string connectionName)
        {
            return string.Format(Resources.ChatMessageBuilder_ConnectionRestored, connectionName);
        }
        public static string RestoringConnection(string connectionName)
        {
            return string.Format(Resources.ChatMessageBuilder_RestoringConnection, connectionName);
        }
        #endregion

        #region Tasks

        public static string LoadTasks()
        {
            // The task loading texts take no arguments and are returned as stored.
            return Resources.ChatMessageBuilder_LoadTasks;
        }

        public static string LoadTasksCommandCompleted()
        {
            return Resources.ChatMessageBuilder_LoadTasksCommandCompleted;
        }

        public static string StartingLoadingTasks()
        {
            return Resources.ChatMessageBuilder_StartingLoadingTasks;
        }

        public static string NoActviveEvvivioMasterConnection()
        {
            // Returns the not-connected text without any connection name inserted.
            return Resources.ChatMessageBuilder_NotConnectedToEvvivioMaster;
        }

        public static string TasksAreStillLoading()
        {
            return Resources.ChatMessageBuilder_TasksAreStillLoading;
        }

        #endregion




        #endregion

        #region Robot Log

        public static string RobotLogLoadingError()
        {
            // The robot log texts are fixed resources with no formatting.
            return Resources.ChatMessageBuilder_RobotLogLoadingError;
        }

        public static string FinishingRecordingPreviousLaunchLogs()
        {
            return Resources.ChatMessageBuilder_FinishingRecordingPreviousLaunchLogs;
        }

        public static string FinishedRecordingLogs()
        {
            return Resources.ChatMessageBuilder_FinishedRecordingLogs;
        }

        #endregion
    }
}
