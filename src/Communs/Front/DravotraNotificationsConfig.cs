/*
 * Holds the notification server base address as settable global state.
 */
namespace Dravotra.Communs.Front;

public static class DravotraNotificationsConfig
{
    public static string ServerBaseUri { get; set; } = "Undefined";
}
