/// <summary>
/// A number shown through a DynamicText, rewritten only when it changes. The default value is not
/// valid.
/// </summary>
public struct DT_Float
{
    public readonly DynamicText Text;

    private float value;

    public DT_Float(DynamicText text)
    {
        Text = text;
        // NaN differs from every number, so the first Set always writes.
        value = float.NaN;
    }

    public bool IsValid { get { return Text.IsValid; } }

    public void Set(float value)
    {
        if (value == this.value)
            return;

        this.value = value;
        Text.SetValue(value.ToString());
    }
}
