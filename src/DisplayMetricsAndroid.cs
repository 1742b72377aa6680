using System;
using UnityEngine;

/// <summary>
/// The display's logical density (pixels per dp) from Android's DisplayMetrics, read once; other
/// platforms use Screen.dpi against Android's 160 dpi baseline.
/// </summary>
public static class DisplayMetricsAndroid
{
    private static float density = -1f;

    public static float Density
    {
        get
        {
            if (density < 0f)
            {
                density = ReadDensity();
            }
            return density;
        }
    }

    private static float ReadDensity()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return Screen.dpi / 160f;
        }

        try
        {
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
            AndroidJavaObject display = currentActivity.Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay");
            display.Call("getMetrics", metrics);
            float value = metrics.Get<float>("density");
            // A density of 0 means the metrics were not filled in.
            return value > 0f ? value : Screen.dpi / 160f;
        }
        catch (Exception e)
        {
            Debug.Log("Display metrics unavailable: " + e.Message);
            return Screen.dpi / 160f;
        }
    }
}
