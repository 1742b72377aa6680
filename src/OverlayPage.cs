/// <summary>
/// A page that counts as a camera overlay (CameraManager.HasOverlays) while it is open.
/// </summary>
public class OverlayPage : UIPage
{
    public override void Activate()
    {
        base.Activate();
        Singleton<Scene>.Instance.CameraManager.NotifyOverlay(this, true);
    }

    public override void Deactivate()
    {
        Singleton<Scene>.Instance.CameraManager.NotifyOverlay(this, false);
        base.Deactivate();
    }
}
