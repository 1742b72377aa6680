/*
 * Each frame pushes the current time, the stage name and the resource values into a dynamic text
 * set that Awake initialises, then calls Push. The resource binder is built lazily.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public DynamicTextSet DynamicText;
    private DT_GameResource dtResources;

    public void Awake()
    {
        DynamicText.Initialise();
    }

    public void Update()
    {
        var w = Singleton<Game>.Instance.World;
        var s = w != null ? w.Stage : null;

        DynamicText.SetDynamic("Number", Time.time.ToString("0.00") + " ");
        DynamicText.SetDynamic("Number2", Time.time.ToString("0.000") + " ");

        // The field starts as a default struct with no set, so the binder is built on the first
        // frame; later frames reuse it and keep its change caches.
        if (!dtResources.IsValid)
        {
            dtResources = new DT_GameResource(DynamicText);
        }
        dtResources.SetValues(Singleton<Game>.Instance);

        DynamicText.SetDynamic("StageName", s != null ? s.name : string.Empty);
        
        DynamicText.Push();
    }
}
