using System;
using UnityEngine;

/// <summary>
/// Sets a component's GameObject active or inactive for the length of a using block and puts its
/// old state back.
/// </summary>
public struct GOEnable : IDisposable
{
    private GameObject target;
    private bool wasActive;

    public GOEnable(Component component, bool active)
    {
        target = component.gameObject;
        wasActive = target.activeSelf;
        target.SetActive(active);
    }

    public void Dispose()
    {
        target.SetActive(wasActive);
    }
}
