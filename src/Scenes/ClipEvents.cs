using UnityEngine;

/// <summary>
/// Stand-in for an animation clip's events (the stand-in Animator plays states without clips):
/// plays the controller's default state when enabled and, each time the current state passes an
/// event's normalised time (on every loop), sends the event's message to its target, or for an exit
/// plays the state the controller moves on to.
/// </summary>
public class ClipEvents : MonoBehaviour
{
    [System.Serializable]
    public struct ClipEvent
    {
        public string State;
        public float Time;
        public Component Target;
        public string Function;
        /// <summary>
        /// The int parameter; negative for a function without one.
        /// </summary>
        public int Argument;
        /// <summary>
        /// The state the controller moves on to; set for an exit instead of a message.
        /// </summary>
        public string NextState;
    }

    public Animator Animator;
    public string DefaultState;
    public ClipEvent[] Events;

    private int lastState;
    private float lastTime;

    public static ClipEvent Event(string state, float time, Component target, string function, int argument = -1)
    {
        return new ClipEvent { State = state, Time = time, Target = target, Function = function, Argument = argument };
    }

    /// <summary>
    /// The controller's move from state to next at the end of state's clip.
    /// </summary>
    public static ClipEvent Exit(string state, string next)
    {
        return new ClipEvent { State = state, Time = 1f, NextState = next };
    }

    public void OnEnable()
    {
        if (!string.IsNullOrEmpty(DefaultState))
        {
            Animator.Play(DefaultState);
        }
    }

    public void LateUpdate()
    {
        var state = Animator.GetCurrentAnimatorStateInfo(0);
        if (state.shortNameHash != lastState)
        {
            lastState = state.shortNameHash;
            lastTime = 0f;
        }
        for (int i = 0; i < Events.Length; i++)
        {
            var e = Events[i];
            if (state.IsName(e.State) && Mathf.Floor(state.normalizedTime - e.Time) > Mathf.Floor(lastTime - e.Time))
            {
                if (e.NextState != null)
                {
                    Animator.Play(e.NextState);
                }
                else if (e.Argument < 0)
                {
                    e.Target.SendMessage(e.Function);
                }
                else
                {
                    e.Target.SendMessage(e.Function, e.Argument);
                }
            }
        }
        lastTime = state.normalizedTime;
    }
}
