/*
 * Keeps a band of strip instances rotated around the X axis and spaced π/6 apart. RequireStrips
 * destroys leading strips that have fallen behind the given angle, then appends new ones until the
 * arc extending Length degrees past the start is covered. Each new strip's type is chosen so its
 * Exit matches the previous strip's Entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SGStripGen : MonoBehaviour
{
    public SGStrip[] StripTypes;
    public float Offset = 90f;
    public float Length = 180f;

    private List<SGStrip> strips = new List<SGStrip>();

    public void Awake()
    {
        for(int i = 0; i < StripTypes.Length; i++)
        {
            // Templates stay inactive, so only clones are shown.
            StripTypes[i].gameObject.SetActive(false);
        }
    }

    public void RequireStrips(float ang)
    {
        ang = ang + Offset * Mathf.Deg2Rad;
        float nextAng = ang + 0.2f;
        float endAng = nextAng + Mathf.Deg2Rad * Length;

        for(int i = 0; i < strips.Count; i++)
        {
            var s = strips[i];
            float a = GetAngle(s.transform.localRotation);

            // A b in [0, π) means the strip is still ahead; the first such strip stops the scan
            // and anchors placement.
            float b = Mathf.Repeat(a - ang, Mathf.PI * 2);
            if(b < Mathf.PI)
            {
                nextAng = Mathf.Repeat(a - ang, Mathf.PI * 2) + ang;
                break;
            }

            Destroy(s.gameObject);
            strips.RemoveAt(i--);
        }

        // Adds one spacing per kept strip. Example: three kept strips, with the first at ang +
        // 0.1, place the next strip at ang + 0.1 + π/2.
        for(int i = 0; i < strips.Count; i++) { nextAng += Mathf.PI / 6f; }

        while(nextAng < endAng)
        {
            var strip = GetRandomStrip(strips.Count > 0 ? strips[strips.Count - 1].Entry : null);
            // Cloned beside the inactive template; the two-argument Instantiate activates the clone.
            var instance = UnityExt.Instantiate(strip, strip.transform.parent);

            instance.Initialise(UnityEngine.Random.Range(0, int.MaxValue));

            instance.transform.localRotation = Quaternion.AngleAxis(nextAng * Mathf.Rad2Deg, Vector3.right);
            strips.Add(instance);

            nextAng += Mathf.PI / 6f;
        }
    }

    private SGStrip GetRandomStrip(string join)
    {
        SGStrip result = null;

        if(join != null)
        {
            int found = 0;

            for(int i = 0; i < StripTypes.Length; i++)
            {
                var e = StripTypes[i]; if(e.Exit != join) { continue; }

                found += 1;
                // Reservoir sampling: the k-th match replaces the pick with probability 1/k, so
                // every matching type is equally likely.
                if(UnityEngine.Random.Range(0, found) < 1) { result = e; }
            }
        }

        if(result == null) { result = StripTypes.SelectRandom(); }

        return result;
    }

    public static float GetAngle(Quaternion rot)
    {
        var up = rot * Vector3.up;
        // Returns the angle of the rotated up vector around X; identity gives 0.
        return Mathf.Atan2(up.z, up.y);
    }
}
