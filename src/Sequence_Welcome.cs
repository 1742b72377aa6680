/// <summary>
/// The welcome shown when the main scene has loaded: it stays for Duration seconds, blocking its
/// manager and counting as a camera overlay, then closes and lets the loop's game-start
/// conversation begin.
/// </summary>
public class Sequence_Welcome : OverlayPage
{
    public float Duration = 2.5f;

    public override bool IsBlocking { get { return IsActive && TimeSinceActivation < Duration; } }

    public void Update()
    {
        if (IsActive && TimeSinceActivation >= Duration)
        {
            SendBack();
            Singleton<Game>.Instance.Coordinator.NotifyGameBegin();
        }
    }
}
