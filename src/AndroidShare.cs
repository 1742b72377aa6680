using System;
using UnityEngine;

/// <summary>
/// Shares plain text through Android's share sheet (an ACTION_SEND intent in a chooser).
/// </summary>
public static class AndroidShare
{
    /// <summary>
    /// Returns false when the intent could not be started, so the caller can show the text instead.
    /// </summary>
    public static bool ShareText(string title, string text)
    {
        try
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), title);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, title);

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", chooser);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("Share failed: " + e.Message);
            return false;
        }
    }
}
