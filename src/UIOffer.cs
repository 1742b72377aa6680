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

        TimeSpan daysSinceOffer = TimeSinceOffer;

        int daysOffered = (int) (daysSinceOffer.Ticks / openTime.Ticks);
        DateTime beginTime = lastOfferTime + new TimeSpan(openTime.Ticks * daysOffered) + waitTime;
        DateTime expireTime = lastOfferTime + new TimeSpan(openTime.Ticks * (daysOffered +1));

        int seedding = (int) (lastOfferTime.Ticks / 10000L * (daysOffered + 1) * (daysOffered + 2));
		
		ResourceSet cost = Costs[Select(Costs.Length, seedding, 1)];

		TechItem reward = Rewards[Select(Rewards.Length, seedding, 1)];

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
