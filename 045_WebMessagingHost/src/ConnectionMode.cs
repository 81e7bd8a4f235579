/*
 * Defines two connection modes, Free and Direct, with no behavior attached.
 */
namespace WebMessagingHost;

public enum ConnectionMode
{
    Free,
    Direct,
}
