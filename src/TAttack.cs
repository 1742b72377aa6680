/*
 * Base for a tower attack: ETower calls Initialise, then SetTime every frame, then Uninitialise,
 * and these empty bodies let a subclass override only what it needs.
 */
using UnityEngine;

public class TAttack : MonoBehaviour
{
	public virtual void Initialise()
	{
	}
	public virtual void Uninitialise()
	{
	}
	public virtual void SetTime(double timeTillHit, float shootDur, float shootInterval, Enemy enemy, Vector3 pivotPos)
	{
	}
}
