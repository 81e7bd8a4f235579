// The files import this namespace but call nothing from it; this declaration lets the imports stand.
namespace ChromeMessagingHost.Extensions
{
}
