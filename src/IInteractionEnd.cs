namespace Common
{
    /// <summary>
    /// Told when the press is released.
    /// </summary>
    public interface IInteractionEnd
    {
        void EndInteraction(Performance performance);
    }
}
