/*
 * Seeds each prop from the same seed, shifted right two more bits per prop index.
 */
using UnityEngine;

public class SGStrip : MonoBehaviour
{
    public string Entry;
    public string Exit;
    public StripProps[] Props;

    public void Initialise(int seed)
    {
        for(int i = 0; i < Props.Length; i++) { Props[i].Initialise(seed >> (i * 2) ); }
    }
}
