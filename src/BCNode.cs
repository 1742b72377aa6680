/*
 * Edit-mode component holding a BCTexturePack reference and an IncludeChildren flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BCNode : MonoBehaviour
{
    public BCTexturePack TexturePack;

    public bool IncludeChildren = true;
}
