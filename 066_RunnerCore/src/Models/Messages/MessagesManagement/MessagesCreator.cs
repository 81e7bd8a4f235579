/*
 * Builds the chat message objects shown in the runner's conversation: each method picks the sender
 * type, text or styled content and, where it passes them, a timestamp, a new Guid id and the robot
 * launch id the message belongs to. Text comes from ChatMessageBuilder and localized Resources,
 * and several methods delegate to the simpler builders in the same class. The class keeps no
 * fields, so its methods share no state and may be called in any order.
 */
using Runner.Core.Extensions;
using Newtonsoft.Json.Linq;
using EVVIVIO.RPA.Contracts.SignalR;
using Runner.Core.Builders;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Visual;
using Runner.Core.Localization;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessageModels;
using Runner.Core.Services;
using Runner.Core.Statuses;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Runner.Core.Models.Messages.MessagesManagement
{
    /// <summary>
    /// Stateless factory; every method returns a new message object and keeps no reference to it.
    /// </summary>
    public sealed class MessagesCreator
    {
        /// <summary>
        /// Maps a robot lifecycle event to the matching builder text for the named contact and
        /// sends it as a Runner message tied to the launch.
        /// </summary>
        public SimpleMessage CreateRobotEventMessage(string contactDisplayName, Guid robotLaunchGuid,
            RobotEventMessageType robotEventMessageType)
        {
            // Stays empty for any enum value outside Start, Stop and Finish, so such a call still
            // yields a message with empty text rather than throwing.
            string message = string.Empty;

            switch (robotEventMessageType)
            {
                case RobotEventMessageType.Start:
                    message = ChatMessageBuilder.RobotStarted(contactDisplayName);
                    break;
                case RobotEventMessageType.Stop:
                    message = ChatMessageBuilder.RobotStopped(contactDisplayName);
                    break;
                case RobotEventMessageType.Finish:
                    message = ChatMessageBuilder.RobotFinished(contactDisplayName);
                    break;
            }

            return new SimpleMessage(
                MessageSenderType.Runner,
                message,
                id: Guid.NewGuid(),
                robotLaunchGuid: robotLaunchGuid);
        }

        /// <summary>
        /// launchId defaults to Guid.Empty when the message is not tied to a robot launch;
        /// senderAlias is passed through unchanged, including null.
        /// </summary>
        public SimpleMessage CreateSimpleMessage(
            MessageSenderType senderType,
            string message,
            Guid launchId = default,
            string? senderAlias = default)
        {
            return new SimpleMessage(
                senderType,
                message,
                id: Guid.NewGuid(),
                robotLaunchGuid: launchId,
                senderAlias: senderAlias);
        }

        /// <summary>
        /// Unlike CreateSimpleMessage, this passes DateTime.Now explicitly and uses positional
        /// arguments, so argument order must match the SimpleMessage constructor that takes styled
        /// content.
        /// </summary>
        public SimpleMessage CreateStylizedSimpleMessage(
            MessageSenderType senderType,
            StylizedTextContent message,
            Guid launchId = default)
        {
            return new SimpleMessage(
                senderType,
                message,
                DateTime.Now,
                Guid.NewGuid(),
                launchId);
        }

        /// <summary>
        /// Wraps several plain strings as one message; the linked list order is the display order,
        /// and isSelectFile is forwarded to the message unchanged.
        /// </summary>
        public SimpleMessage CreateMultiTextContentSimpleMessage(
            MessageSenderType senderType,
            LinkedList<string> messages,
            bool isSelectFile,
            Guid launchId = default)
        {
            return new SimpleMessage(
                senderType,
                messages,
                messageId: Guid.NewGuid(),
                launchId: launchId,
                isSelectFile: isSelectFile);
        }

        /// <summary>
        /// Same as the plain-text variant, but each list entry is an IContent, so entries can carry
        /// their own styles.
        /// </summary>
        public SimpleMessage CreateMultiStylizedTextContentSimpleMessage(
            MessageSenderType senderType,
            LinkedList<IContent> messages,
            bool isSelectFile,
            Guid launchId = default)
        {
            return new SimpleMessage(
                senderType,
                messages,
                messageId: Guid.NewGuid(),
                launchId: launchId,
                isSelectFile: isSelectFile);
        }

        /// <summary>
        /// Builds a Runner message with both the runner-facing text and the error text, stamped
        /// with the current local time.
        /// </summary>
        public SimpleMessage CreateSimpleExceptionMessage(string runnerMessage, string errorMessage, Guid launchId = default)
        {
            return new SimpleMessage(MessageSenderType.Runner, runnerMessage, errorMessage,
                DateTime.Now, Guid.NewGuid(), launchId);
        }

        /// <summary>
        /// Produces a two-part Robot message: the title in bold, then the body text without style.
        /// </summary>
        public SimpleMessage CreateActivityMessage(
            string typeMessage,
            string title,
            string text,
            bool isSelectFile,
            Guid robotLaunchGuid)
        {
            var messages = new LinkedList<IContent>();
            messages.AddLast(new StylizedTextContent(title) { Style = StylizedTextType.Bold });
            messages.AddLast(new StylizedTextContent(text));

            return CreateMultiStylizedTextContentSimpleMessage(MessageSenderType.Robot, messages, isSelectFile,
                 robotLaunchGuid);
        }

        /// <summary>
        /// Turns a JSON object string into a readable "name = value" listing under a localized
        /// title; JObject.Parse throws if the text is not a JSON object.
        /// </summary>
        public SimpleMessage CreateActivityMessage(
            string text,
            Guid robotLaunchGuid)
        {
            string title = Resources.ChatMessageBuilder_CreateActivityMessage;

            // Children() yields the top-level properties and Values() yields each property's value
            // token, whose Path is the property name, e.g. {"name":"A","count":2} gives tokens
            // with paths "name" and "count".
            var properties = JObject.Parse(text).Children().Values();
            var stringBuilder = new StringBuilder();
            foreach (var prop in properties)
            {
                // The lookup finds the token whose path equals the current one, so each line
                // prints that token, e.g. "name = A" then "count = 2", each ended by a newline
                // from AppendLine.
                stringBuilder.AppendLine($"{prop.Path} = {properties.FirstOrDefault(x => x.Path == prop.Path)}");
            }

            var messages = new LinkedList<string>();
            messages.AddLast(title);
            messages.AddLast(stringBuilder.ToString());

            // false means this listing never asks for a file selection.
            return CreateMultiTextContentSimpleMessage(MessageSenderType.Robot, messages, false,
                 robotLaunchGuid);
        }

        /// <summary>
        /// Italic Robot notice about a message box timeout; the raw timeout and the builder's
        /// declension data go into the message alongside the formatted text.
        /// </summary>
        public SimpleMessage CreateActivityTimeoutMessageBoxMessage(int timeout, Guid robotLaunchGuid)
        {
            var message = ChatMessageBuilder.ActivityTimeoutMessageBox(timeout);
            var declensionData = ChatMessageBuilder.ActivityDeclensionTimeoutMessageBox();

            return new SimpleMessage(
                MessageSenderType.Robot,
                new StylizedTextContent(message) { Style = StylizedTextType.Italic },
                timeout,
                declensionData,
                Guid.NewGuid(),
                robotLaunchGuid);
       }

        /// <summary>
        /// Same shape as the message box variant, but with the input box wording and declension
        /// data from the builder.
        /// </summary>
        public SimpleMessage CreateActivityTimeoutInputBoxMessage(int timeout, Guid robotLaunchGuid)
        {
            var message = ChatMessageBuilder.ActivityTimeoutInputBox(timeout);
            var declensionData = ChatMessageBuilder.ActivityDeclensionTimeoutInputBox();

            return new SimpleMessage(
                MessageSenderType.Robot,
                new StylizedTextContent(message) { Style = StylizedTextType.Italic },
                timeout,
                declensionData,
                Guid.NewGuid(),
                robotLaunchGuid);
        }

        /// <summary>
        /// No id is passed here, unlike most methods in this class; only text, time and launch id
        /// are supplied.
        /// </summary>
        public SimpleMessage CreateActivityInputBoxMessage(Guid robotLaunchGuid)
        {
            return new SimpleMessage(
                MessageSenderType.Robot,
                new StylizedTextContent(ChatMessageBuilder.ActivityInputBoxNotification()) { Style = StylizedTextType.Italic },
                DateTime.Now,
                robotLaunchGuid);
        }

        /// <summary>
        /// Italic Robot notice built from the contact's display name, tied to the launch like the
        /// input box notice.
        /// </summary>
        public SimpleMessage CreateActivityRunnerMessage(string contactDisplayName, Guid robotLaunchGuid)
        {
            return new SimpleMessage(
                MessageSenderType.Robot,
                new StylizedTextContent(ChatMessageBuilder.ActivityRunnerNotification(contactDisplayName)) { Style = StylizedTextType.Italic },
                DateTime.Now,
                robotLaunchGuid);
        }

        /// <summary>
        /// Keeps the stack trace separate from the two messages so the exception message type can
        /// hold all three.
        /// </summary>
        public RobotExceptionMessage CreateRobotExceptionMessage(
            string runnerMessage,
            string exMessage,
            string stackTrace,
            Guid launchId = default)
        {
            return new RobotExceptionMessage(
                runnerMessage,
                exMessage,
                stackTrace,
                DateTime.Now,
                Guid.NewGuid(),
                launchId);
        }

        /// <summary>
        /// Chooses localized status text from the task impact contact's status; the message carries
        /// no launch id.
        /// </summary>
        public SimpleMessage CreateStatusTaskImpactMessage(MasterTaskImpactContact contact)
        {
            // Every listed status maps to one resource string; Queued uses the InQueue resource,
            // and any other value throws NotSupportedException.
            string content = contact.MasterTaskImpactStatus switch
            {
                MasterTaskImpactStatus.Inactive => Resources.ChatMessageBuilder_TaskImpactStatus_Inactive,
                MasterTaskImpactStatus.Ready => Resources.ChatMessageBuilder_TaskImpactStatus_Ready,
                MasterTaskImpactStatus.Running => Resources.ChatMessageBuilder_TaskImpactStatus_Running,
                MasterTaskImpactStatus.Complete => Resources.ChatMessageBuilder_TaskImpactStatus_Complete,
                MasterTaskImpactStatus.Failed => Resources.ChatMessageBuilder_TaskImpactStatus_Failed,
                MasterTaskImpactStatus.Canceled => Resources.ChatMessageBuilder_TaskImpactStatus_Canceled,
                MasterTaskImpactStatus.TimedOut => Resources.ChatMessageBuilder_TaskImpactStatus_TimedOut,
                MasterTaskImpactStatus.Queued => Resources.ChatMessageBuilder_TaskImpactStatus_InQueue,
                _ => throw new NotSupportedException()
            };

            return new SimpleMessage(
                MessageSenderType.Runner,
                content,
                DateTime.Now,
                Guid.NewGuid());
        }

        public SimpleMessage CreateActivityRunnerUserContinueMessage(string contactName,
            Guid robotLaunchGuid)
        {
            var message = ChatMessageBuilder.ActivityRunnerUserContinue(contactName);

            // robotLaunchGuid fills the launchId parameter by position, and senderAlias keeps its
            // null default.
            return CreateSimpleMessage(MessageSenderType.Robot, message, robotLaunchGuid);
        }

        public SimpleMessage CreateActivityRunnerTimeoutMessage(string contactName, Guid robotLaunchGuid)
        {
            var message = ChatMessageBuilder.ActivityRunnerTimeoutMessage(contactName);
            return CreateSimpleMessage(MessageSenderType.Robot, message, robotLaunchGuid);
        }

        public OpenWindowMessage CreateOpenWindowMessage()
        {
            // The message carries empty text.
            return new OpenWindowMessage(MessageSenderType.Robot, string.Empty);
        }

        /// <summary>
        /// When false, the default message for an empty history is taken from the system messages
        /// service resolved through Splat's Locator; when true, a Runner greeting from Resources is
        /// built.
        /// </summary>
        public IMessage CreateFirstMessage(bool createFirstMessageForRunner)
        {
            if (!createFirstMessageForRunner)
                return Locator.Current.GetRequiredService<ISystemMessagesService>().GetEmptyHistoryDefaultMessage();

            IMessage firstMessage = new SimpleMessage(
                MessageSenderType.Runner,
                Resources.SelectedRunnerContact_HelloMessage);

            return firstMessage;
        }

        /// <summary>
        /// Supplies the localized Expand and Collapse labels with the visible log text, plus the
        /// current time, a new id and the launch id.
        /// </summary>
        public IMessage CreateRobotLogsMessage(string visibleText, Guid launchId)
        {
            return new RobotLogsMessage(
                visibleText,
                Resources.ChatMessageBuilder_Expand,
                Resources.ChatMessageBuilder_Collapse,
                DateTime.Now,
                Guid.NewGuid(),
                launchId);
        }

        /// <summary>
        /// The image bytes are passed through ImageHelper.ResizeMessageImage before being wrapped,
        /// and the sender is always Runner in this overload.
        /// </summary>
        public IMessage CreateMessageWithImage(string headerText, byte[] image, string? senderAlias = default)
        {
            var content = new ImageContent(ImageHelper.ResizeMessageImage(image));
            return new ImageMessage(MessageSenderType.Runner, content, headerText, senderAlias: senderAlias);
        }

        /// <summary>
        /// Same image handling as the first overload, but the caller picks the sender and no alias
        /// is set.
        /// </summary>
        public IMessage CreateMessageWithImage(MessageSenderType sender, string headerText, byte[] image)
        {
            var content = new ImageContent(ImageHelper.ResizeMessageImage(image));
            return new ImageMessage(sender, content, headerText);
        }
    }
}
