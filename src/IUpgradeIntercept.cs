/// <summary>
/// Receives the resources an upgrade's impulse commands hand out, in place of delivering them
/// straight to the game (so they can fly out of a UI item).
/// </summary>
public interface IUpgradeIntercept
{
    void Intercept(ResourceSet set);
}
