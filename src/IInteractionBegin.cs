namespace Common
{
    /// <summary>
    /// Told when a press on the world begins.
    /// </summary>
    public interface IInteractionBegin
    {
        void BeginInteraction(Performance performance);
    }
}
