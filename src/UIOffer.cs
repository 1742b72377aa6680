/*
 * Computes a rotating offer from fixed 12-hour windows counted from lastOfferTime. Each window
 * opens 3 hours after it starts, and its index seeds the choice of cost and reward. Invoke opens
 * the payment URL for the cost and then reports the reward as purchased.
 */
using System;
using UnityEngine;

public class UIOffer : MonoBehaviour
{
    private DateTime lastOfferTime;

    public TechItem[] Rewards;

    public ResourceSet[] Costs;

    public TimeSpan TimeSinceOffer
    {
        get { return DateTime.UtcNow - lastOfferTime; }
    }

    public OfferData GetNextOffer()
    {
        TimeSpan waitTime = TimeSpan.FromHours(3);
        TimeSpan openTime = TimeSpan.FromHours(12);

        // At 13 h elapsed the index is 1, so the offer begins at 15 h and expires at 24 h.
        int periodsOffered = (int) (TimeSinceOffer.Ticks / openTime.Ticks);
        DateTime beginTime = lastOfferTime + new TimeSpan(openTime.Ticks * periodsOffered) + waitTime;
        DateTime expireTime = lastOfferTime + new TimeSpan(openTime.Ticks * (periodsOffered +1));

        int seed = (int) (lastOfferTime.Ticks / 10000L * (periodsOffered + 1) * (periodsOffered + 2));
		
		// Cost and reward use the same seed and divisor, so arrays of equal length give matching
		// indices.
		ResourceSet cost = Costs[Select(Costs.Length, seed, 1)];

		TechItem reward = Rewards[Select(Rewards.Length, seed, 1)];

        return new OfferData() { Reward = reward, Cost = cost, Begin = beginTime, Expire = expireTime };
    }

    public void Invoke(OfferData offer)
    {
        string url = Game.GetPaymentURL(offer.Cost.ResourceId);

        Game.InvokeURL(url);

        Singleton<Game>.Instance.Technology.NotifyPurchased(offer.Reward, null);
    }

    private int Select(int len, int seed, int mod)
    {
        return (seed / mod) % len;
    }

    public struct OfferData
    {
        public ResourceSet Cost;

        public DateTime Begin;

        public DateTime Expire;

        public TechItem Reward;

    }

}
