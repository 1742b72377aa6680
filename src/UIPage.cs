using UnityEngine;

/// <summary>
/// A screen or panel that its GUIManager (the nearest one above it) opens and closes; it keeps its
/// active state and the times of its last activation and deactivation for the animations.
/// </summary>
public class UIPage : MonoBehaviour
{
    /// <summary>
    /// Stands for "long ago" in the time stamps, so a page never opened counts as closed for ages.
    /// </summary>
    const float NeverTime = -100000f;

    bool isActive;
    float activationTime = NeverTime;
    float deactivationTime = NeverTime;
    GUIManager manager;

    public bool IsActive { get { return isActive; } }
    public float TimeSinceActivation { get { return Time.time - activationTime; } }
    public float TimeSinceDeactivation { get { return Time.time - deactivationTime; } }

    /// <summary>
    /// A blocking page keeps other pages of its manager from taking its place (they wait below it)
    /// and swallows the back key; no page blocks unless it says so.
    /// </summary>
    public virtual bool IsBlocking { get { return false; } }

    public RectTransform rectTransform { get { return (RectTransform)transform; } }

    /// <summary>
    /// The nearest GUIManager above this page's own object; a manager on the page's own object
    /// manages the page's children, not the page.
    /// </summary>
    public GUIManager Manager
    {
        get
        {
            if (manager == null)
            {
                for (Transform t = transform.parent; t != null && manager == null; t = t.parent)
                {
                    manager = t.GetComponent<GUIManager>();
                }
            }
            return manager;
        }
    }

    /// <summary>
    /// Finds the page's manager once its place in the hierarchy is set.
    /// </summary>
    public void Awake()
    {
        manager = Manager;
    }

    /// <summary>
    /// Called by the manager when the page opens: it is shown and its activation time starts.
    /// </summary>
    public virtual void Activate()
    {
        isActive = true;
        activationTime = Time.time;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Called by the manager when the page closes: marked inactive and hidden at once.
    /// </summary>
    public virtual void Deactivate()
    {
        Deactivate_NoDisable();
        Disable();
    }

    /// <summary>
    /// Marks the page inactive but leaves it shown, so an outgoing animation can play; the page
    /// calls Disable when it has finished.
    /// </summary>
    protected void Deactivate_NoDisable()
    {
        isActive = false;
        deactivationTime = Time.time;
    }

    public virtual void Disable()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// How far the page is open, 0..1: rising over inDur after activation, falling over outDur
    /// after deactivation.
    /// </summary>
    public float GetActivation(float inDur, float outDur)
    {
        return isActive
            ? Mathf.InverseLerp(0f, inDur, TimeSinceActivation)
            : Mathf.InverseLerp(outDur, 0f, TimeSinceDeactivation);
    }

    public void NavigateToSelf()
    {
        Manager.Navigate(this, GUIManager.NavType.NAVIGATE);
    }

    /// <summary>
    /// Navigates here unless another page of the manager is blocking; true when this page is (or
    /// now becomes) the active one.
    /// </summary>
    public bool AttemptNavigateToSelf()
    {
        UIPage active = Manager.Active;
        if (active != null && active != this && active.IsBlocking)
            return false;

        NavigateToSelf();
        return true;
    }

    /// <summary>
    /// Closes this page if it is the active one: its manager goes back to the page below it. A
    /// page that waits below others is taken out of the stack.
    /// </summary>
    public void SendBack()
    {
        Manager.NavigateBack(this);
    }

    public void ToggleSelf()
    {
        if (isActive)
            SendBack();
        else
            NavigateToSelf();
    }
}
