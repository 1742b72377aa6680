/*
 * List entry for one achievement, created through IUIItem: Create clones the template entry and
 * Initialise binds an Achievement and hides the prefabs. Each LateUpdate rewrites the texts, keeps
 * one star image per achievement value, shows a bar for progress toward the next level and keeps
 * one wobbling diamond for each unclaimed reward, adding or destroying diamonds to match. Claim
 * pays out the reward as an animated delivery and restarts the star fade.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementItem : MonoBehaviour, IUIItem<UIAchievementItem, Achievement>
{
    public DynamicTextSet DynamicText;
    public Image StarPrefab; List<Image> stars = new List<Image>();
    public Color StarEmpty = Color.black * 0.5f;
    public Color StarFilled = Color.white;
    public Slider SLD_StarProg;
    public AudioSourceRandomizer Sound_Claim;
    public RectTransform DiamondPrefab; List<RectTransform> diamonds = new List<RectTransform>();
    float claimTime = -10f;

    public Achievement Item { get; private set; }
    public float TimeSinceClaim { get { return Time.time - claimTime; } }

    public void Initialise(Achievement item)
    {
        Item = item;
        StarPrefab.gameObject.SetActive(false);
        DiamondPrefab.gameObject.SetActive(false);
        DynamicText.Initialise();
    }
    public UIAchievementItem Create()
    {
        return UnityExt.Instantiate(this, transform.parent, true, true);
    }
    public void LateUpdate()
    {
        int level = Item.GetCurrentLevel();

        // Setup UI
        int unclaimed = Item.GetUnclaimed();
        // While rewards wait to be claimed, the shown level is held one below the current one; for
        // example, current level 3 with rewards unclaimed fills only 2 stars.
        if (unclaimed > 0)
            level = Mathf.Max(0, level - 1);
        DynamicText.SetDynamic("Name", Item.Title);
        // Clamped so the description index never passes the last value.
        DynamicText.SetDynamic("Description", Item.GetDescription(Mathf.Min(Item.Values.Length - 1, level)));
        DynamicText.SetDynamic("Percent", (100 * Item.Progress).ToString("0") + "%");
        DynamicText.Push();

        // Stars
        int starCount = Item.Values.Length;
        while (stars.Count < starCount)
        {
            Image star = UnityExt.Instantiate(StarPrefab, StarPrefab.transform.parent, true, true);
            stars.Add(star);
        }
        for (int i = 0; i < stars.Count; i++)
        {
            Image star = stars[i];
            // Star alpha is 0 until 1 second after a claim and reaches full at 1.5 seconds;
            // because claimTime starts at -10, stars are fully visible before any claim.
            star.color = (level > i ? StarFilled : StarEmpty).SetA(Mathf.InverseLerp(1, 1.5f, TimeSinceClaim));
        }

        // Bar
        SLD_StarProg.value = Item.IsComplete ? 1f : Item.Progress - level;
        // The bar is hidden while rewards wait to be claimed and for one second after a claim.
        SLD_StarProg.gameObject.SetActive(unclaimed <= 0 && TimeSinceClaim > 1f);

        // Diamonds
        while (diamonds.Count < unclaimed)
        {
            diamonds.Add(UnityExt.Instantiate(DiamondPrefab, DiamondPrefab.transform.parent, true, true));
        }
        while (diamonds.Count > unclaimed)
            DestroyEnd(diamonds);

        for (int i = 0; i < diamonds.Count; i++)
        {
            RectTransform diamond = diamonds[i];
            // Each diamond wobbles on two axes with phases offset by its index, so neighbouring
            // diamonds do not move in step.
            diamond.localRotation =
                Quaternion.AngleAxis(15 * Mathf.Sin(Time.time * 0.7f + i * 2), Vector3.forward) *
                Quaternion.AngleAxis(15 * Mathf.Sin(Time.time * 0.4f + i * 3), Vector3.right);
        }

    }

    private void DestroyEnd<T>(List<T> items) where T : Component
    {
        Destroy(items[items.Count - 1].gameObject);
        items.RemoveAt(items.Count - 1);
    }

    public void Claim()
    {
        int count = Item.Claim();
        if (count > 0)
        {
            // The reward is Claimable multiplied by the count Item.Claim returned, animated from
            // the diamonds' parent; nothing is delivered when the count is 0 or less.
            Game.Instance.Deliver(new Game.ResourceDelivery(Item.Claimable * count, 1, 0)
                .MakeAnimated(1f, -1).SetSource(DiamondPrefab.parent), true);
            claimTime = Time.time;

            Sound_Claim.PlayOrNull();
        }
    }
}
