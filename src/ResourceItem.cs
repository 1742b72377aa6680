/*
 * Holds the true amount of one resource plus a list of fading display modifiers, so the shown
 * value can lag behind deliveries. GetDisplayAmount subtracts the not-yet-shown part of each
 * modifier and discards the ones that have finished. Take clamps to what is available and returns
 * what it removed, while TakeWhole is all-or-nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResourceItem : MonoBehaviour
{
    public ResourceZoomer Zoomer;
    public Sprite Icon;
    public Sprite IconNA;
    public Sprite IconD;
    public Color Colour = Color.white;
    public Color ColourNA = Color.gray;

    public float Amount;
    public AudioSourceRandomizer Sound_MakePurchase;

    [Serializable]
    public class Modifier
    {
        public float StartTime;
        public float Duration;
        public float Amount;
    }

    private List<Modifier> modifiers = new List<Modifier>();

    public string Name { get { return name; } }

    public static implicit operator float(ResourceItem item) { return item.Amount; }

    public Modifier CreateDisplayModifier(float amount, float duration, float delay = 0)
    {
        Modifier modifier = new Modifier()
        {
            StartTime = Time.time + delay,
            Duration = duration,
            Amount = amount
        };

        modifiers.Add(modifier);
        return modifier;
    }

    public double GetDisplayAmount(bool floor = true)
    {
        double amount = Amount;

        for(int i = 0; i < modifiers.Count; i++)
        {
            Modifier m = modifiers[i];
            float t = Mathf2.Unlerp(0f, m.Duration, Time.time - m.StartTime);
            // Finished modifiers are removed in place, and i-- keeps the next one from being
            // skipped.
            if(t >= 1f) { modifiers.RemoveAt(i--); continue; }

            // With a delivery of 100 and t at 0.5, the display reads 50 below Amount.
            amount -= m.Amount * (1f - t);
        }

        return floor ? Mathf.Floor((float)amount) : amount;
    }

    public bool CanAfford(float amount) { return Amount >= amount; }

    public bool TakeWhole(float amount)
    {
        if(Amount < amount) { return false; }
        Amount -= amount;
        return true;
    }

    public double Take(float amount)
    {
        if(Amount < amount) { amount = Amount; }
        Amount -= amount;
        return amount;
    }

    public Modifier Deliver(float amount, float duration = -1.0f, float delay = -1.0f)
    {
        Amount += amount;
        // Negative deliveries, and the default duration and delay (which sum to -2), apply
        // instantly without a display modifier.
        if(amount >= 0f && duration + delay >= 0f) { return CreateDisplayModifier(amount, duration, delay); }
        return null;
    }
}
