/*
 * Inspector data for a rank: name, sprite, bonus cue and bonus Upgrade.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankCharacter : MonoBehaviour
{
	public string Name;
	public Sprite Sprite;

	public string BonusCue;
	public Upgrade Bonus;
}
