using System;
using UnityEngine;

/// <summary>
/// Local notifications on Android, scheduled through the game's notification plugin class over
/// the Android bridge; Clear cancels the pending ones and removes those shown.
/// </summary>
public static class Notifications
{
    private const string PluginClass = "com.example.notifications.NotificationScheduler";
    private const string PostNotificationsPermission = "android.permission.POST_NOTIFICATIONS";

    /// <summary>
    /// How a notification is presented: its channel, vibration and large icon (a drawable name;
    /// null uses the app icon).
    /// </summary>
    public class Configuration
    {
        public string Channel = "Default";
        public bool EnableVibrate = false;
        public string IconFile_Large = null;

        public Configuration()
        {
        }

        public Configuration(Configuration other)
        {
            Channel = other.Channel;
            EnableVibrate = other.EnableVibrate;
            IconFile_Large = other.IconFile_Large;
        }

        /// <summary>
        /// A new copy each time, so changing it never changes the defaults.
        /// </summary>
        public static Configuration Default { get { return new Configuration(); } }
    }

    public static void SendNotification(int id, TimeSpan delay, string title, string text, Configuration config)
    {
        try
        {
            var plugin = new AndroidJavaClass(PluginClass);
            plugin.CallStatic("schedule", GetActivity(), id, (long)delay.TotalMilliseconds, title, text,
                config.Channel, config.EnableVibrate, config.IconFile_Large);
        }
        catch (Exception e)
        {
            Debug.Log("Notification " + id + " not scheduled: " + e.Message);
        }
    }

    public static void Clear()
    {
        try
        {
            var plugin = new AndroidJavaClass(PluginClass);
            plugin.CallStatic("cancelAll", GetActivity());
        }
        catch (Exception e)
        {
            Debug.Log("Notifications not cleared: " + e.Message);
        }
    }

    /// <summary>
    /// Asks the system for the post-notifications permission (Android 13 and later show a prompt).
    /// </summary>
    public static void RequestPermission()
    {
        try
        {
            GetActivity().Call("requestPermissions", new string[] { PostNotificationsPermission }, 0);
        }
        catch (Exception e)
        {
            Debug.Log("Notification permission not requested: " + e.Message);
        }
    }

    private static AndroidJavaObject GetActivity()
    {
        var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return unity.GetStatic<AndroidJavaObject>("currentActivity");
    }
}
