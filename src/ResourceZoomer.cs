using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies resource icons from where an income was earned to the resource's display (Target): each
/// icon pops out towards its bounce point and curves into the target, where the collect sound plays.
/// With a display modifier the arrivals are spread over the time the shown amount counts up.
/// </summary>
public class ResourceZoomer : MonoBehaviour
{
    /// <summary>
    /// Where the icons fly to; this object when null.
    /// </summary>
    public Transform Target;
    /// <summary>
    /// Inactive template of one flying icon, copied under this object.
    /// </summary>
    public Transform IconPrefab;
    /// <summary>
    /// The camera that shows the icons (and Target); the UI camera when null.
    /// </summary>
    public Camera Camera;
    public int MaxIcons = 12;
    /// <summary>
    /// Flight time of one icon, unless the zoom sets its own.
    /// </summary>
    public float ZoomTime = 0.6f;

    private List<Icon> icons = new List<Icon>();
    private List<Transform> pool = new List<Transform>();

    /// <summary>
    /// Where a zoom starts and how it runs. The setters change the value and return it, so they can
    /// be chained or called on a variable.
    /// </summary>
    public struct ZoomInitData
    {
        public Camera Camera;
        public Transform Source;
        /// <summary>
        /// Offset in Source's space, or a world position when Source is null.
        /// </summary>
        public Vector3 Position;
        public float Delay;
        public float Radius;
        public int Count;
        public float Duration;
        public float ZoomTime;
        public Vector3 BounceSpread;
        public Vector3 BounceOffset;
        public AudioSourceRandomizer CollectSound;
        public ResourceItem.Modifier Modifier;

        public ZoomInitData(Camera cam, Transform source, Vector3 localOffset, float delay, float radius)
        {
            Camera = cam;
            Source = source;
            Position = localOffset;
            Delay = delay;
            Radius = radius;
            Count = 0;
            Duration = 0f;
            ZoomTime = -1f;
            BounceSpread = Vector3.zero;
            BounceOffset = Vector3.zero;
            CollectSound = null;
            Modifier = null;
        }

        public ZoomInitData(Camera cam, Vector3 position, float delay)
            : this(cam, null, position, delay, 0f)
        {
        }

        public ZoomInitData SetBounce(Vector3 spread, Vector3 offset)
        {
            BounceSpread = spread;
            BounceOffset = offset;
            return this;
        }

        public ZoomInitData SetCollectSound(AudioSourceRandomizer sound)
        {
            CollectSound = sound;
            return this;
        }

        /// <summary>
        /// Times the arrivals to the modifier: from its start, over its duration.
        /// </summary>
        public ZoomInitData SetModifier(ResourceItem.Modifier modifier)
        {
            Modifier = modifier;
            return this;
        }

        /// <summary>
        /// One icon for a single unit, more for larger amounts (1.5 per power of ten).
        /// </summary>
        public ZoomInitData SetCount_Resource(ResourceSet set)
        {
            Count = GetCount(set.Amount);
            return this;
        }

        /// <summary>
        /// Icons leave after delay, spread over duration, each flying for zoomTime.
        /// </summary>
        public ZoomInitData SetTimes(float delay, float duration, float zoomTime)
        {
            Delay = delay;
            Duration = duration;
            ZoomTime = zoomTime;
            return this;
        }
    }

    private class Icon
    {
        public ZoomInitData Data;
        public Vector3 Scatter;
        public Vector3 Bounce;
        public float SpawnTime;
        public float FlightTime;
        public Transform Transform;
    }

    private static int GetCount(float amount)
    {
        return 1 + Mathf.FloorToInt(Mathf.Log10(Mathf.Max(amount, 1f)) * 1.5f);
    }

    public void AddInstance(ZoomInitData data)
    {
        float now = Time.time;
        int count = data.Count > 0 ? data.Count : data.Modifier != null ? GetCount(data.Modifier.Amount) : 1;
        count = Mathf.Clamp(count, 1, MaxIcons);
        float flight = data.ZoomTime >= 0f ? data.ZoomTime : ZoomTime;

        for (int k = 0; k < count; k++)
        {
            float f = count > 1 ? k / (float)(count - 1) : 0f;
            float spawn;
            if (data.Modifier != null)
            {
                // Arrive while the shown amount counts up, but never leave before the delay.
                float arrival = data.Modifier.StartTime + data.Modifier.Duration * f;
                spawn = Mathf.Max(arrival - flight, now + data.Delay);
            }
            else
            {
                spawn = now + data.Delay + data.Duration * f;
            }

            var bounce = new Vector3(
                data.BounceSpread.x * Random.Range(-1f, 1f),
                data.BounceSpread.y * Random.Range(-1f, 1f),
                data.BounceSpread.z * Random.Range(-1f, 1f));
            var scatter = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * data.Radius;

            icons.Add(new Icon()
            {
                Data = data,
                Scatter = scatter,
                Bounce = data.BounceOffset + bounce,
                SpawnTime = spawn,
                FlightTime = flight,
            });
        }
    }

    public void Update()
    {
        float now = Time.time;
        Vector3 target = (Target != null ? Target : transform).position;

        for (int i = 0; i < icons.Count; i++)
        {
            var icon = icons[i];
            if (now < icon.SpawnTime)
            {
                continue;
            }

            float u = icon.FlightTime > 0f ? (now - icon.SpawnTime) / icon.FlightTime : 1f;
            if (u >= 1f)
            {
                // Arrived.
                if (icon.Transform != null)
                {
                    icon.Transform.gameObject.SetActive(false);
                    pool.Add(icon.Transform);
                }
                icon.Data.CollectSound.PlayOrNull();
                icons.RemoveAt(i--);
                continue;
            }

            if (icon.Transform == null)
            {
                icon.Transform = TakeIcon();
            }
            if (icon.Transform == null)
            {
                continue;
            }

            // Start and bounce points follow the source, seen through its camera.
            Vector3 start = (icon.Data.Source != null ? icon.Data.Source.TransformPoint(icon.Data.Position) : icon.Data.Position) + icon.Scatter;
            Vector3 p0 = ToIconSpace(start, icon.Data.Camera, target);
            Vector3 p1 = ToIconSpace(start + icon.Bounce, icon.Data.Camera, target);

            // Out towards the bounce point, then curving into the target.
            float a = 1f - u;
            icon.Transform.position = a * a * p0 + 2f * a * u * p1 + u * u * target;
        }
    }

    private Transform TakeIcon()
    {
        if (pool.Count > 0)
        {
            var icon = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            if (icon != null)
            {
                icon.gameObject.SetActive(true);
                return icon;
            }
        }
        if (IconPrefab == null)
        {
            return null;
        }
        var copy = Instantiate(IconPrefab, transform);
        copy.gameObject.SetActive(true);
        return copy;
    }

    /// <summary>
    /// A point seen through camera "from" moved to where it shows through the icons' camera, at the
    /// target's depth.
    /// </summary>
    private Vector3 ToIconSpace(Vector3 point, Camera from, Vector3 target)
    {
        Camera to = Camera;
        if (to == null && Singleton<Scene>.Instance != null)
        {
            to = Singleton<Scene>.Instance.CameraManager.UICamera;
        }
        if (from == null || to == null || from == to)
        {
            return point;
        }
        Vector3 screen = from.WorldToScreenPoint(point);
        screen.z = Vector3.Dot(target - to.transform.position, to.transform.forward);
        return to.ScreenToWorldPoint(screen);
    }
}
