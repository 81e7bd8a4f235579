/*
 * Lists event-capture commands Start, Check and Stop, with None as default.
 */
namespace WebMessagingHost.Services;

internal enum EventCatchFunction
{
    None,
    Start,
    Check,
    Stop,
}
