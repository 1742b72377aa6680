/*
 * Walks every tower type of every stage of a WEarth in order, skipping stages without TowerTypes.
 */
using UnityEngine;

public struct TowerTypeIterator
{
	public readonly WEarth World;
	int s, t;

	public TowerTypeIterator(WEarth world)
	{
		World = world;
		s = 0;
		t = 0;
	}

	public TowerType Next()
	{
		// s is the stage index and t the tower index inside it; t resets when a stage runs out,
		// and null marks the end. Next mutates the struct, so it must be called on a variable.
		while(s < World.Stages.Length)
		{
			Stage stage = World.Stages[s];
			TowerTypes typesInStage = stage.TowerTypes;
			if(typesInStage == null || t >= typesInStage.Towers.Length)
			{
				t = 0;
			}
			else
			{
				return typesInStage.Towers[t ++];
			}
			s ++;
		}
		return null;
	}
}
