/// <summary>
/// A list item UI of type T that shows one S: UIListItems creates items from a prefab with Create
/// and gives each its data with Initialise.
/// </summary>
public interface IUIItem<T, S>
{
    S Item { get; }

    T Create();

    void Initialise(S item);
}
