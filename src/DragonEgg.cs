/*
 * Drives a dragon egg's animation from its castle's level, which maps to stages 0 to 2. On a stage
 * change it cross-fades to the entry clip when the castle has an animation waiting, or straight to
 * idle otherwise, and reaching stage 2 without the entry clip marks the castle hatched. Between
 * changes, a time value built from the stage plus entry-clip progress toggles the shell, baby
 * dragon and light blast objects. Idle states occasionally cross-fade to a random idle clip.
 */
using UnityEngine;

public class DragonEgg : MonoBehaviour
{
    public int StageId;

    public Animator Animator;

    public StageNames[] Stages;

    public GameObject EggTop;

    public GameObject[] BabyDragon;

    public GameObject[] LightBlast;

    public ECastle Castle;

    public float[] StageTimers;
    
    bool isAnimating = false;

    [System.Serializable]
    public struct StageNames
    {
        public string Entry;
        public string Idle;
        public string[] IdleClips;
    }

    /// <summary>
    /// -1 matches no stage, so the first LateUpdate after enabling treats the current stage as new.
    /// </summary>
    int lastStageId = -1;

    public void OnEnable()
    {
        lastStageId = -1;
    }

    public void LateUpdate()
    {
        SCastle container = (SCastle)Castle.Container;
        if (container == null)
        {
            return;
        }
        // Level 2 or below gives stage 0, level 3 gives stage 1, and level 4 or above gives stage
        // 2.
        StageId = Mathf.Clamp(Castle.Level - 2, 0, 2);

        if (lastStageId != StageId)
        {
            isAnimating = container.IsAnimationWaiting;

            if (isAnimating)
            {
                // Play transition animation
                Animator.CrossFade(Stages[StageId].Entry, 0.2f, 0, 0f);
            }
            else
            {
                Animator.CrossFade(Stages[StageId].Idle, 0.2f, 0, 0f);
                if (StageId >= 2)
                {
                    Hatch();
                }
            }
            lastStageId = StageId;

        }
        else
        {
            float fakeTime = StageId;
            var stageNames = Stages[StageId];

            var ai0 = Animator.GetCurrentAnimatorStateInfo(0);
            var ai1 = Animator.GetNextAnimatorStateInfo(0);

            if (ai0.IsName(stageNames.Entry))
            {
                // While the entry clip plays, fakeTime trails the stage by one clip length; stage
                // 1 at progress 0.5 gives 0.5, which hides the shell and shows the baby.
                fakeTime += ai0.normalizedTime - 1;
            }
            else if (ai1.IsName(stageNames.Entry))
            {
                fakeTime += ai1.normalizedTime - 1;
            }

            // Outside the entry clip fakeTime equals the stage, so stage 0 shows the shell, stage
            // 1 the baby, and stage 2 neither, nor the light blast.
            EggTop.SetActive(fakeTime < 0.465f); // egg complete
            for (int i = 0; i < BabyDragon.Length; i++)
            {
                BabyDragon[i].SetActive(fakeTime >= 0.465f && fakeTime <= 1.9f);
            }

            for (int i = 0; i < LightBlast.Length; i++)
            {
                LightBlast[i].SetActive(fakeTime > 1.7f && fakeTime < 2.0);
            }

            if (ai0.IsName(stageNames.Idle))
            {
                // The per-frame chance equals deltaTime, which averages about one idle variation
                // per second.
                if (Random.value < Time.deltaTime)
                {
                    if (stageNames.IdleClips.Length > 0) {
                        Animator.CrossFade(stageNames.IdleClips.SelectRandom(), 0.1f);
                    }
                }
            }
        }
    }

    public void Hatch()
    {
        Castle.SetHatched(true);
    }
}
