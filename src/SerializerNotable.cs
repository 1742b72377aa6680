using System;

/// <summary>
/// Saves a list of items up to its last notable one: writing stores that count, reading gives
/// the stored count. Get returns the item at an index, or null when the list is shorter.
/// </summary>
public struct SerializerNotable<T> : IDisposable where T : class, ISerializedItemNotable
{
    private readonly T[] items;
    private readonly int count;

    public int Count { get { return count; } }

    public SerializerNotable(Serializer serializer, T[] items)
    {
        this.items = items;
        ushort stored = 0;
        if (serializer.IsWriting && items != null)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null && items[i].IsNotable)
                    stored = (ushort)(i + 1);
            }
        }
        serializer.Serialize(ref stored);
        count = stored;
    }

    public T Get(int i)
    {
        return items != null && i < items.Length ? items[i] : null;
    }

    public void Dispose()
    {
    }
}
