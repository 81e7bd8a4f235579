/*
 * Contract for a chat command that builds IChatCommandArgs in one of two ways: from a chat message
 * plus two contact GUIDs, or as defaults from a selected contact. It also raises user interface
 * state changes.
 */
using System;
using System.Collections.Generic;
using Runner.Core.Arguments;
using Runner.Core.Contacts;
using Runner.Core.InterfaceOptions;

namespace Runner.Core.Models.ChatCommands.ActionCommand;

public interface IChatActionCommand : IChatCommand
{
    event EventHandler<UserInterfaceOptions> UserInterfaceStateChanged;
    IChatCommandArgs CommandArgs { get; }
    void CreateArgs(string chatMessage, Guid selectedContactGuid, Guid targetContactGuid, List<object> additionalArguments);
    void CreateDefaultArgs(IContact selectedContact, List<object> additionalArguments);
}
