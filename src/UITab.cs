/*
 * A page of a GUITabManager. Each time the manager calls BGUpdate, it refreshes its button state
 * and notification icon, and it hides its GameObject 0.12 s after deactivation. The icon shows
 * only when GetNotificationCount exceeds the count last dismissed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITab : UIPage{
    public UIButton Button;
    public Button CloseButton;

    public Text Title;
    public ScrollRect ScrollRect;

    public GameObject ICO_Notification;
    [System.NonSerialized] private int dismissedNotifC = -1;

    public GUITabManager Manager{get{return (GUITabManager)base.Manager;}}
    public bool IsAvailable{get{return Button == null || Button.interactable;}}

    public RectTransformInfo RTInfo;

    public string Name{
        get{
            string name = base.name;
            // "TAB_Map" yields "Map".
            if (name.StartsWith("TAB_")) name = name.Substring(4);
            return name;
        }
    }

    public void Awake(){
        base.Awake();
    }

    public override void Activate() {
        base.Activate();
        Singleton<Scene>.Instance.TimeQuality.Require(1);

        Singleton<Game>.Instance.Coordinator.NotifyButtonPressed(Button);
    }

    public override void Deactivate(){
        Singleton<Scene>.Instance.TimeQuality.Require(0.3f);
        // When the panel is closing or pages slide, Deactivate_NoDisable is used instead of
        // base.Deactivate, and Update hides the object 0.12 s later.
        if (Manager.Active == null || Manager.OffsetSlide != Vector2.zero){
            Deactivate_NoDisable();
        }
        else{
            base.Deactivate();
        }
    }

    public void ClearNotification(){
        // The current count becomes the threshold, so the icon stays hidden until the count rises
        // above it.
        dismissedNotifC = GetNotificationCount();
    }

    public void Update(){
        if (!IsActive && TimeSinceDeactivation >= 0.12f){
            this.gameObject.SetActive(false);
        }
    }

    public virtual int GetNotificationCount(){
        return 0;
    }

    public virtual void BGUpdate(){
        if (Button != null) Button.SetState(Manager.Active != null, Manager.Active == this);
        if (ICO_Notification != null){
            if (IsActive || (Button != null && (!Button.isActiveAndEnabled || !Button.interactable)))
                ICO_Notification.SetActive(false);
            else{
                int count = GetNotificationCount();
                if (dismissedNotifC == -1) dismissedNotifC = 0; // Prevent random notifications from resuming upon level restart
                // A falling count lowers the threshold: dismissed 3, count 1 gives threshold 1,
                // and a later count of 2 shows the icon.
                if (count < dismissedNotifC){
                    dismissedNotifC = count;
                }
                ICO_Notification.SetActive(count > dismissedNotifC);
            }
        }
    }

    public void SetEnabled(bool enable){
        if (Button != null) Button.interactable = enable;
    }
}
