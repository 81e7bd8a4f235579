/*
 * Two command template kinds: Word and CharactersChain.
 */
namespace Runner.Core.Models.ChatCommands
{
    public enum CommandTemplateType
    {
        Word, CharactersChain
    }
}
