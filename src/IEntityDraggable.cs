/// <summary>
/// Marks an entity that the touch input may pick up and drag (towers).
/// </summary>
public interface IEntityDraggable
{
}
