/*
 * Lets animation events switch entries of Objects on, off or to their opposite state, chosen by
 * array index.
 */
using UnityEngine;

public class AnimUtil_EnDisable : MonoBehaviour
{
    public GameObject[] Objects;

    public void SetEnable(int id)
    {
        Objects[id].SetActive(true);
    }

    public void SetDisable(int id)
    {
        Objects[id].SetActive(false);
    }

    public void SetToggle(int id)
    {
        Objects[id].SetActive(!Objects[id].activeSelf);
    }
}
