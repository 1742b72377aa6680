using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the main camera each frame from a blended list of world cameras (the stage and tavern
/// cameras pushed by the worlds and pages), then adds the active modifications and screen shakes.
/// </summary>
public class CameraManager : Singleton<CameraManager>
{
    public Camera MainCamera;
    public Camera UICamera;
    /// <summary>
    /// The camera that clears the screen; it takes the blended background colour.
    /// </summary>
    public Camera ClearCamera;

    [NonSerialized] public CameraSum Summation = new CameraSum();

    private List<Modification> modifications = new List<Modification>();
    private List<ShakeItem> shakes = new List<ShakeItem>();
    private List<UnityEngine.Object> opaqueSources = new List<UnityEngine.Object>();
    private List<UnityEngine.Object> overlaySources = new List<UnityEngine.Object>();

    /// <summary>
    /// A camera offset and turn blended in and out; held by whoever began it until it is ended.
    /// </summary>
    public class Modification
    {
        public Vector3 Offset;
        public Quaternion Rotation;
        public float BeginTime;
        public float BlendIn;
        public float Duration;
        public bool Ended;
        public float EndTime;
        public float BlendOut;

        public float GetWeight(float time)
        {
            float w = Blend(BeginTime, BlendIn, time);
            if (time - BeginTime > Duration)
            {
                w *= 1f - Blend(BeginTime + Duration, BlendIn, time);
            }
            if (Ended)
            {
                w *= 1f - Blend(EndTime, BlendOut, time);
            }
            return w;
        }

        public bool IsFinished(float time)
        {
            return (Ended && time - EndTime >= BlendOut) || time - BeginTime >= Duration + BlendIn;
        }
    }

    private struct ShakeItem
    {
        public float BeginTime;
        public float Intensity;
        public float Duration;
        public Vector3 Swing;
    }

    /// <summary>
    /// The ordered cameras the main camera is blended from: each one blends over the result of
    /// those before it by its weight, so the last fully blended camera decides the view.
    /// </summary>
    public class CameraSum
    {
        private class Item
        {
            public Camera Camera;
            public float BeginTime;
            public float BlendIn;
            public bool Removing;
            public float RemoveTime;
            public float BlendOut;

            public float GetWeight(float time)
            {
                float w = Blend(BeginTime, BlendIn, time);
                if (Removing)
                {
                    w *= 1f - Blend(RemoveTime, BlendOut, time);
                }
                return w;
            }
        }

        private List<Item> items = new List<Item>();

        /// <summary>
        /// The index of the camera in the list, or -1 when it is not listed (or already leaving).
        /// </summary>
        public int GetIndex(Camera camera)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Camera == camera && !items[i].Removing)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Lists the camera at index (at the end when index is out of range); its weight rises
        /// from 0 to 1 over blendTime, starting after delay.
        /// </summary>
        public void Add(Camera camera, float delay, float blendTime, int index = -1)
        {
            var item = new Item()
            {
                Camera = camera,
                BeginTime = Time.time + delay,
                BlendIn = blendTime,
            };
            if (index < 0 || index > items.Count)
            {
                items.Add(item);
            }
            else
            {
                items.Insert(index, item);
            }
        }

        /// <summary>
        /// The camera's weight falls to 0 over blendTime, then it leaves the list.
        /// </summary>
        public void Remove(Camera camera, float blendTime)
        {
            int i = GetIndex(camera);
            if (i < 0)
            {
                return;
            }
            if (blendTime <= 0f)
            {
                items.RemoveAt(i);
                return;
            }
            items[i].Removing = true;
            items[i].RemoveTime = Time.time;
            items[i].BlendOut = blendTime;
        }

        /// <summary>
        /// Returns false when no camera is listed.
        /// </summary>
        public bool Evaluate(float time, out Vector3 position, out Quaternion rotation, out float fieldOfView, out Color background)
        {
            position = Vector3.zero;
            rotation = Quaternion.identity;
            fieldOfView = 60f;
            background = Color.black;

            bool any = false;
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // Cameras of unloaded scenes, and those that have blended out, leave the list.
                if (item.Camera == null || (item.Removing && time - item.RemoveTime >= item.BlendOut))
                {
                    items.RemoveAt(i--);
                    continue;
                }

                Transform t = item.Camera.transform;
                if (!any)
                {
                    position = t.position;
                    rotation = t.rotation;
                    fieldOfView = item.Camera.fieldOfView;
                    background = item.Camera.backgroundColor;
                    any = true;
                    continue;
                }

                float w = item.GetWeight(time);
                position = Vector3.Lerp(position, t.position, w);
                rotation = Quaternion.Slerp(rotation, t.rotation, w);
                fieldOfView = Mathf.Lerp(fieldOfView, item.Camera.fieldOfView, w);
                background = Color.Lerp(background, item.Camera.backgroundColor, w);
            }
            return any;
        }
    }

    /// <summary>
    /// True while an overlay page is showing; Busy then reports the overlays as busiest.
    /// </summary>
    public bool HasOverlays
    {
        get
        {
            overlaySources.RemoveAll(o => o == null);
            return overlaySources.Count > 0;
        }
    }

    public void PushCamera(Camera camera, float delay = 0f, float blendTime = 0f)
    {
        Summation.Add(camera, delay, blendTime);
    }

    public void PopCamera(Camera camera, float blendTime = 0f)
    {
        Summation.Remove(camera, blendTime);
    }

    /// <summary>
    /// Offset is in world space and rotation turns the camera in its own space; the modification
    /// blends in over blendIn and lasts duration seconds (float.MaxValue: until ended).
    /// </summary>
    public Modification BeginModification(Vector3 offset, Quaternion rotation, float blendIn, float duration)
    {
        var modification = new Modification()
        {
            Offset = offset,
            Rotation = rotation,
            BeginTime = Time.time,
            BlendIn = blendIn,
            Duration = duration,
        };
        modifications.Add(modification);
        return modification;
    }

    /// <summary>
    /// Blends the modification out and clears the reference; a null reference is left alone.
    /// </summary>
    public void EndModification(ref Modification modification, float blendOut)
    {
        if (modification == null)
        {
            return;
        }
        if (!modification.Ended)
        {
            modification.Ended = true;
            modification.EndTime = Time.time;
            modification.BlendOut = blendOut;
        }
        modification = null;
    }

    /// <summary>
    /// Shakes the camera with a decaying random offset of up to intensity, plus a swing that goes
    /// out and back; nothing happens when screen shake is turned off in the settings.
    /// </summary>
    public void Shake(float intensity, float duration, Vector3 swing = default(Vector3))
    {
        var scene = Singleton<Scene>.Instance;
        if (scene != null && scene.Settings != null && !scene.Settings.GetScreenShake())
        {
            return;
        }
        shakes.Add(new ShakeItem()
        {
            BeginTime = Time.time,
            Intensity = intensity,
            Duration = duration,
            Swing = swing,
        });
    }

    /// <summary>
    /// While any source reports opaque UI covering the screen, the main camera stops rendering.
    /// </summary>
    public void NotifyOpaqueUI(UnityEngine.Object source, bool opaque)
    {
        SetListed(opaqueSources, source, opaque);
        opaqueSources.RemoveAll(o => o == null);
        bool enable = opaqueSources.Count == 0;
        if (MainCamera.enabled != enable)
        {
            MainCamera.enabled = enable;
        }
    }

    public void NotifyOverlay(UnityEngine.Object source, bool active)
    {
        SetListed(overlaySources, source, active);
    }

    /// <summary>
    /// The point of the UI camera's space that shows on screen where worldPos shows through the
    /// main camera, at distance in front of the UI camera.
    /// </summary>
    public Vector3 MainToUI(Vector3 worldPos, float distance)
    {
        Vector3 screen = MainCamera.WorldToScreenPoint(worldPos);
        screen.z = distance;
        return UICamera.ScreenToWorldPoint(screen);
    }

    /// <summary>
    /// Called once a frame (Game.LateUpdate): blend, modifications, shakes, then the cameras.
    /// </summary>
    public void UpdateCamera()
    {
        float time = Time.time;
        Vector3 position;
        Quaternion rotation;
        float fieldOfView;
        Color background;
        if (!Summation.Evaluate(time, out position, out rotation, out fieldOfView, out background))
        {
            return;
        }

        for (int i = 0; i < modifications.Count; i++)
        {
            var m = modifications[i];
            if (m.IsFinished(time))
            {
                modifications.RemoveAt(i--);
                continue;
            }
            float w = m.GetWeight(time);
            position += m.Offset * w;
            rotation = rotation * Quaternion.Slerp(Quaternion.identity, m.Rotation, w);
        }

        for (int i = 0; i < shakes.Count; i++)
        {
            var s = shakes[i];
            float t = s.Duration > 0f ? (time - s.BeginTime) / s.Duration : 1f;
            if (t >= 1f)
            {
                shakes.RemoveAt(i--);
                continue;
            }
            Vector3 jitter = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
            position += jitter * (s.Intensity * (1f - t)) + s.Swing * Mathf.Sin(t * Mathf.PI);
        }

        MainCamera.transform.position = position;
        MainCamera.transform.rotation = rotation;
        MainCamera.fieldOfView = fieldOfView;
        if (ClearCamera != null)
        {
            ClearCamera.backgroundColor = background;
        }
    }

    /// <summary>
    /// Weight 0 before begin, rising to 1 over duration (at once when duration is 0), eased.
    /// </summary>
    private static float Blend(float begin, float duration, float time)
    {
        if (time < begin)
        {
            return 0f;
        }
        if (duration <= 0f)
        {
            return 1f;
        }
        return Mathf.SmoothStep(0f, 1f, (time - begin) / duration);
    }

    private static void SetListed(List<UnityEngine.Object> list, UnityEngine.Object source, bool listed)
    {
        bool isListed = list.Contains(source);
        if (listed && !isListed)
        {
            list.Add(source);
        }
        else if (!listed && isListed)
        {
            list.Remove(source);
        }
    }
}
