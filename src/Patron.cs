/*
 * A seated patron whose animation and fade follow its stool's income timing. Bind attaches it to a
 * stool or detaches it. LateUpdate measures the time since arrival and until leaving, plays the
 * Start and Leave clips, and fades the renderers through copied materials.
 */
using UnityEngine;

public class Patron : MonoBehaviour
{
	public Animator Animator;

	public Renderer[] Renderers;

	[System.NonSerialized]
	public ETavStool Stool;

	[System.NonSerialized]
	private Material[] origMaterial;

	[System.NonSerialized]
	private Material[] fadeMaterial;

	public void Bind(ETavStool stool)
	{
		Stool = stool;
		gameObject.SetActive(stool != null);
		if (stool != null)
		{
			transform.SetParent(stool.transform, false);
		}
		transform.localPosition = Vector3.zero;
		transform.rotation = Quaternion.identity;
		// Each binding picks a speed between 0.8 and 1.2, and LateUpdate divides the enter and
		// leave windows by it.
		Animator.speed = Random.Range(0.8f, 1.2f);
	}

	public void OnEnable()
	{
		Animator.Play(Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, Random.value);
	}

	public void LateUpdate()
	{
		float enterDuration = 0.7f / Animator.speed;
		float leaveDuration = 1f / (0.75f * Animator.speed);
		double time = Singleton<Game>.Instance.dtime;
		// Needs Stool to be set; Bind deactivates the object whenever the stool is null.
		int incomeId = Stool.GetIncomeId(time);
		double incomeTime = Stool.GetIncomeTime(incomeId + 1);
		float timeToLeave = (float)(incomeTime - time);
		// Arrival is taken as 30 s before leaving, matching the stool's seating window; for
		// example, 29.6 s left gives 0.4 s since arrival.
		float timeSinceArrival = 30f - timeToLeave;
		float alpha = 1f;
		if (Random.value < 5f * Time.deltaTime)
		{
			Animator.SetBool("Idle", Random.value < 0.8f);
		}
		AnimatorStateInfo nextAnimatorStateInfo = Animator.GetNextAnimatorStateInfo(0);
		if (timeSinceArrival < enterDuration)
		{
			float enterLerp = Mathf.Clamp01(timeSinceArrival / enterDuration);
			if (!nextAnimatorStateInfo.IsName("Start"))
			{
				Animator.Play("Start", 0, enterLerp);
			}
			alpha *= enterLerp;
		}
		if (timeToLeave < leaveDuration)
		{
			float leaveLerp = Mathf.Clamp01(1f - timeToLeave / leaveDuration);
			if (!nextAnimatorStateInfo.IsName("Leave"))
			{
				Animator.CrossFade("Leave", 0.1f, 0, leaveLerp);
			}
			// Both windows multiply alpha, so a very short stay can fade in and out at once.
			alpha *= 1f - leaveLerp;
		}
		SetAlpha(alpha);
	}

	private void SetAlpha(float alpha)
	{
		if (alpha >= 1f)
		{
			if (origMaterial != null)
			{
				SetMaterials(origMaterial);
			}
			return;
		}
		// Fade copies are made once, on the first frame alpha drops below 1, and reused
		// afterwards.
		if (origMaterial == null)
		{
			origMaterial = new Material[Renderers.Length];
			fadeMaterial = new Material[Renderers.Length];
			for (int i = 0; i < Renderers.Length; i++)
			{
				origMaterial[i] = Renderers[i].sharedMaterial;
				fadeMaterial[i] = new Material(origMaterial[i]);
			}
		}
		SetMaterials(fadeMaterial);
		Color tint = Color.white;
		tint *= alpha;
		for (int j = 0; j < fadeMaterial.Length; j++)
		{
			fadeMaterial[j].color = tint;
		}
	}

	private void SetMaterials(Material[] materials)
	{
		for (int i = 0; i < Renderers.Length; i++)
		{
			Renderers[i].sharedMaterial = materials[i];
		}
	}
}
