/*
 * Holds store links and a pivot; StoreURL returns the Android link.
 */
using UnityEngine;

public class VELVANORAdItem : MonoBehaviour
{
    public string StoreURLAndroid;
    public string StoreURLiOS;
    public Transform Pivot;

    public string StoreURL { get { return StoreURLAndroid; } }
}
