/*
 * A Stage that borrows its castle and mech objects from a separately loaded castle scene,
 * reparenting them on the first frame they exist. The dragon is shown only while the castle
 * reports hatched, and NotifyHatch fires only once QueueAnimation has set isAnimating.
 * QueueAnimation also holds a Scene.Busy, which is disposed on deactivation or once the stage has
 * been active for over 3 seconds.
 */
using UnityEngine;

public class SCastle : Stage
{
    public float AttackInterval = 3f;
    public ECastle Castle;
    public EDragon Dragon;
    public Transform NonGlobe;

    public ResourceSet IncomePerAttackLevel = new ResourceSet(Currency.Standard, 1.284e6f);

    private Scene.Busy animBusy = new Scene.Busy(-1);
    private bool isAnimating;

    public bool IsAnimationWaiting              { get { return animBusy.IsValid; } }
    public int Level                            { get { return Game.Stats.CastleLevel; } }

    public ResourceSet GetIncomePerAttack()
    {
        // Scales linearly with level: castle level 3 yields 3 × 1.284e6 = 3.852e6.
        return IncomePerAttackLevel * Level;
    }

    public void Awake()
    {
        Dragon.gameObject.SetActive(false);
    }

    public override bool TryLoad()
    {
        SR_S4_Castle.Require();
        // Loading fails until the castle scene root exists.
        if(Singleton<SceneRoot<SR_S4_Castle>>.Instance == null) { return false; }

        return base.TryLoad();
    }

    public override void NotifyActivation(bool active)
    {
        SR_S4_Castle.Require();
        base.NotifyActivation(active);

        if(!active) { animBusy.Dispose(); isAnimating = false; }
    }

    private void TryGetObjects()
    {
        SR_S4_Castle.Require();
        var castleScene = SR_S4_Castle.GetInstance();

        if(castleScene != null)
        {
            Castle = castleScene.Castle;
            Castle.transform.SetParent(transform, false);
            Castle.Initialise(this);

            castleScene.MechTransform.SetParent(NonGlobe, false);
        }
    }

    public void Update()
    {
        // Retried every frame until the castle scene supplies its objects.
        if(Castle == null) { TryGetObjects(); }
        if(TimeSinceActivation > 3) { animBusy.Dispose(); }
    }

    public void LateUpdate()
    {
        if(Castle != null)
        {
            bool hatched = Castle.Hatched;
            // Acts only on a change, so activation and NotifyHatch happen once per hatch.
            if(hatched != Dragon.gameObject.activeSelf)
            {
                Dragon.gameObject.SetActive(hatched);
                if(hatched && isAnimating) { Dragon.NotifyHatch(); }
            }
        }
    }

    public void QueueAnimation()
    {
        animBusy = new Scene.Busy(Scene.BusyId_Castle);
        isAnimating = true;
    }
}
