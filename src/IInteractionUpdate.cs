namespace Common
{
    /// <summary>
    /// Told every frame while the press lasts.
    /// </summary>
    public interface IInteractionUpdate
    {
        void UpdateInteraction(Performance performance);
    }
}
