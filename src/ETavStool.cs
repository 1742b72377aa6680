/*
 * Each sim step, this stool reads its income schedule from TavernWorld. It seats a patron during
 * the last 30 seconds before the next income, moves the progress bar, and spawns a Prestige income
 * effect for every income id crossed.
 */
using UnityEngine;

public class ETavStool : ETavGenerator
{
	public const float Interval = 60f;

	public Patron Patron;

	public int StoolId;

	public override void SimUpdate(ref SimTime dt)
	{
		if (base.isActiveAndEnabled)
		{
			double oldTime = dt.OldTime;
			double newTime = dt.NewTime;
			int oldIncomeId = TavernWorld.Stool_GetIncomeId(StoolId, oldTime);
			int newIncomeId = TavernWorld.Stool_GetIncomeId(StoolId, newTime);
			double incomeTime = TavernWorld.Stool_GetIncomeTime(StoolId, newIncomeId);
			double nextIncomeTime = TavernWorld.Stool_GetIncomeTime(StoolId, newIncomeId + 1);
			// The patron belongs only in the 30 s before the next income; it is fetched or
			// returned only when that state changes.
			bool needsPatron = nextIncomeTime - newTime < 30.0;
			if ((Patron != null) != needsPatron)
			{
				STavern tavernStage = TavernStage;
				if (needsPatron)
				{
					Patron = tavernStage.RequirePatron();
					Patron.Bind(this);
				}
				else
				{
					Patron.Bind(null);
					tavernStage.ReturnPatron(Patron);
					Patron = null;
				}
			}
			if (SLD_Progress != null)
			{
				SLD_Progress.value = Mathf.InverseLerp((float)incomeTime, (float)nextIncomeTime, (float)newTime);
			}
			if (newIncomeId > oldIncomeId)
			{
				STavern tavernStage = TavernStage;
				// Incomes crossed in one large step are paid together; for example, three ids at
				// factor 2 give 6.
				float amount = Singleton<Game>.Instance.Tavern.GetSoulWorthFactor() * (newIncomeId - oldIncomeId);
				ResourceSet res = new ResourceSet(Currency.Prestige, amount);
				tavernStage.IncomePrefab.Create(tavernStage.transform, base.transform.position, res);
			}
		}
		base.SimUpdate(ref dt);
	}

	public int GetIncomeId(double time)
	{
		return TavernWorld.Stool_GetIncomeId(StoolId, time);
	}

	public double GetIncomeTime(int iid)
	{
		return TavernWorld.Stool_GetIncomeTime(StoolId, iid);
	}
}
