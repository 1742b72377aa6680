/*
 * Plays the animation that turns two old towers into one new tower, or removes them when there is
 * no new tower. Initialise starts the clock and deregisters the old towers. LateUpdate then steps
 * a stage counter from -1 to 2, and Update ends the whole effect half a second after the merge
 * duration. GenerateTracks pairs the old towers' fragment locations with the new tower's, and
 * pooled TowerFragment objects fly along those pairs while the real towers are hidden. Nested
 * merges share one fragment pool through ParentMerge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Anim_Merge : MonoBehaviour
{
    /// <summary>
    /// Plays Particles at the front tower's pivot on the frame in which TimeSinceMerge passes Time.
    /// </summary>
    [Serializable]
    public struct ParticlesAtTimeData
    {
        public float Time;
        public ParticleSystem Particles;
    }

    /// <summary>
    /// Stays negative until Initialise; Update uses this to switch off a merge that was never
    /// started.
    /// </summary>
    [NonSerialized]
    private float mergeTime = -1;

    /// <summary>
    /// When set, fragments are taken from and returned to that merge's pool instead of this one's.
    /// </summary>
    [NonSerialized]
    public Anim_Merge ParentMerge;

    /// <summary>
    /// Templates for fragment visuals, found by object name in GetFragmentVisuals; Awake hides them
    /// and they serve as prefabs.
    /// </summary>
    public List<TowerFragment> Fragments;
    public SpriteRenderer GlowRenderer;
    public Gradient GlowOverTime;
    public ParticlesAtTimeData[] Particles;
    public AudioSourceRandomizer Sound_Begin;
    public AudioSourceRandomizer Sound_Complete;

    [NonSerialized]
    public ETower NewTower;

    [NonSerialized]
    public ETower OTower1;

    [NonSerialized]
    public ETower OTower2;

    /// <summary>
    /// -1 until tracks are built, 0 while the old towers ease together, 1 while fragments fly, and
    /// 2 for the closing wobble.
    /// </summary>
    private int stage = -1;

    private List<TowerFragment> fragmentPool = new List<TowerFragment>();


    /// <summary>
    /// True when there is no new tower or it is in a different container from the first old tower.
    /// Fragments then rise and fall in two phases instead of flying across.
    /// </summary>
    [NonSerialized]
    private bool isDifStage;

    [NonSerialized]
    private Track[] tracks;

    public float TimeSinceMerge => Time.time - mergeTime;

    public void Awake()
    {
        for (int i = 0; i < Fragments.Count; i++)
            Fragments[i].gameObject.SetActive(false);
    }

    public void Initialise(ETower newTower, ETower oTower1, ETower oTower2)
    {
        NewTower = newTower;
        OTower1 = oTower1;
        OTower2 = oTower2;

        OTower1.Deregister();
        OTower2.Deregister();
        mergeTime = Time.time;
        isDifStage = NewTower == null || NewTower.Container != OTower1.Container;

        Singleton<Scene>.Instance.TimeQuality.Require(Scene.TQ_TowerMerge, 0.0f);

        Sound_Begin.PlayOrNull();
    }

    private void SetVisibility(ETower tower, bool enableBase, bool enablePivot)
    {
        if (tower.Base != null)
            tower.Base.gameObject.SetActive(enableBase);
        if (tower.Pivot != null)
            tower.SetVisible(enablePivot);
    }

    private int GetOldFragmentCount() =>
        OTower1.GetFragmentLocationsCount()
            + OTower2.GetFragmentLocationsCount();

    /// <summary>
    /// Old ids run through OTower1's locations first and continue into OTower2's: if OTower1 has 4
    /// locations, id 5 is OTower2's location 1.
    /// </summary>
    private TowerFragmentData.FragmentLocation GetOldFragmentById(int id)
    {
        int count = OTower1.GetFragmentLocationsCount();
        return id < count
            ? OTower1.GetFragmentLocation(id)
            : OTower2.GetFragmentLocation(id - count);
    }

    /// <summary>
    /// With no new tower this is zero, so every track carries only an old fragment.
    /// </summary>
    private int GetNewFragmentCount() =>
        NewTower == null ? 0 : NewTower.GetFragmentLocationsCount();

    private TowerFragmentData.FragmentLocation GetNewFragmentById(int id) =>
        NewTower.GetFragmentLocation(id);

    /// <summary>
    /// Returns each track's fragment to the pool, restores the new tower's visibility and pivot
    /// scale, and destroys the old towers.
    /// </summary>
    public void OnDestroy()
    {
        if (tracks != null)
            for (int i = 0; i < tracks.Length; i++)
                if (tracks[i].Fragment != null)
                    ReturnFragment(tracks[i].Fragment);

        if (NewTower != null && NewTower.Pivot != null && NewTower.enabled)
        {
            NewTower.SetVisible(true);
            NewTower.Pivot.localScale = NewTower.Pivot_LScale;
        }
        if (OTower1 != null)
            OTower1.Destroy();
        if (OTower2 != null)
            OTower2.Destroy();
    }

    private void EndAnimation()
    {
        if (OTower1 != null)
            OTower1.Destroy();
        if (OTower2 != null)
            OTower2.Destroy();
        Destroy(gameObject);
    }

    public void Update()
    {
        // Time.time is never negative, so a negative mergeTime means Initialise has not run.
        if (mergeTime < 0)
        {
            gameObject.SetActive(false);
            return;
        }

        // Merge duration is 1.1 s across containers, 0.5 s when fragments fly and 0.3 s otherwise;
        // LateUpdate computes the same value.
        float mergeDur = isDifStage
            ? 1.1f
            : HasTracks()
                ? 0.50f
                : 0.30f;

        // Ending half a second after the merge duration leaves time for the stage 2 wobble.
        if (TimeSinceMerge > mergeDur + 0.5f)
        {
            EndAnimation();
            return;
        }
    }

    public void LateUpdate()
    {
        float mergeDur = isDifStage
            ? 1.1f
            : HasTracks()
                ? 0.50f
                : 0.30f;

        // Time.time does not change within a frame, so tracks are built on the first frame after
        // Initialise. The stage checks run one after another in the same call, so a stage that has
        // just been entered acts at once.
        if (stage == -1 && TimeSinceMerge > 0)
            PrepareTracks();

        if (stage == 0)
            EasePositions();

        if (stage == 1)
            FuseBegin(mergeDur);

        if (stage == 2)
            FuseEndScale(mergeDur);

        // The first old tower is the focus for the first half of the merge and the new tower after
        // that; the fallbacks cover either one being missing.
        ETower frontTower = TimeSinceMerge < mergeDur / 2 || NewTower == null
            ? OTower1
            : NewTower;

        if (frontTower == null)
            frontTower = OTower1;
        if (frontTower == null)
            frontTower = NewTower;

        bool frontTowerExists =
            frontTower != null && frontTower.Stage.isActiveAndEnabled;


        if (tracks != null)
        {
            int oldCount1 = OTower1.GetFragmentLocationsCount();

            float t = TimeSinceMerge;

            for (int i = 0; i < tracks.Length; i++)
            {
                int j = i / tracks.Length;
                Track trd = tracks[i];

                // Progress is the share of the duration that has elapsed, clamped to 0..1: i /
                // tracks.Length is 0 for each i here, so with mergeDur 0.5 and t 0.25 progress is
                // 0.5.
                float progress = Mathf.InverseLerp(0.0f, mergeDur - 0.1f*j, t);
                TowerFragment ft = trd.Fragment;

                TowerFragmentData.FragmentLocation xf;
                // A fragment starts from its old location when it has one, otherwise from its new
                // location.
                if (trd.OldFragment >= 0)
                {
                    int ofid = trd.OldFragment;
                    xf = ofid < oldCount1
                        ? OTower1.GetFragmentLocation(ofid)
                        : OTower2.GetFragmentLocation(ofid - oldCount1);
                }
                else
                    xf = NewTower.GetFragmentLocation(trd.NewFragment);

                // Fragments hide once the merge time passes, when the front tower's stage is
                // inactive, or when the location has no name (its track has no fragment).
                bool vis = TimeSinceMerge < mergeDur && frontTowerExists && xf.Name != null;

                // ft is null only when the location has no name, and such a track is never
                // visible, so the code after continue always has a fragment.
                if (ft != null)
                    ft.gameObject.SetActive(vis);
                if (!vis)
                    continue;

                Vector3 xp = xf.Position;
                Quaternion xr = xf.Rotation;
                Vector3 xs = xf.Scale;
                // Scatter that differs per track: x is ±2 by parity, y is 0.5, 0.8 or 1.1, and z
                // runs from -1.25 to 0.75; track 3 gets (2, 0.5, 0.25).
                Vector3 offset = new Vector3((i % 2 * 2 - 1) * 2.0f, i % 3 * 0.3f + 0.5f, (i % 5 - 2.5f) * 0.5f);

                if (isDifStage)
                {
                    // Across containers the animation splits at 0.5 s. First the old fragment
                    // rises 3 units, spins 270 degrees and shrinks to nothing; then the new
                    // fragment plays that motion in reverse, because the second InverseLerp runs
                    // from mergeDur down to half of it. With mergeDur 1.1, t = 0.825 gives
                    // progress 0.5 on the way back.
                    bool isFirstPhase = t < 0.5f;
                    progress = isFirstPhase
                        ? Mathf.InverseLerp(0.0f, mergeDur * (0.5f - 0.3f * j), t)
                        : Mathf.InverseLerp(mergeDur, mergeDur * (0.5f + 0.3f * j), t);

                    TowerFragmentData.FragmentLocation newFragment = (trd.NewFragment >= 0)
                        ? NewTower.GetFragmentLocation(trd.NewFragment)
                        : xf;

                    TowerFragmentData.FragmentLocation xf2 =
                        isFirstPhase ? xf : newFragment;
                    bool hasF2 =
                        isFirstPhase ? trd.OldFragment >= 0 : trd.NewFragment >= 0;

                    // p eases the motion quadratically; a side with no fragment stays at zero
                    // scale for its phase.
                    float p = progress * progress;
                    if (hasF2)
                    {
                        xp = xf2.Position;
                        xp += progress * offset * 0.5f
                            + p * Vector3.up * 3f;
                        xr = Quaternion.AngleAxis(270f * p, Vector3.up)
                            * Quaternion.Lerp(xr, newFragment.Rotation, p);
                        xs *= 1-p;
                    }
                    else
                        xs = Vector3.zero;
                }
                else if (trd.OldFragment == -1)
                {
                    // A fragment found only on the new tower flies in from its offset while its
                    // spin slows to rest, and grows from nothing once progress passes 0.3.
                    float dt = 1 - progress;
                    xp += dt * offset;
                    xr *= Quaternion.AngleAxis(360 * dt * dt, Vector3.up);
                    xs *= Easing.PowerOut(0, 1, 2, Mathf.InverseLerp(0.3f, 1.0f, progress));
                }
                else if (trd.NewFragment == -1)
                {
                    // A fragment with no new counterpart flies out along its offset, spinning
                    // faster, and has shrunk to nothing by progress 0.7.
                    xp += progress * offset;
                    xr *= Quaternion.AngleAxis(360 * progress * progress, Vector3.up);
                    xs *= Easing.PowerIn(1, 0, 2, Mathf.InverseLerp(0, 0.7f, progress));
                }
                else
                {
                    TowerFragmentData.FragmentLocation xf2 =
                        NewTower.GetFragmentLocation(trd.NewFragment);

                    // Paired fragments move from the old location to the new on an eased curve,
                    // with a sideways arc that peaks at a quarter of the offset when progress is
                    // 0.5.
                    bool done = progress > 0.5f;
                    float p = Easing.PowerInOut(0, 1, 2, progress);
                    xp = Vector3.Lerp(xp, xf2.Position, p);
                    xp += progress * (1-progress) * offset;
                    // The spin is 180·p degrees before halfway and 180·(p - 1) after, so it is
                    // zero on arrival; the 180-degree jump between the two falls on the frame
                    // where the visuals swap.
                    xr = Quaternion.AngleAxis(180 * (done ? p - 1.0f : p), Vector3.up)
                        * Quaternion.Lerp(xr, xf2.Rotation, p);
                    // Scale bulges by up to half at the midpoint: p(1 - p) / 0.25 is 1 at p = 0.5,
                    // which gives a factor of 1.5.
                    xs = Vector3.Lerp(xs, xf2.Scale, p) * (1.0f + 0.5f * p * (1-p) / 0.25f);

                    var newVisuals = GetFragmentVisuals(GetNewFragmentById(trd.NewFragment).Name);
                    if (newVisuals != null)
                    {
                        // Before halfway the blended size is divided by the pooled fragment's
                        // size, and after it by the new visuals' size, once those visuals are
                        // cloned on. The factor is therefore 1 at both ends of the flight.
                        xs = Vector3.Scale(xs, Vector3.Lerp(ft.Size, newVisuals.Size, p).Divide(done ? newVisuals.Size : ft.Size));
                        if (done)
                            ft.CloneVisuals(newVisuals);
                    }
                }

                ft.transform.position = xp;
                ft.transform.rotation = xr;
                ft.transform.localScale = xs;
            }
        }

        Transform frontPivot = frontTower == null
            ? null
            : frontTower.Pivot != null
                ? frontTower.Pivot
                : frontTower.transform;

        if (frontPivot != null)
        {
            if (GlowRenderer != null)
            {
                GlowRenderer.color = GlowOverTime.Evaluate(TimeSinceMerge);
                if (GlowRenderer.color.a > 0.0f)
                {
                    GlowRenderer.gameObject.SetActive(true);
                    GlowRenderer.transform.position = frontPivot.position;
                }
                else
                    GlowRenderer.gameObject.SetActive(false);
            }

            // A particle event fires when its Time lies in the window from just before the
            // previous frame's time up to now.
            float t0 = TimeSinceMerge - Time.deltaTime - 0.001f;
            float t1 = TimeSinceMerge;
            for (int i = 0; i < Particles.Length; i++)
            {
                ParticlesAtTimeData p = Particles[i];
                if (t0 < p.Time && p.Time <= t1)
                {
                    ParticleSystem system = p.Particles;
                    system.transform.position = frontPivot.position;
                    system.Play();
                }
            }
        }

        // Old shadows fade from full at 0.1 s to none at 0.4 s (half at 0.25 s); the new tower's
        // shadow fades in over the last 0.3 s of the merge duration.
        SetShadowOpacity(OTower1, Mathf.InverseLerp(0.4f, 0.1f, TimeSinceMerge));
        SetShadowOpacity(OTower2, Mathf.InverseLerp(0.4f, 0.1f, TimeSinceMerge));
        SetShadowOpacity(NewTower, Mathf.InverseLerp(mergeDur - 0.3f, mergeDur, TimeSinceMerge));
    }

    /// <summary>
    /// Hides the new tower. The old towers keep their bases, and keep their pivots only when no
    /// fragments fly in their place.
    /// </summary>
    private void PrepareTracks()
    {
        tracks = GenerateTracks();
        if (NewTower != null && NewTower.enabled)
            SetVisibility(NewTower, false, false);
        SetVisibility(OTower1, true, !HasTracks());
        SetVisibility(OTower2, true, !HasTracks());
        stage++;
    }

    /// <summary>
    /// For 0.3 s the old towers slide toward the new tower; this is skipped across containers,
    /// where NewTower may be null. Then the new tower's base appears and the old towers are hidden.
    /// </summary>
    private void EasePositions()
    {
        if (!isDifStage)
        {
            EaseToward(OTower1, NewTower);
            EaseToward(OTower2, NewTower);
        }
        if (TimeSinceMerge > 0.3f)
        {
            if (NewTower != null && NewTower.enabled)
                SetVisibility(NewTower, true, !HasTracks());
            SetVisibility(OTower1, false, false);
            SetVisibility(OTower2, false, false);
            stage++;
        }
    }

    /// <summary>
    /// Stage 1 ends at the merge duration, when the new tower is shown in full and the completion
    /// sound plays.
    /// </summary>
    private void FuseBegin(float mergeDur)
    {
        if (TimeSinceMerge > mergeDur)
        {
            if (NewTower != null && NewTower.enabled)
                SetVisibility(NewTower, true, true);
            SetVisibility(OTower1, false, false);
            SetVisibility(OTower2, false, false);
            stage++;

            Sound_Complete.PlayOrNull();
        }
    }

    /// <summary>
    /// Wobble of 1 + 0.2·sin(40s)·0.005^s, where s is the time past the merge duration; by s = 0.5,
    /// when Update ends the effect, the envelope has shrunk to about 0.07 of its start.
    /// </summary>
    private void FuseEndScale(float mergeDur)
    {
        if (NewTower != null)
        {
            float scaleEaseT = TimeSinceMerge - mergeDur;
            NewTower.transform.localScale =
                Vector3.one
                * (1.0f + 0.2f
                    * Mathf.Sin(scaleEaseT * 40f)
                    * Mathf.Pow(0.005f, scaleEaseT));
        }
    }

    private void SetShadowOpacity(ETower tower, float opac)
    {
        if (tower == null)
            return;
        for (int i = 0; i < tower.Shadows.Length; i++)
            tower.Shadows[i].SetAlpha(opac);
    }

    private bool HasTracks() =>
        tracks != null && tracks.Length > 0;

    /// <summary>
    /// Builds max(old, new) tracks and binds track i to new location i. A greedy pass then, once
    /// per old location, joins the unmatched old location and free track with the lowest score. The
    /// score is the squared distance, plus 100 minus 3 per shared leading character when names
    /// differ (94 for two shared characters). A track with no new location scores 10000 plus a
    /// random amount up to 1.
    /// </summary>
    public Track[] GenerateTracks()
    {
        int oldCount = GetOldFragmentCount();
        int newCount = GetNewFragmentCount();
        Track[] tracks = new Track[Mathf.Max(newCount, oldCount)];

        for (int i = 0; i < tracks.Length; i++)
        {
            tracks[i] = new Track()
            {
                OldFragment = -1,
                NewFragment = i < newCount ? i : -1,
                Fragment = null,
            };
        }

        TowerFragmentData.FragmentLocation[] oldData
            = new TowerFragmentData.FragmentLocation[oldCount];
        TowerFragmentData.FragmentLocation[] newData
            = new TowerFragmentData.FragmentLocation[newCount];

        for (int i = 0; i < oldCount; i++)
            oldData[i] = GetOldFragmentById(i);
        for (int i = 0; i < newCount; i++)
            newData[i] = GetNewFragmentById(i);

        int[] oldMatches = new int[oldCount];
        List<int> freeTracks = new List<int>();

        for (int i = 0; i < oldCount; i++)
            oldMatches[i] = -1;
        for (int i = 0; i < tracks.Length; i++)
            freeTracks.Add(i);

        for (int k = 0; k < oldCount; k++)
        {
            float matchScore = 0;
            int oldBest = -1;
            int newBest = -1;

            for (int i = 0; i < oldCount; i++)
            {
                TowerFragmentData.FragmentLocation fi = oldData[i];
                if (oldMatches[i] != -1)
                    continue;

                float score = float.MaxValue;
                int bestTrack = -1;
                int candidateCount = freeTracks.Count == 0 ? tracks.Length : freeTracks.Count;
                for (int m = 0; m < candidateCount; m++)
                {
                    int j = freeTracks.Count == 0 ? m : freeTracks[m];

                    float delta = 10000;
                    if (tracks[j].NewFragment >= 0)
                    {
                        TowerFragmentData.FragmentLocation fj = newData[tracks[j].NewFragment];
                        delta = (fi.Position - fj.Position).sqrMagnitude;
                        if (fi.Name != fj.Name)
                        {
                            int commonLength = Math.Min(fi.Name?.Length ?? 0, fj.Name?.Length ?? 0);
                            int sameLetters = 0;
                            for (; sameLetters < commonLength; sameLetters++)
                                if (fi.Name[sameLetters] != fj.Name[sameLetters])
                                    break;
                            delta += 100 - sameLetters*3;
                        }
                    }
                    else
                        delta += UnityEngine.Random.value;
                    
                    if (delta < score)
                    {
                        score = delta;
                        bestTrack = j;
                    }
                }

                // The first candidate is always taken and only a strictly lower score replaces it,
                // so a tie keeps the earlier old location.
                if (newBest == -1 || score < matchScore)
                {
                    matchScore = score;
                    oldBest = i;
                    newBest = bestTrack;
                }
            }

            if (newBest == -1)
                break;
            oldMatches[oldBest] = newBest;
            tracks[newBest].OldFragment = oldBest;
            freeTracks.Remove(newBest);
        }


        // Each named track gets a pooled fragment wearing the template whose object name matches,
        // or a random template when none matches; unnamed tracks stay without one.
        for (int i = 0; i < tracks.Length; i++)
        {
            string name = tracks[i].OldFragment >= 0
                ? GetOldFragmentById(tracks[i].OldFragment).Name
                : GetNewFragmentById(tracks[i].NewFragment).Name;

            if (name == null)
                continue;

            TowerFragment prefab = GetFragmentVisuals(name);
            if (prefab == null)
                prefab = Fragments[UnityEngine.Random.Range(0, Fragments.Count)];
            tracks[i].Fragment = RequireFragment(prefab);
        }

        return tracks;
    }

    /// <summary>
    /// A returned fragment is reparented under the pool's owner, the root of the ParentMerge chain.
    /// </summary>
    private void ReturnFragment(TowerFragment fragment)
    {
        if (ParentMerge != null)
        {
            ParentMerge.ReturnFragment(fragment);
            return;
        }

        fragmentPool.Add(fragment);
        fragment.transform.SetParent(transform, false);
    }

    /// <summary>
    /// Reuses the last pooled fragment, restyled with the prefab's visuals, and instantiates under
    /// this object only when the pool is empty; a fragment from a parent's pool is moved under this
    /// merge.
    /// </summary>
    private TowerFragment RequireFragment(TowerFragment fragPrefab)
    {
        if (ParentMerge != null)
        {
            TowerFragment other = ParentMerge.RequireFragment(fragPrefab);
            other.transform.SetParent(transform, false);
            return other;
        }

        if (fragmentPool.Count > 0)
        {
            TowerFragment f = fragmentPool[fragmentPool.Count-1];
            fragmentPool.RemoveAt(fragmentPool.Count-1);
            f.CloneVisuals(fragPrefab);
            return f;
        }

        return fragPrefab != null
            ? fragPrefab.Instantiate<TowerFragment>(transform, false, true)
            : fragPrefab.Instantiate<TowerFragment>(transform, false, true);
    }

    /// <summary>
    /// Lerps the tower toward the target by a factor from Easing.StatefulPowerIn over the given
    /// duration; it is called only when a new tower exists.
    /// </summary>
    private void EaseToward(ETower tower, ETower target,float delay = 0.0f, float duration = 0.3f)
    {
        if (tower == null)
            return;
        tower.transform.position = Vector3.Lerp(
            tower.transform.position,
            target.transform.position,
            Easing.StatefulPowerIn(TimeSinceMerge - delay, Time.deltaTime, duration, 2.0f)
        );
    }



    /// <summary>
    /// Linear search by GameObject name that returns null when no template matches.
    /// </summary>
    public TowerFragment GetFragmentVisuals(string name)
    {
        for (int i = 0; i < Fragments.Count; i++)
        {
            TowerFragment frag = Fragments[i];
            if (frag.name == name)
                return frag;
        }
        return null;
    }

    /// <summary>
    /// OldFragment uses the combined id of GetOldFragmentById; either index is -1 when that side
    /// has no location.
    /// </summary>
    public struct Track
    {
        public int NewFragment;
        public int OldFragment;
        public bool Switched;
        public TowerFragment Fragment;
    }
}
