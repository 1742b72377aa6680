/// <summary>
/// Binds eight named dynamic-text slots to the first three game resources: their names, their
/// display amounts, and the estimated income per second and per minute. SetValues is meant to be
/// called repeatedly. The five cached floats start at -1, and on each call an amount is reformatted
/// only when UIGame.ChangedValue accepts the new value against that slot's cache. Slots whose
/// IsValid is false are skipped.
/// </summary>
public struct DT_GameResource
{
    public readonly DynamicText R0;
    public readonly DynamicText R1;
    public readonly DynamicText R2;
    public readonly DynamicText R0I;
    public readonly DynamicText R0IM;

    public readonly DynamicText R0Name;
    public readonly DynamicText R1Name;
    public readonly DynamicText R2Name;

    /// <summary>
    /// Last values passed to UIGame.ChangedValue, one per amount slot; they live in the struct, so
    /// the caller must keep the struct in a field for the caching to carry over between calls.
    /// </summary>
    private float _res0A;
    private float _res1A;
    private float _res2A;
    private float _res0I;
    private float _res0IM;

    public DT_GameResource(DynamicTextSet set)
        : this(set.GetDynamic("R0"), set.GetDynamic("R1"), set.GetDynamic("R2"), set.GetDynamic("R0I"), set.GetDynamic("R0IMin"), set.GetDynamic("R0Name"), set.GetDynamic("R1Name"), set.GetDynamic("R2Name"))
    {

    }

    public DT_GameResource(DynamicText r0, DynamicText r1, DynamicText r2, DynamicText r0I, DynamicText r0IM, DynamicText r0Name, DynamicText r1Name, DynamicText r2Name)
    {
        R0 = r0;
        R1 = r1;
        R2 = r2;
        R0I = r0I;
        R0IM = r0IM;

        R0Name = r0Name;
        R1Name = r1Name;
        R2Name = r2Name;

        // Every cache starts at -1 before any value has been seen.
        _res0A = -1f;
        _res1A = -1f;
        _res2A = -1f;
        _res0I = -1f;
        _res0IM = -1f;
    }

    /// <summary>
    /// A default-constructed struct has no set behind R0, which is how a caller can tell it still
    /// needs to build one.
    /// </summary>
    public bool IsValid { get { return R0.Set != null; } }

    public void SetValues(Game game)
    {
        if (R0Name.IsValid)
        {
            R0Name.SetValue(game.Resources[0].Name);
        }

        if (R1Name.IsValid)
        {
            R1Name.SetValue(game.Resources[1].Name);
        }

        if (R2Name.IsValid)
        {
            R2Name.SetValue(game.Resources[2].Name);
        }

        if (R0.IsValid)
        {
            float a = (float)game.Resources[0].GetDisplayAmount(true);
            if (UIGame.ChangedValue(ref _res0A, a, false))
            {
                R0.SetValue(UIGame.StringifyValue(a, false));
            }
        }
            
        if (R1.IsValid)
        {
            float a = (float)game.Resources[1].GetDisplayAmount(true);
            if (UIGame.ChangedValue(ref _res1A, a, false))
            {
                R1.SetValue(UIGame.StringifyValue(a, false));
            }
        }

        if (R2.IsValid)
        {
            float a = (float)game.Resources[2].GetDisplayAmount(true);
            if (UIGame.ChangedValue(ref _res2A, a, false))
            {
                R2.SetValue(UIGame.StringifyValue(a, false));
            }
        }

        // Income is estimated once and shared by both slots; the per-minute figure is the
        // per-second estimate times 60, so 2.5 per second shows as 150. Each slot keeps its own
        // cache.
        if (R0I.IsValid || R0IM.IsValid)
        {
            float a = game.EstimateIncomePerSecond();

            if (UIGame.ChangedValue(ref _res0I, a, true))
            {
                R0I.SetValue(UIGame.StringifyValue(a, true));
            }
            if (UIGame.ChangedValue(ref _res0IM, a * 60, true))
            {
                R0IM.SetValue(UIGame.StringifyValue(a * 60, true));
            }
        }
    }
}
