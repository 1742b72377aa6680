using System.Collections.Generic;

/// <summary>
/// Read-only view over either a List or an array, so one routine can take both.
/// </summary>
public struct ListOrArray<T>
{
    private List<T> list;
    private T[] array;

    public ListOrArray(List<T> list)
    {
        this.list = list;
        this.array = null;
    }

    public ListOrArray(T[] array)
    {
        this.list = null;
        this.array = array;
    }

    public int Count { get { return list != null ? list.Count : array != null ? array.Length : 0; } }

    public T this[int i] { get { return list != null ? list[i] : array[i]; } }
}
