/*
 * Copies its MultiLang value into the sibling Text component once, in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITMultiLanguage : MonoBehaviour{
    public MultiLang Text;

    public void Awake(){
        GetComponent<Text>().text = Text;
    }
}
