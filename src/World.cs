/*
 * Base world behaviour with no camera or stage, empty simulation and prestige hooks, and shared
 * Game access.
 */
using UnityEngine;

public class World : MonoBehaviour
{

	public Game Game { get { return Singleton<Game>.Instance;  } }

	public virtual Camera Camera { get { return null; } }
	public virtual Stage Stage { get { return null; } }

	public virtual void SimUpdate(ref SimTime dt) { }

	public virtual void Prestige() { }

}
