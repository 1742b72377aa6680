/// <summary>
/// An item of a saved list that only needs saving when it holds something (IsNotable); trailing
/// items that hold nothing are left out of the save.
/// </summary>
public interface ISerializedItemNotable
{
    bool IsNotable { get; }
}
