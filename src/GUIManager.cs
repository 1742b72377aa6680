using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the pages below it (those whose nearest manager it is) as a stack: one page is active, the
/// pages it covered wait below it. The top manager reads the back key and hands it down.
/// </summary>
public class GUIManager : MonoBehaviour
{
    /// <summary>
    /// How the last change of page came about; OTHER (an entry revert) plays no navigation sound.
    /// </summary>
    public enum NavType
    {
        NAVIGATE,
        BACK,
        OTHER
    }

    /// <summary>
    /// The page open at the start and after RevertToEntry; null means no page.
    /// </summary>
    public UIPage EntryPage;

    public UIPage Active { get; private set; }
    /// <summary>
    /// The page that was active before the last transition (null when it opened from no page).
    /// </summary>
    public UIPage LastActive { get; private set; }
    public NavType LastNavigation { get; private set; }

    /// <summary>
    /// Pages covered by the active one, the most recent last.
    /// </summary>
    private List<UIPage> history = new List<UIPage>();

    private GUIManager parentManager;
    private UIPage parentPage;
    private bool parentsFound;

    /// <summary>
    /// The nearest manager above this one; null for the top manager.
    /// </summary>
    private GUIManager ParentManager
    {
        get
        {
            FindParents();
            return parentManager;
        }
    }

    public void Awake()
    {
        if (Active == null && EntryPage != null)
        {
            Navigate(EntryPage, NavType.OTHER);
        }
    }

    /// <summary>
    /// Hides the pages that are not open, once every page of the scene has had its Awake.
    /// </summary>
    public void Start()
    {
        UIPage[] pages = GetComponentsInChildren<UIPage>(true);
        for (int i = 0; i < pages.Length; i++)
        {
            UIPage page = pages[i];
            if (page.Manager == this && !page.IsActive && page.gameObject.activeSelf)
            {
                page.gameObject.SetActive(false);
            }
        }
    }

    public void Update()
    {
        // The Android back key reaches the top manager only; it hands it down.
        if (ParentManager == null && Input.GetKeyDown(KeyCode.Escape))
        {
            SendBack();
        }
    }

    /// <summary>
    /// Hands the back key to the managers below, the one whose page opened last first; true when
    /// one of them closed something.
    /// </summary>
    public virtual bool SendBack()
    {
        List<GUIManager> children = GetOpenChildren();
        children.Sort((a, b) => b.GetLatestActivation().CompareTo(a.GetLatestActivation()));

        for (int i = 0; i < children.Count; i++)
        {
            if (children[i].SendBack())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Forgets the stack and goes back to the entry page, without the navigation sounds.
    /// </summary>
    public void RevertToEntry()
    {
        history.Clear();
        Navigate(EntryPage, NavType.OTHER);
    }

    /// <summary>
    /// Called on every change of the active page, after Active and LastActive are set: the old
    /// page is deactivated, the new one activated.
    /// </summary>
    public virtual void NotifyTransition(UIPage oldPage, UIPage newPage)
    {
        if (oldPage != null)
            oldPage.Deactivate();
        if (newPage != null)
            newPage.Activate();
    }

    internal void Navigate(UIPage page, NavType type)
    {
        if (page == Active)
            return;

        if (type == NavType.NAVIGATE)
        {
            // A page may not cover a blocking one; it waits right below it instead.
            if (Active != null && Active.IsBlocking && page != null)
            {
                history.Remove(page);
                history.Add(page);
                return;
            }

            // Going to a page that waits below cuts the stack back to it. Tabs switch rather than
            // stack, so back closes the tab panel.
            int index = history.IndexOf(page);
            if (index >= 0)
                history.RemoveRange(index, history.Count - index);
            else if (Active != null && !(Active is UITab && page is UITab))
                history.Add(Active);
        }

        LastActive = Active;
        Active = page;
        LastNavigation = type;
        NotifyTransition(LastActive, Active);
    }

    internal void NavigateBack(UIPage page)
    {
        if (page != Active)
        {
            history.Remove(page);
            return;
        }

        UIPage previous = EntryPage;
        if (history.Count > 0)
        {
            previous = history[history.Count - 1];
            history.RemoveAt(history.Count - 1);
        }
        Navigate(previous, NavType.BACK);
    }

    private void FindParents()
    {
        if (parentsFound)
            return;
        parentsFound = true;

        // The page this manager sits in lies between it and its parent manager (or on its own
        // object, as UIGame holds the manager of its subpages).
        for (Transform t = transform; t != null; t = t.parent)
        {
            if (t != transform)
            {
                parentManager = t.GetComponent<GUIManager>();
                if (parentManager != null)
                    break;
            }
            if (parentPage == null)
                parentPage = t.GetComponent<UIPage>();
        }
    }

    /// <summary>
    /// The managers directly below this one that are shown and whose page is open.
    /// </summary>
    private List<GUIManager> GetOpenChildren()
    {
        List<GUIManager> children = new List<GUIManager>();
        GUIManager[] managers = GetComponentsInChildren<GUIManager>(true);
        for (int i = 0; i < managers.Length; i++)
        {
            GUIManager m = managers[i];
            if (m == this || m.ParentManager != this || !m.gameObject.activeInHierarchy)
                continue;
            m.FindParents();
            if (m.parentPage != null && !m.parentPage.IsActive)
                continue;
            children.Add(m);
        }
        return children;
    }

    /// <summary>
    /// When the most recently opened page at or below this manager was opened.
    /// </summary>
    private float GetLatestActivation()
    {
        float latest = Active != null ? Time.time - Active.TimeSinceActivation : float.MinValue;
        List<GUIManager> children = GetOpenChildren();
        for (int i = 0; i < children.Count; i++)
        {
            latest = Mathf.Max(latest, children[i].GetLatestActivation());
        }
        return latest;
    }
}
