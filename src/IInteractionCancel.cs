namespace Common
{
    /// <summary>
    /// Told when the press is taken over (a second finger or the UI) instead of released.
    /// </summary>
    public interface IInteractionCancel
    {
        void CancelInteraction(Performance performance);
    }
}
