/*
 * Developer panel that shows a rolling FPS reading, mirrors and sets the reward-ads switch,
 * toggles 10x fast-forward, spawns towers, grants currency and leaves developer mode.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class UIDVLMD : MonoBehaviour
{
    public Text TXT_FPSCounter;

    public Toggle TGL_AdsEnable;

    public Toggle TGL_FFwd;

    /// <summary>
    /// Real-time stamps of recent frames, kept as a sliding window of up to 30.
    /// </summary>
    private List<float> frameTimes = new List<float>();

    public void OnEnable()
    {
        var am = Singleton<Scene>.Instance.AdvertManager;

        if (TGL_AdsEnable != null)
        {
            TGL_AdsEnable.isOn = am.EnableReward;
        }
    }

    public void Update()
    {
        // Drops the oldest stamp before adding this frame's, keeping at most 30.
        if (frameTimes.Count >= 30)
        {
            frameTimes.RemoveAt(0);
        }

        frameTimes.Add(Time.realtimeSinceStartup);

        // Frame intervals (samples minus one) divided by the elapsed time over up to 30 samples.
        // On the first frame both are zero, giving NaN.
        float averageFPS = (frameTimes.Count - 1) / (frameTimes[frameTimes.Count - 1] - frameTimes[0]);

        TXT_FPSCounter.text = averageFPS.ToString("0.0") + " fps";
    }

    public void SetAdsEnabled(bool value)
    {
        var am = Singleton<Scene>.Instance.AdvertManager;
        am.EnableReward = value;
    }

    public void SetFFwd(bool value)
    {
        // Only game time is scaled; the realtimeSinceStartup stamps used by the counter are not
        // affected.
        Time.timeScale = value ? 10 : 1;
    }

    public void GiveScraps()
    {
        GiveResource(Currency.Standard, 1e3f);
    }

    public void GiveGems()
    {
        GiveResource(Currency.Premium, 10f);
    }

    public void GiveSouls()
    {
        GiveResource(Currency.Prestige, 100f);
    }

    public void SpawnTower(int id)
    {
        Singleton<Game>.Instance.ForceSpawnTower(id);
    }

    public void Close()
    {
        Singleton<Scene>.Instance.Settings.SetDeveloperMode(false);
    }

    /// <summary>
    /// Tops the currency up to min when below it, or else adds half the current amount; with min
    /// 1000, holding 300 gives 700 and holding 4000 gives 2000.
    /// </summary>
    private void GiveResource(Currency currency, float min)
    {
        var g = Singleton<Game>.Instance;
        var val = Singleton<Game>.Instance.GetResource(currency);
        if (val.Amount < min)
        {
            g.Deliver(new ResourceSet(currency, min - val.Amount), true);
        }
        else
        {
            g.Deliver(new ResourceSet(currency, val.Amount * 0.5f), true);
        }
    }
}
