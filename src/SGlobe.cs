/*
 * A Stage that borrows a mech and strip generators from a separately loaded scene and drives the
 * towers standing on its globe. Each frame Update gives every tower a wobble, a push from nearby
 * explosions and pairwise spacing forces. It then yaws the tower by the sideways part of that
 * push, moves it along its forward X, and settles undragged towers onto the sphere surface inside
 * the placement area. LateUpdate colours the sky by level, scrolls the terrain and asks the strip
 * generators to fill the visible arc. Explosions are destroyed after 1.9 seconds or when the stage
 * is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class SGlobe : Stage
{
    public Transform Terrain;
    public MechLogic Mech;
    public SGStripGen[] Strips;
    public Transform ExplosionPrefab;
    public Transform[] ExplosionPoints;
    public BulletDecal MissileDecal;
    public float TerrainScrollRate = -50f;
    public AudioSourceRandomizer Sound_Explosion;
    public Gradient SkyGradient;
    public float Radius = 10f;
    public string[] NameOverrides;
    public const float DropDuration = 0.3f;

    private List<MechLogic.ItemInstance> explosions = new List<MechLogic.ItemInstance>();

    public void Awake()
    {
        ExplosionPrefab.gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        for(int i = 0; i < explosions.Count; i++)
        {
            var e = explosions[i];
            GameObject.Destroy(e.Transform.gameObject);
            // The i-- keeps the scan aligned after each removal, so the loop empties the list.
            explosions.RemoveAt(i--);
        }
    }

    public override bool TryLoad()
    {
        SR_OrcMech.Require();
        if(Mech == null) { return false; }

        return base.TryLoad();
    }

    public override void NotifyActivation(bool active)
    {
        SR_OrcMech.Require();
        if(active && NameOverrides.Length > 0)
        {
            // The prestige count picks the name and is clamped; for example, 5 prestiges with 3
            // overrides uses the last one.
            int i = Mathf.Clamp(Game.Stats.PrestigeCount, 0, NameOverrides.Length - 1);
            name = NameOverrides[i];
        }

        base.NotifyActivation(active);
    }

    private void TryGetObjects()
    {
        SR_OrcMech.Require();
        var mechScene = SR_OrcMech.GetInstance();

        if(mechScene != null)
        {
            Mech = mechScene.Mech;
            Mech.transform.SetParent(transform, false);
            Mech.Globe = this;

            Strips = mechScene.Strips;

            for(int i = 0; i < Strips.Length; i++) { Strips[i].transform.SetParent(Terrain, false); }
        }
    }

    public void Update()
    {
        if(Mech == null) { TryGetObjects(); }

        for(int i = 0; i < Towers.Count; i++)
        {
            var a = Towers[i];
            Vector3 repulsor = Vector3.zero;
            Vector3 repulse = Vector3.zero;

            // A per-tower sine wobble with frequency 1 + i/10 and phase -1.9i, so the towers sway
            // out of step.
            repulse.x += Mathf.Sin(Time.time * (i / 10f + 1f) - i * 1.9f) * 0.05f;
            // Only the sideways x of the explosion push is kept.
            repulse += Vector3.Scale(new Vector3(0.2f, 0f, 0f), GetExplosionForceAt(a.transform.position));

            for(int j = 0; j < Towers.Count; j++)
            {
                var b = Towers[j];
                if(b == a) { continue; }

                // This scaling makes x gaps count double and y gaps barely count when spacing
                // towers.
                var diff = Vector3.Scale(a.transform.position - b.transform.position, new Vector3(2f, 0.2f, 1f));
                float d = diff.sqrMagnitude;

                if(d > 0f)
                {
                    float m = Mathf.Sqrt(d);

                    // Towers closer than 1 are pushed apart directly, without dt.
                    if(d < 1.0f) { repulsor += diff.normalized * (1.0f - diff.magnitude) * 0.5f; }

                    float c0 = 1f + m * 3f;
                    float c1 = d + 1f;
                    float c2 = m + 1f;
                    // Strength is positive up to m = 3 and slightly negative past it. Example: m =
                    // 1 gives (4/2 - 1)/2 × 0.1 = 0.05, m = 3 gives 0, and m = 4 gives about
                    // -0.0047.
                    float strength = (c0 / c1 - 1f) / c2 * 0.1f;

                    repulse += diff / m * strength;
                }
            }

            float dt = Mathf.Clamp01(Time.deltaTime * 5);

            if(a.Animator != null && a.Animator.isActiveAndEnabled) { a.Animator.SetFloat("Steer", repulse.x * 3); }

            // The x of repulse is not applied here; instead it turns the tower through the yaw and
            // the Steer value.
            a.transform.position = a.transform.position + repulsor + Vector3.Scale(repulse, new Vector3(0, 1, 1)) * dt;

            Vector3 normal = SphereCollider != null ? a.transform.position - SphereCollider.transform.position : Vector3.up;
            // Points up along the sphere normal with forward perpendicular to the X axis, giving
            // the base frame the yaw is blended in.
            Quaternion landedRot = Quaternion.LookRotation(Vector3.Cross(Vector3.right, normal), normal);
            // Blends the current rotation, expressed relative to landedRot, toward a yaw of
            // repulse.x × 70 degrees.
            Quaternion targetRot = landedRot * Quaternion.Lerp(Quaternion.Inverse(landedRot) * a.transform.localRotation, Quaternion.AngleAxis(repulse.x * 70f, Vector3.up), Time.deltaTime * 10);
            a.transform.localRotation = targetRot;
            // Moves only along the x of the new forward, so sideways travel follows the turn.
            a.transform.position = a.transform.position + Vector3.Scale(a.transform.forward, new Vector3(1, 0, 0)) * dt;

            Transform tw = a.transform;
            if(!a.IsDragging)
            {
                Vector3 lpos = tw.localPosition;

                if(SphereCollider != null)
                {
                    Vector3 wpos = GetPositionAtSurface(tw.position);
                    // Projects onto the sphere; without a sphere, the tower drops to local y = 0.
                    lpos = tw.parent.InverseTransformPoint(wpos);
                }
                else
                {
                    lpos.y = 0;
                }

                if(ValidPlacementArea != null)
                {
                    Vector3 wpos = tw.parent.TransformPoint(lpos);
                    wpos = RestrictToArea(wpos);
                    lpos = tw.parent.InverseTransformPoint(wpos);
                }

                // Eases toward the target over DropDuration after release.
                float t = Easing.StatefulPowerIn(a.TimeSinceDragging, Time.deltaTime, DropDuration);
                tw.localPosition = Vector3.Lerp(tw.localPosition, lpos, t);

                if(a.TimeSinceDragging >= 0.20000002f && a.Animator != null && a.Animator.isActiveAndEnabled)
                {
                    AnimatorStateInfo info = a.Animator.GetCurrentAnimatorStateInfo(0);
                    // Once the tower has been released long enough, lift and drop animations cut
                    // to the landing hit.
                    if(info.IsName("Lift") || info.IsName("Drop")) { a.Animator.Play("DropHit"); }
                }
            }
        }

        for(int i = 0; i < explosions.Count; i++)
        {
            var e = explosions[i];
            float life = Time.time - e.CreateTime;
            if(life > 1.9f) { GameObject.Destroy(e.Transform.gameObject); explosions.RemoveAt(i--); }
        }
    }

    public void LateUpdate()
    {
        if(Mech == null) { TryGetObjects(); }

        var game = Singleton<Game>.Instance;
        var lstats = game.ComputeLevelStats(2f);

        // The sky runs from level 13 to 20: LevelF 16.5 gives z = 3.5 and a gradient position of
        // 0.5.
        float z = lstats.LevelF - 13f;
        SetClearColour(SkyGradient.Evaluate(Mathf.Clamp01(z / 7f)));
        if(Mech != null) { Mech.SetLevelF(z); }

        if(Terrain != null)
        {
            // Rotates TerrainScrollRate degrees per second around X.
            Terrain.localRotation *= Quaternion.AngleAxis(Time.deltaTime * TerrainScrollRate, Vector3.right);

            var ang = SGStripGen.GetAngle(Terrain.localRotation);
            // The strip generators receive the negated terrain angle.
            RequireStrips(-ang);
        }
    }

    public Vector3 GetExplosionForceAt(Vector3 position, float range = 2f)
    {
        Vector3 result = Vector3.zero;

        for(int j = 0; j < explosions.Count; j++)
        {
            var e = explosions[j];
            var diff = position - e.Transform.position;
            var distSq = diff.sqrMagnitude;
            // The radius shrinks from range to 0 over 1.5 s. Example: range 2 at age 0.75 gives
            // radius 1, and a point 0.5 away gets force 1 - 0.25 = 0.75 along diff.
            var radius = range * Mathf.InverseLerp(1.5f, 0f, Time.time - e.CreateTime);

            if(distSq > radius * radius) { continue; }
            result += (1.0f - distSq / radius / radius) * diff.normalized;
        }

        return result;
    }

    public void CreateExplosion(Vector3 position, Quaternion rotation)
    {
        // Parented to Terrain so it scrolls with the ground.
        var explosion = UnityExt.Instantiate(ExplosionPrefab, Terrain);
        explosion.transform.position = position;
        explosion.transform.rotation = rotation;

        explosions.Add(new MechLogic.ItemInstance()
        {
            Transform = explosion,
            CreateTime = Time.time
        });

        Sound_Explosion.PlayOrNull();
        if(MissileDecal != null)
        {
            // The decal position is given in the decal's local space.
            MissileDecal.AddItem(MissileDecal.transform.InverseTransformPoint(position));
        }

        Singleton<Scene>.Instance.CameraManager.Shake(0.03f, 0.2f);
    }

    public Vector3 GetPositionAtSurface(Vector3 pos, int height = 0)
    {
        pos = SphereCollider.transform.InverseTransformPoint(pos);
        // Scales in the collider's local space, so radius and height are in local units.
        pos = pos.normalized * (SphereCollider.radius + height);
        pos = SphereCollider.transform.TransformPoint(pos);
        return pos;
    }

    public Vector3 RestrictToArea(Vector3 wpos)
    {
        if(ValidPlacementArea == null) { return wpos; }

        var lpos = ValidPlacementArea.transform.InverseTransformPoint(wpos);
        // Clamps into the placement area's local unit cube, ±0.5 on each axis.
        lpos.x = Mathf.Clamp(lpos.x, -0.5f, 0.5f);
        lpos.y = Mathf.Clamp(lpos.y, -0.5f, 0.5f);
        lpos.z = Mathf.Clamp(lpos.z, -0.5f, 0.5f);

        return ValidPlacementArea.transform.TransformPoint(lpos);
    }

    private void RequireStrips(float ang)
    {
        for(int i = 0; i < Strips.Length; i++)
        {
            Strips[i].RequireStrips(ang);
        }
    }
}
