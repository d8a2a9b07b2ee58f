// Stand-in for the native local-notification plug-in (push; a device feature: a plain stand-in). It writes the
// alarm it would schedule to the log.
using UnityEngine;

public class push
{
    public static void startAlarm(string title, string subtitle, string message, int minutes, string channel)
    {
        Debug.Log("[push] " + channel + ": \"" + title + " / " + subtitle + ": " + message + "\" in " + minutes + " minutes");
    }
}
