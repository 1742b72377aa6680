/*
 * Rocks this object about horizontal axes in decaying swings. Each BeginSwing call adds an entry,
 * and Update multiplies the rotation of every live entry onto the rotation captured in Awake.
 * Overlapping swings therefore stack, and any other change to rotation is overwritten each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class CageSwing : MonoBehaviour
{
    public float PreferredAngle = 90;
    public float AngleRandom = 30;
    public float SwingIntensity = 15;
    public float SwingDuration = 3;

    private Quaternion initialRotation;

    private List<Instance> instances = new List<Instance>();

    [ContextMenu("Begin rotation")]
    public void BeginSwing(float intensity = 1)
    {
        instances.Add(new Instance
        {
            Time = Time.time,
            Intensity = intensity
        });
    }

    public void Awake()
    {
        initialRotation = transform.rotation;
    }

    public void Update()
    {
        Quaternion rotation = Quaternion.identity;

        for (int i = 0; i < instances.Count; i++)
        {
            Instance instance = instances[i];
            float runningTime = Time.time - instance.Time;
            // Strength falls linearly from 1 to 0 at SwingDuration, when the entry is removed;
            // with SwingDuration 3 and SwingIntensity 15, a swing 1.5 s old reaches 7.5 degrees
            // times its intensity.
            float swingIntensity = Mathf.InverseLerp(SwingDuration, 0, runningTime);
            if (swingIntensity == 0)
            {
                instances.RemoveAt(i--);
                continue;
            }

            swingIntensity *= SwingIntensity * instance.Intensity;
            // Ramps in over the first 0.1 s so each swing starts from zero.
            swingIntensity *= Mathf.InverseLerp(0f, 0.1f, runningTime);
            // The axis yaw is PreferredAngle plus up to AngleRandom either way, fixed per swing by
            // its start time.
            float a = (Mathf.Sin(instance.Time * 5) * AngleRandom + PreferredAngle) * Mathf.Deg2Rad;
            Vector3 axis = new Vector3(Mathf.Sin(a), 0, Mathf.Cos(a));
            rotation *= Quaternion.AngleAxis(Mathf.Cos(runningTime * 9) * swingIntensity, axis);
        }

        transform.rotation = rotation * initialRotation;
    }

    public void OnDrawGizmosSelected()
    {
        float angle = PreferredAngle * Mathf.Deg2Rad;
        Vector3 vector = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));

        Gizmos.DrawLine(transform.position, transform.position + vector);
    }

    private struct Instance
    {
        public float Time;
        public float Intensity;
    }
}
