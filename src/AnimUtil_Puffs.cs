/*
 * Gives animation events two effects: a dust puff placed on the ground beneath a chosen point, and
 * a stomp that shakes the camera and swings the stage's cages. Both stomp effects weaken with
 * squared distance from this object.
 */
using System;
using UnityEngine;

public class AnimUtil_Puffs : MonoBehaviour
{
    [Serializable]
    public struct PuffInstance
    {
        public ParticleSystem Particles;
        public Transform Transform;
        public Vector3 LocalOffset;
    }

    public PuffInstance[] Puffs;
    public float StompIntensity = 0.01f;
    public float StompSwing = 0.04f;
    public float StompDuration = 0.30f;

    public void EmitPuff(int index)
    {
        PuffInstance puff = Puffs[index];
        Vector3 pos = puff.Transform.TransformPoint(puff.LocalOffset);
        // Setting y to 0 places the puff on the ground plane, whatever the height of the offset
        // point.
        pos.y = 0;

        puff.Particles.transform.position = pos;
        ParticleSystem.Burst burst = puff.Particles.emission.GetBurst(0);
        // Emits, on demand, as many particles as the system's first burst yields at time 0.
        puff.Particles.Emit(Mathf.RoundToInt(burst.count.Evaluate(0)));
    }

    public void StompShake()
    {
        Camera cam = Singleton<Scene>.Instance.CameraManager.MainCamera;
        // An inactive main camera also skips the cage swings below.
        if (!cam.isActiveAndEnabled)
            return;

        float cdistsqr = cam.ViewportPointToRay(new Vector2(0.5f, 0.6f)).DistanceSqrTo(transform.position);
        // Falloff example: a squared distance of 15 from the ray through viewport point (0.5, 0.6)
        // halves the shake, and 45 quarters it.
        float intMul = 1/(cdistsqr / 15 + 1);
        Vector3 camOffs = cam.transform.position - transform.position;
        Singleton<Scene>.Instance.CameraManager.Shake(
            StompIntensity * intMul,
            StompDuration,
            camOffs.normalized * StompSwing * intMul);

        var game = Singleton<Game>.Instance;
        Stage stage = game != null ? game.World.Stage : null;
        if (stage != null)
        {
            CageSwing[] cageSwings = stage.Interactables.Swingables;
            for (int i = 0; i < cageSwings.Length; i++)
            {
                CageSwing swing = cageSwings[i];
                float dsqr = (swing.transform.position - transform.position).sqrMagnitude;
                // Same falloff with a scale of 7: a cage at squared distance 7 swings at strength
                // 0.5.
                swing.BeginSwing(1.0f/(dsqr/7 + 1));
            }
        }
    }
}
