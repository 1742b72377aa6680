/*
 * Holds summary values for a save (resources, play time, format version, corruption flag), used
 * for display and compatibility checks.
 */
using System;

public struct GameMeta
{
	public string	ChannelId;
	public string	DeviceName;
	public float	Resource_Standard;
	public float	Resource_Premium;
	public float	Resource_Prestige;
	public DateTime	UpdateTime;
	public TimeSpan PlayTime;
	public int		SerialVersion;
	public bool IsCorrupt;

	public bool Incompatible
	{
		get
		{
			// Save formats above version 4 are flagged as not loadable.
			return SerialVersion > 4;
		}
	}

	public override string ToString()
	{
		// Only standard and premium resources are shown, labelled Scraps and Gems.
		return "Scraps: " + UIGame.StringifyValue(Resource_Standard, false) + " Gems: " + UIGame.StringifyValue(Resource_Premium, false);
	}
}
