/*
 * Runs in the splash scene. It picks a quality level from screen height and caps the frame rate at
 * 20. Over the first frames it loads build scene 1 additively and starts the advert, purchase and
 * Google Play preloads, one per frame, while a load bar fills. Once the load finishes, half a
 * second has passed and Scene exists, it unloads its own scene and tells Scene that loading is
 * done. Scene.LateUpdate waits on Exists and IsLoaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScript : MonoBehaviour
{
    private const string UnityPlayerQualityKey = "UnityGraphicsQuality";
    public int LowQualitySHeight = 1100;
    public int MedQualitySHeight = 1600;

    public static bool Exists = false;
    public static bool IsLoaded = true;
    private float awakeTime;
    public float TimeSinceAwake { get { return Time.time - awakeTime; } }

    public RectTransform RT_LoadBar;
    private int framesSinceAwake = 0;
    private const int UncappedTargetFR = 60;

    public void Awake()
    {
        // At very low resolutions, turn off the fancy graphical effects.
        int q = (Screen.height < LowQualitySHeight) ? 0 : ((Screen.height < MedQualitySHeight) ? 1 : 2);
        // For example, a 1280-pixel-tall screen gives level 1; a change is also saved under
        // UnityPlayerQualityKey.
        if (QualitySettings.GetQualityLevel() != q)
        {
            int oldQ = QualitySettings.GetQualityLevel();
            QualitySettings.SetQualityLevel(q);
            PlayerPrefs.SetInt(UnityPlayerQualityKey, q);
            PlayerPrefs.Save();
            Debug.Log("Setting quality setting from " + oldQ + " to " + q);
        }

        Exists = true;

        Application.targetFrameRate = 20;
    }

    private AsyncOperation loadOp;
    public void Update()
    {
        ++framesSinceAwake;
        if (framesSinceAwake >= 2)
        {
            // t counts frames from the second one: BeginLoad runs on frame 2, the advert preload
            // on 4, purchases on 5 and Google Play on 6.
            int t = framesSinceAwake - 2;
            if (t == 0)
            {
                BeginLoad();
            }
            t -= 2;

            if (t >= 0 && t < 1)
            {
                AdvertManager.PreloadStep(t);
            }
            t -= 1;

            if (t >= 0 && t < 1)
            {
                PurchaseManager.BeginPreload();
            }
            t -= 1;

            if (t >= 0 && t < 1)
            {
                GPGames.BeginPreload();
            }
            t -= 1;
        }

        if (RT_LoadBar != null)
        {
            // The bar is full after 15 frames.
            RT_LoadBar.anchorMax = new Vector2(Mathf.Clamp01(framesSinceAwake / 15f), 0f);
        }

        // awakeTime is set in BeginLoad, so the half second is measured from the start of the
        // load.
        if (loadOp != null && loadOp.isDone && TimeSinceAwake > .5f && Singleton<Scene>.Instance != null)
        {
            UnloadSelf();
        }
    }

    private void BeginLoad()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(1).isLoaded)
        {
            UnloadSelf();
            return;
        }

        IsLoaded = false;
        awakeTime = Time.time;
        loadOp = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
    }

    private void UnloadSelf()
    {
        Application.targetFrameRate = UncappedTargetFR;

        IsLoaded = true;
        base.enabled = false;
        SceneManager.UnloadSceneAsync(this.gameObject.scene);
        Singleton<Scene>.Instance.NotifySceneLoaded();
    }
}
