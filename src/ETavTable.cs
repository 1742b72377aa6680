/*
 * The gem shows with a 1-in-20 chance at start and is rerolled at each minute boundary of the
 * table's own clock. Tapping a visible gem hides it and delivers one Premium unit.
 */
using UnityEngine;

public class ETavTable : ETavGenerator
{
	public const int GemChance = 20;

	public ETavStool[] Stools;

	public Transform GemPivot;

	private float oldTime;

	public ETavTable()
	{
		EnableTapInteract();
	}

	public override void Initialise(EntityContainer container)
	{
		base.Initialise(container);
		if (GemPivot != null)
		{
			GemPivot.gameObject.SetActive(Random.Range(0, GemChance) == 0);
		}
	}

	public void Update()
	{
		if (Container != null)
		{
			if (GemPivot != null)
			{
				// The offset from the instance id, between -10 and 10 s, staggers each table's
				// minute boundaries.
				float timeOffset = GetInstanceID() / 567.5f % 10f;
				float localTime = time + timeOffset;
				if (Mathf.FloorToInt(localTime / 60f) != Mathf.FloorToInt(oldTime / 60f))
				{
					GemPivot.gameObject.SetActive(Random.Range(0, GemChance) == 0);
				}
				oldTime = localTime;
			}
		}
	}

	public override bool NotifyTapped(Ray ray)
	{
		if (GemPivot != null && GemPivot.gameObject.activeSelf)
		{
			GemPivot.gameObject.SetActive(false);
			Game.ResourceDelivery res = new Game.ResourceDelivery(new ResourceSet(Currency.Premium, 1f), 1f, 0f).SetSource(GemPivot, Vector3.zero);
			Game.Deliver(res, true);
			return true;
		}
		return base.NotifyTapped(ray);
	}
}
