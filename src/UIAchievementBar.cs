/*
 * Pop-up banner announcing a newly reached achievement level. Show fills in the title, description
 * and icon, records the activation time, plays the achievement sound and enables the object. From
 * then on, the per-frame methods drive everything from the time since activation: the bar slides
 * in over 0.3 seconds, the reached star spins and fills between 1 and 2 seconds with a glow burst
 * from 1.5, a bling plays at 1.3, and the bar slides out during the last half second before it
 * disables itself at Duration. A Scene.Busy token is created in OnEnable and disposed in
 * OnDisable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementBar : MonoBehaviour
{
    public const float Duration = 5f;
    public DynamicTextSet DynamicText;
    public Image Icon;
    public Image StarPrefab; Image starGlow;
    public Gradient Star_Filling; List<Image> stars = new List<Image>();
    public Color Star_FilledC = Color.yellow;
    public Color Star_EmtpyC = Color.gray;

    [System.NonSerialized]
    public Achievement Achievement;
    [System.NonSerialized]
    public int Level;
    /// <summary>
    /// -100 marks the bar as not activated; Activated tests for a non-negative value, and Update
    /// restores -100 when the bar hides.
    /// </summary>
    float activationTime = -100;
    Scene.Busy busy;

    public float TimeSinceActivation { get { return Time.time - activationTime; } }
    public bool Activated { get { return activationTime >= 0; } }

    public void Awake()
    {
        StarPrefab.gameObject.SetActive(false);
        // The glow is a separate copy of the hidden star prefab, placed under the bar's parent and
        // moved onto the current star each frame.
        starGlow = UnityExt.Instantiate(StarPrefab, transform.parent, false, true);
    }
    public void Show(Achievement achievement)
    {
        Achievement = achievement;

        // Level is the whole part of Progress (2.4 gives 2), and the description and highlighted
        // star both use Level - 1, the index of the level just reached.
        Level = Mathf.FloorToInt(Achievement.Progress);

        activationTime = Time.time;
        if (Icon != null)
        {
            Icon.sprite = Achievement.Icon;
        }
        DynamicText.Require();
        DynamicText.SetDynamic("Title", achievement.Title);
        DynamicText.SetDynamic("Description", achievement.GetDescription(Level - 1));
        DynamicText.Push();
        gameObject.SetActive(true);
        Scene.Instance.TimeQuality.RequireFrame();

        RectTransform rt = (RectTransform)transform;
        rt.pivot = rt.pivot.OY(0);

        Scene.Instance.AudioManager.Achievement.PlayOrNull();
        Scene.Instance.AudioManager.BeginSilence(3);
    }
    public void OnEnable()
    {
        busy = new Scene.Busy(Scene.BusyId_Achievement);
    }
    public void OnDisable()
    {
        busy.Dispose();
    }

    public void Update()
    {
        if (TimeSinceActivation >= Duration)
        {
            activationTime = -100;
            gameObject.SetActive(false);
        }
        else
        {
            Scene.Instance.TimeQuality.RequireFrame();
        }
    }
    
    public void LateUpdate()
    {
        float t = TimeSinceActivation;
        RectTransform rt = (RectTransform)transform;
        var p = rt.pivot;
        // The inner easing raises the pivot from 0 to 1, with overshoot, over the first 0.3
        // seconds. The outer easing brings it back to 0 over the half second before Duration,
        // since t - Duration runs from -0.5 to 0 there; at t = 4.75 the outer factor is 0.5.
        p.y = Easing.PowerIn(
            Easing.BackOut(0, 1, 0.2f, Mathf.InverseLerp(0, 0.3f, t)),
            0,
            4,
            Mathf.InverseLerp(-0.5f, 0,t - Duration)
            );
        rt.pivot = p;

        // Stars are created on demand and never destroyed, so the list only grows to the largest
        // star count shown so far.
        while(stars.Count < Achievement.Values.Length)
        {
            var star = UnityExt.Instantiate(StarPrefab, StarPrefab.transform.parent, true, true);
            stars.Add(star);
        }

        int starIdx = Level - 1;
        starGlow.transform.position = stars[starIdx].transform.position;
        float gf = Mathf.InverseLerp(1.5f, 2, t);
        // The glow is visible only strictly between 1.5 and 2 seconds, growing from 1x to 2x scale
        // as it fades out.
        starGlow.gameObject.SetActive(gf > 0 && gf < 1);
        starGlow.transform.localScale = Vector3.one * Easing.PowerOut(1f, 2, 2, gf);
        starGlow.transform.localRotation = Quaternion.AngleAxis(Easing.PowerOut(-60f, 0f, 4, gf), Vector3.forward);
        starGlow.color = starGlow.color.SetA(1f - gf);
        for (int i = 0; i < stars.Count; i++)
        {
            var si = stars[i];
            // Stars kept from an achievement with more values are hidden.
            si.gameObject.SetActive(i < Achievement.Values.Length);
            si.color = i <= starIdx ? Star_FilledC : Star_EmtpyC;
            if(i == starIdx)
            {
                float f = Mathf.InverseLerp(1f, 2f, t);
                si.color = Star_Filling.Evaluate(f);
                si.transform.localRotation = Quaternion.AngleAxis(Easing.PowerInOut(0,360,3, f), Vector3.forward);
            }
        }

        // True only in the frame whose interval crosses 1.3 seconds, so the bling plays once per
        // showing.
        if(t - Time.deltaTime < 1.3f && t >= 1.3f)
        {
            Scene.Instance.AudioManager.AchievementBling.PlayOrNull();
        }
    }

    public void ClickOpen()
    {
        // Moving the activation time back makes at least 4.7 seconds appear to have passed, which
        // puts the bar partway into its slide-out so it hides within 0.3 seconds; Min keeps a
        // later point unchanged.
        activationTime = Mathf.Min(activationTime, Time.time - 4.7f);
        Game.Instance.GameUI.AchievementsUI.NavigateToSelf();
    }
}
