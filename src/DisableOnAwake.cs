using UnityEngine;

/// <summary>
/// Hides its GameObject as the scene starts (templates and editor-only helpers); Stage.PullEntities
/// skips entities under one.
/// </summary>
public class DisableOnAwake : MonoBehaviour
{
    public void Awake()
    {
        gameObject.SetActive(false);
    }
}
