/*
 * Lists the named broadcast operations, with None as the default value.
 */
namespace WebMessagingHost.Services;

internal enum BroadcastFunctions
{
    None,
    Highlight,
    AttachUrl,
    AttachTitle,
    FindElement,
    FindElements,
    GetActiveInfo,
    ElementFunction,
}
