using UnityEngine;

/// <summary>
/// Plays the passage between two Earth stages while the world's fractional stage moves: the
/// StageTransition for the pair is shown with its visibility following the progress, and the
/// camera changes to the next stage at the transition's CriticalLerp.
/// </summary>
public class Sequence_StageTransition : MonoBehaviour
{
    public StageTransition[] Transitions;

    /// <summary>
    /// Called every frame by WEarth.Update.
    /// </summary>
    public void UpdateCamera()
    {
        WEarth world = Singleton<Game>.Instance.Earth;
        float stageF = world.StageIdF;
        int from = Mathf.FloorToInt(stageF);
        float lerp = stageF - from;

        StageTransition active = null;
        if (lerp > 0f && from >= 0 && from + 1 < world.Stages.Length)
        {
            for (int i = 0; i < Transitions.Length && active == null; i++)
            {
                if (Transitions[i].IsTransitionFor(world.Stages[from], world.Stages[from + 1]))
                    active = Transitions[i];
            }
        }

        for (int i = 0; i < Transitions.Length; i++)
        {
            if (Transitions[i].gameObject.activeSelf != (Transitions[i] == active))
                Transitions[i].gameObject.SetActive(Transitions[i] == active);
        }

        if (from < 0)
            return;

        float critical = 0.5f;
        if (active != null)
        {
            critical = active.CriticalLerp;
            // Progress runs from the transition's entry stage to its exit stage.
            active.SetVisibility(active.Entry.Stage == world.Stages[from] ? lerp : 1f - lerp);
        }
        world.SetCameraStage(lerp < critical ? from : from + 1);
    }

    /// <summary>
    /// Scene offers a quiet moment to load; the transitions are already in the scene, so there is
    /// nothing to load and this answers false.
    /// </summary>
    public bool NotifyLoadPoint()
    {
        return false;
    }
}
