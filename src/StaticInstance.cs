/// <summary>
/// One shared, lazily created instance of T, for scratch objects such as reusable lists.
/// </summary>
public static class StaticInstance<T> where T : new()
{
    public static readonly T Item = new T();
}
