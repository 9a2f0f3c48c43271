// Stand-in for the LocalNotification plugin: Android local notifications, printed instead of scheduled.
using UnityEngine;

/// <summary>Schedules and cancels the device's local notifications.</summary>
public static class LocalNotification
{
    /// <summary>Prints the notification that would fire after delay seconds and repeat every timeout seconds.</summary>
    public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message,
        Color bgColor, bool sound = true, bool vibrate = true, bool lights = true)
    {
        Debug.Log(string.Format("[notification] #{0} scheduled in {1} s, every {2} s: {3}: {4}", id, delay, timeout, title, message));
    }

    /// <summary>Prints that the notification would be cancelled.</summary>
    public static void CancelNotification(int id)
    {
        Debug.Log(string.Format("[notification] #{0} cancelled", id));
    }
}
