/*
 * Inspector-set data for one roulette entry: its texts, icon, duration and upgrade.
 */
using UnityEngine;

public class RouletteItem : MonoBehaviour
{
    public string Title;

    public string Effect;

    public string Description;

    public float BaseDuration;

    public Sprite Icon;

    public Upgrade Upgrade;
}
