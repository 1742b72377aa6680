/*
 * Plays a one-shot appearance animation after NotifyActivation and switches level-specific child
 * objects. Awake records the rest pose, and LateUpdate eases away from it until reqPropAnim
 * clears. With props, the object bubbles up and each prop pops in and drops into place in
 * staggered order. Without props, the object itself spins, tilts and slides in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ETavGenerator : Entity
{
	public Slider SLD_Progress;

	public Transform[] LevelTransforms;

	public Transform[] Props;

	private Vector3[] propPositions;

	private bool reqPropAnim;

	private Vector3 initialPosition;

	private Quaternion initialRotation;

	/// <summary>
	/// Starts far in the past, so TimeSinceActivation is large before any activation.
	/// </summary>
	private float activationTime = -100f;

	public float TimeSinceActivation => Time.time - activationTime;

	/// <summary>
	/// The cast throws if Container is not an STavern.
	/// </summary>
	public STavern TavernStage => (STavern)Container;

	public WTavern TavernWorld => TavernStage.TavernWorld;

	public void NotifyActivation()
	{
		activationTime = Time.time;
		reqPropAnim = true;
	}

	public void Awake()
	{
		// Rest positions are captured once here, and LateUpdate offsets every prop from them.
		if (Props.Length > 0)
		{
			propPositions = new Vector3[Props.Length];
			for (int i = 0; i < Props.Length; i++)
			{
				propPositions[i] = Props[i].localPosition;
			}
		}
		initialPosition = base.transform.localPosition;
		initialRotation = base.transform.localRotation;
	}

	public void LateUpdate()
	{
		float timeSinceActivation = TimeSinceActivation;
		if (!reqPropAnim)
		{
			return;
		}
		if (Props.Length > 0)
		{
			float t = Mathf.InverseLerp(0f, 1f, timeSinceActivation);
			float power = Easing.PowerOut(0f, 0.9f, 2f, Mathf.InverseLerp(0f, 0.2f, t));
			float bubble = Easing.BubbleEase(power, 1f, 1f, 5f, t);
			base.transform.localScale = Vector3.one * bubble;
			Vector3 up = base.transform.InverseTransformDirection(Vector3.up);
			for (int i = 0; i < Props.Length; i++)
			{
				Transform prop = Props[i];
				// Each prop starts one second after activation plus 0.1 s per index; for example,
				// prop 2 begins at 1.2 s.
				float propTime = timeSinceActivation - 1f - i * 0.1f;
				prop.localScale = Vector3.one * Easing.BubbleEase(0f, 1f, 1f, 3f, Mathf.InverseLerp(0f, 0.5f, propTime));
				// Drops from 5 units above, along world up expressed in local space, to its rest
				// position between 0.3 and 0.7 s of its own time.
				prop.localPosition = propPositions[i] + up * Easing.PowerIn(5f, 0f, 3f, Mathf.InverseLerp(0.3f, 0.7f, propTime));
			}
			if (timeSinceActivation >= 3f)
			{
				reqPropAnim = false;
			}
		}
		else
		{
			float t2 = Mathf.InverseLerp(0f, 1f, timeSinceActivation);
			float t3 = Mathf.InverseLerp(1.1f, 1.8f, timeSinceActivation);
			base.transform.localScale = Vector3.one * Easing.BubbleEase(0f, 1f, 1f, 5f, t2);
			base.transform.localPosition = initialPosition + Vector3.forward * Easing.PowerIn(2f, 0f, 5f, t3);
			base.transform.localRotation = Quaternion.AngleAxis(Easing.PowerInOut(720f, 0f, 3f, Mathf.InverseLerp(0f, 1.2f, timeSinceActivation)), Vector3.forward) * Quaternion.AngleAxis(Easing.PowerInOut(0f, 1f, 2f, Mathf.InverseLerp(0f, 0.5f, timeSinceActivation)) * Easing.PowerInOut(30f, 0f, 2f, Mathf.InverseLerp(0.8f, 1.5f, timeSinceActivation)), Vector3.up) * initialRotation;
			if (timeSinceActivation >= 2f)
			{
				reqPropAnim = false;
			}
		}
	}

	public void SetLevelVisuals(int level)
	{
		for (int i = 0; i < LevelTransforms.Length; i++)
		{
			Transform levelTransform = LevelTransforms[i];
			if (levelTransform != null)
			{
				// Only the child at index level is shown, so an out-of-range level hides all of
				// them.
				levelTransform.gameObject.SetActive(i == level);
			}
		}
	}
}
