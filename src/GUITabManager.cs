/*
 * Drives a tabbed panel on top of GUISubManager. Each frame it animates the panel's rect as it
 * opens and closes, slides the outgoing and incoming pages against each other, nudges and fades
 * the title and selected marker, switches listed objects and components on timers, and dims the
 * background through a ColourStack instance. All of this timing comes from `since`: the seconds
 * since the current page activated or, with no active page, since the last one deactivated.
 * NotifyTransition runs on a page change. It rearranges tab buttons according to ActiveTabIndex,
 * plays a sound, and keeps a static list of occluding managers reported as opaque to the camera
 * manager.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class GUITabManager : GUISubManager{
    /// <summary>
    /// Direction, in parent-anchor units, along which pages slide when switching tabs; zero turns
    /// sliding off and makes a closing page skip the disable in UITab.Deactivate.
    /// </summary>
    public Vector2 OffsetSlide = Vector2.zero;
    /// <summary>
    /// Direction, in parent-anchor units, the whole panel moves away when no page is active; zero
    /// turns the open/close movement off, and a nonzero y takes precedence over x when mirroring
    /// offsets.
    /// </summary>
    public Vector2 OffsetOpen = Vector2.zero;

    public ColourStack DimStack;
    private ColourStack.Instance dimInstance;

    /// <summary>
    /// Rest offsets captured in Awake, with min holding offsetMin and max holding offsetMax; the
    /// open layout is mirrored from these.
    /// </summary>
    private Rect baseOffsets;

    public Text TXT_Title;
    public RectTransform SelectedMarker;
    public RectMask2D TabMask;

    [System.Serializable]
    public struct ComponentEnableData{
        public GameObject GameObject;
        public Behaviour Component;
        public bool DisableWhileActive;
        public float ActiveTime, DeactiveTime;
    }

    public ComponentEnableData[] ComponentEnable;

    /// <summary>
    /// Values of 0 or more move the new tab's button to that sibling index and the old button to
    /// index 0; -100 hides the active tab's button; -200 makes it non-interactable; other negatives
    /// change nothing.
    /// </summary>
    public int ActiveTabIndex = -1;

    public bool IsOccludeUI;
    /// <summary>
    /// Shared by every instance; NotifyOpaque keeps each manager in it at most once.
    /// </summary>
    private static List<GUITabManager> opaqueManagers = new List<GUITabManager>();
    public static int OpaqueCount{get{return opaqueManagers.Count;}}

    public GUIManager[] Siblings;

    public UITab[] Tabs;

    public AudioSourceRandomizer TabOpen, TabClose, TabSwitch;

    public void Awake(){
        base.Awake();
        RectTransform trans = (RectTransform)this.transform;
        baseOffsets = Rect.MinMaxRect(trans.offsetMin.x, trans.offsetMin.y, trans.offsetMax.x, trans.offsetMax.y);
    }

    public void OnDisable(){
        // Withdraws this manager from the opaque list, and tells the camera manager, when the
        // component is disabled while reported.
        if (IsOccludeUI) NotifyOpaque(this, false);
    }

    public bool IsOpaque(){
        // IsOpaque and IsFullyOpen differ only in fade-in duration (0.1 s against 0.4 s); both
        // count as reached within 1% of full activation.
        float a = GetActivation(0.1f, 0.1f, 0.1f, 0);
        return a >= 1-.01f;
    }

    public bool IsFullyOpen(){
        float a = GetActivation(0.4f, 0.1f, 0.1f, 0);
        return a >= 1-.01f;
    }

    public void Update(){
        base.Update();

        for (int i = 0; i < Tabs.Length; i++){
            // Every tab is refreshed each frame, active or not, so button states and notification
            // icons stay current.
            Tabs[i].BGUpdate();
        }

        // float.MaxValue when no page has ever been active, so every timed threshold treats it as
        // long ago.
        float since = this.Active != null
            ? this.Active.TimeSinceActivation
            : this.LastActive != null
            ? this.LastActive.TimeSinceDeactivation
            : float.MaxValue;

        for (int i = 0; i < ComponentEnable.Length; i++){
            ComponentEnableData d = ComponentEnable[i];
            // Example: with ActiveTime 0.5 and DisableWhileActive set, the target is on for the
            // first 0.5 s after a page activates, then off.
            bool enable = this.Active != null ? since < d.ActiveTime : since > d.DeactiveTime;
            if (!d.DisableWhileActive) enable = !enable;
            if (d.GameObject != null) d.GameObject.SetActive(enable);
            if (d.Component != null) d.Component.enabled = enable;
        }

        if (OffsetOpen != Vector2.zero){
            RectTransform trans = (RectTransform)this.transform;

            Vector2 sz = Vector2.zero;
            if (this.Active != null){
                sz = this.Active.rectTransform.rect.size;
            }
            else if (this.LastActive != null){
                sz = this.LastActive.rectTransform.rect.size;
            }
            else{
                sz = trans.rect.size;
            }
            sz.x = Mathf.Round(sz.x); sz.y = Mathf.Round(sz.y);

            float activation = 0;
            // Opening from no page bounces over 0.6 s; the curve is sampled at the previous and
            // current frame times and passed to Easing.MakeStateful, whose result serves as this
            // frame's lerp factor below.
            if (this.Active != null && this.LastActive == null){
                activation = Easing.MakeStateful(
                    Easing.Bounce2(0, 1, 3, 1.5f, Mathf.Clamp01((since-Time.deltaTime)/0.6f), 0.07f),
                    Easing.Bounce2(0, 1, 3, 1.5f, Mathf.Clamp01(since/0.6f), 0.07f)
                );
            }
            else{
                // Closing and switching use a 0.2 s power ease instead.
                activation = Easing.StatefulPowerInOut(since, Time.deltaTime, 0.2f, 2);
            }

            Vector2 offsetMin = this.baseOffsets.min;
            Vector2 offsetMax = this.baseOffsets.max;

            // While open, the offsets mirror across the edge on the OffsetOpen side: base y
            // offsets 0..100 with OffsetOpen.y > 0 give min -100+200 = 100 and max -0+200 = 200.
            if (this.Active != null){
                if (OffsetOpen.y != 0){ // Swap y-axis offset (min/max)
                    offsetMin.y = -baseOffsets.max.y + 2*(OffsetOpen.y > 0 ? baseOffsets.max.y : baseOffsets.min.y);
                    offsetMax.y = -baseOffsets.min.y + 2*(OffsetOpen.y > 0 ? baseOffsets.max.y : baseOffsets.min.y);
                }
                else{ // Swap x-axis offset (min/max)
                    offsetMin.x = -baseOffsets.max.x + 2*(OffsetOpen.x > 0 ? baseOffsets.max.x : baseOffsets.min.x);
                    offsetMax.x = -baseOffsets.min.x + 2*(OffsetOpen.x > 0 ? baseOffsets.max.x : baseOffsets.min.x);
                }
            }

            Vector2 anchorMin = trans.anchorMin,
                    anchorMax = trans.anchorMax;

            // The anchors are stretched to the full 0..1 range on each axis the panel moves along.
            if (OffsetOpen.x != 0){ // Swap x-axis anchors
                anchorMin = anchorMin.OX(0);
                anchorMax = anchorMax.OX(1);
            }
            if (OffsetOpen.y != 0){ // Swap y-axis anchors
                anchorMin = anchorMin.OY(0);
                anchorMax = anchorMax.OY(1);
            }
            // When closed, the anchors shift back by OffsetOpen: with OffsetOpen (0,1) they become
            // y -1..0, one parent height below.
            if (this.Active == null){
                anchorMin -= OffsetOpen;
                anchorMax -= OffsetOpen;
            }

            // Lerping from the current values by a per-frame factor converges on the targets;
            // LerpUnclamped lets a bounce factor above 1 overshoot them.
            trans.offsetMin = Vector2.LerpUnclamped(trans.offsetMin, offsetMin, activation);
            trans.offsetMax = Vector2.LerpUnclamped(trans.offsetMax, offsetMax, activation);
            trans.anchorMin = Vector2.LerpUnclamped(trans.anchorMin, anchorMin, activation);
            trans.anchorMax = Vector2.LerpUnclamped(trans.anchorMax, anchorMax, activation);
        }

        float slideActivation = 0;
        if (OffsetSlide != Vector2.zero){
            // The direction is -1 when the new tab comes later in sibling order, else 1. The old
            // page eases from 0 to that value over 0.15 s while the new one eases from minus that
            // value to 0, so the two stay one panel apart.
            if (LastActive != null && this.Active != null && this.Active != this.LastActive){ // Slide
                slideActivation = LastActive.transform.GetSiblingIndex() < Active.transform.GetSiblingIndex() ? -1 : 1;

                float inOut = Easing.PowerInOut(0, slideActivation, 3, Mathf.Clamp01(since/0.15f));

                UpdateTabSlide(LastActive, inOut);
                UpdateTabSlide(this.Active, inOut-slideActivation);
            }
            else if (this.Active != null){ // Fade
                UpdateTabSlide(this.Active, 0);
            }
        }

        Text txt = this.TXT_Title;
        if (txt != null){
            // On a fresh activation, the title alpha eases from 0.3 up to 1 over the first 0.1 s.
            txt.color = txt.color.SetA(this.Active != null && this.Active != LastActive
                ? Easing.PowerOut(0.3f, 1, 2, Mathf.InverseLerp(0, 0.1f, since))
                : 1
            );
            Vector2 pivot = new Vector2(0.5f, 0.5f);

            // The offset starts at 0.1 × slideActivation and eases to 0 over 0.2 s, which nudges
            // the title in the slide direction.
            float pivotOffset = slideActivation * Easing.PowerOut(0.1f, 0, 3, Mathf.InverseLerp(0, 0.2f, since));
            pivot += pivotOffset*OffsetSlide;

            if (OffsetSlide.y == 0 && this.Active is UITab && ((UITab)this.Active).ScrollRect != null){
                var content = ((UITab)this.Active).ScrollRect.content;
                // The title pivot follows the scroll content's top offset at -0.003 per unit; NaN
                // results are ignored.
                float add = content.offsetMax.y*-0.003f;

                if (!float.IsNaN(add)){
                    pivot.y += add;
                }
            }
            txt.rectTransform.pivot = pivot;
        }

        if (SelectedMarker != null){
            Vector2 pivot = SelectedMarker.pivot;
            pivot.y = 0.5f + slideActivation * Easing.PowerOut(0.2f, 0, 3, Mathf.InverseLerp(0, 0.2f, since));
            SelectedMarker.pivot = pivot;
        }

        // The mask is kept only for the first 0.15 s, matching the slide duration;
        // NotifyTransition switches it on immediately.
        if (TabMask != null) TabMask.enabled = since >= 0 && since < 0.15f;

        // The dim fades in over 0.04 s after a 0.16 s delay and out over 0.1 s; multiplying black
        // by dimA makes the tint alpha equal dimA.
        float dimA = GetActivation(0.04f, 0.1f, 0.16f, 0f);
        if (dimInstance == null && dimA > 0 && DimStack != null) dimInstance = DimStack.AddInstance(Color.black, 0, float.MaxValue, 0);
        if (dimInstance != null) dimInstance.Tint = Color.black * dimA;
        // The manager is reported opaque only once the dim is essentially complete.
        if (IsOccludeUI) NotifyOpaque(this, dimA > 0.99f);
    }

    private Vector2 Flip(Vector2 scale, bool flip, Vector2 v0, Vector2 v1){
        if (flip){
            if (scale.x != 0) v0.x = -v1.x;
            if (scale.y != 0) v0.y = -v1.y;
        }
        return v0;
    }

    /// <summary>
    /// Places a page by its anchors, `activation` panel widths along OffsetSlide: with OffsetSlide
    /// (1,0), -1 sets the x anchors to -1..0, one parent width left. Its title pivot shifts the
    /// same way and its alpha is 1-|activation|.
    /// </summary>
    private void UpdateTabSlide(UIPage tab, float activation){
        var trans = tab.rectTransform;
        Vector2 min = trans.anchorMin,
                max = trans.anchorMax;
        if (OffsetSlide.x != 0){
            min.x = activation*OffsetSlide.x;
            max.x = activation*OffsetSlide.x+1;
        }
        if (OffsetSlide.y != 0){
            min.y = activation*OffsetSlide.y;
            max.y = activation*OffsetSlide.y+1;
        }
        trans.anchorMin = min;
        trans.anchorMax = max;

        var tabComp = tab as UITab;
        if (tabComp != null && tabComp.Title != null){
            var txtTrans = tabComp.Title.rectTransform;
            var pivot = new Vector2(0.5f, 0.5f)
                      + OffsetSlide*activation;

            if (OffsetSlide.y == 0 && tabComp.ScrollRect != null){
                var content = tabComp.ScrollRect.content;
                pivot.y += content.offsetMax.y*-0.003f;
            }

            txtTrans.pivot = pivot;
            tabComp.Title.color = tabComp.Title.color.SetA(1-Mathf.Abs(activation));
        }
    }

    /// <summary>
    /// Returns 1 while switching tabs. Otherwise it adds the last page's fade-out (1 at
    /// deactivation, 0 after outDelay+outDur) to the new page's fade-in, clamped to 0..1. Example:
    /// with inDur 0.1 and inDelay 0.1, 0.15 s after activation gives 0.5.
    /// </summary>
    private float GetActivation(float inDur, float outDur, float inDelay, float outDelay){
        // Do not animate when switching tabs
        if (this.LastActive != null && this.Active != null) return 1;

        // FADE TAB OUT
        float a = this.LastActive == null
                ? 0
                : Mathf.InverseLerp(outDur, 0f, this.LastActive.TimeSinceDeactivation-outDelay);

        // FADE TAB IN
        float b = this.Active == null
                ? 0
                : Mathf.InverseLerp(0f, inDur, this.Active.TimeSinceActivation-inDelay);

        return Mathf.Clamp01(b + a);
    }

    public override void NotifyTransition(UIPage oldPage, UIPage newPage){
        UITab oldPageT = oldPage as UITab,
              newPageT = newPage as UITab;

        if (IsOccludeUI){
            // Only a UITab as the new page counts as opaque; anything else, including no page,
            // withdraws the report.
            if (newPageT != null) NotifyOpaque(this, true);
            else NotifyOpaque(this, false);
        }

        if (newPage != null){ // Revert sibling managers (i.e. for UIScaleHelper transparency)
            for (int i = 0; i < Siblings.Length; i++){
                Siblings[i].RevertToEntry();
            }
        }

        // Make sure old position is stored before revert is called (UIScaleHelper)
        if (newPageT != null && newPageT.RTInfo == null) newPageT.RTInfo = new RectTransformInfo(newPageT.rectTransform);

        base.NotifyTransition(oldPage, newPage);

        UIButton oldButton = oldPageT != null ? oldPageT.Button : null,
                 newButton = newPageT != null ? newPageT.Button : null;

        if (ActiveTabIndex >= 0){
            if (oldButton != null) oldButton.transform.SetSiblingIndex(0);
            if (newButton != null) newButton.transform.SetSiblingIndex(ActiveTabIndex);
        }
        else if (ActiveTabIndex == -100){
            if (oldButton != null) oldButton.gameObject.SetActive(true);
            if (newButton != null) newButton.gameObject.SetActive(false);
        }
        else if (ActiveTabIndex == -200){
            if (oldButton != null) oldButton.interactable = true;
            if (newButton != null) newButton.interactable = false;
        }

        if (oldButton != null) oldButton.SetState(true, true);
        if (newButton != null) newButton.SetState(true, false);

        if (this.SelectedMarker != null && newButton != null){
            // The marker snaps to the new button's world position.
            this.SelectedMarker.position = newButton.transform.position;
        }

        if (TabMask != null) TabMask.enabled = true;

        // Plays TabOpen when there was no old page, TabClose when there is no new page, and
        // TabSwitch otherwise; no sound plays for NavType.OTHER.
        if (LastNavigation != NavType.OTHER && (newPage != null || oldPage != null)){
            (oldPage == null ? TabOpen : newPage == null ? TabClose : TabSwitch).PlayOrNull();
        }
    }

    /// <summary>
    /// Returns early when list membership already matches `enable`, so the camera manager is told
    /// only on changes.
    /// </summary>
    private void NotifyOpaque(GUITabManager manager, bool enable){
        var isListed = opaqueManagers.Contains(manager);
        if (isListed == enable) return;

        Singleton<Scene>.Instance.CameraManager.NotifyOpaqueUI(this, enable);

        if (enable) opaqueManagers.Add(manager);
        else opaqueManagers.Remove(manager);
    }
}
