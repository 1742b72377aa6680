/*
 * Sets the look of a group of graphics to one of three button states: unavailable, affordable or
 * unaffordable. SetState picks each item's state and applies its sprite, its colour or both, as
 * the item's bit flags say. It can also deactivate the whole object when no graphic stays visible.
 * ExecuteInEditMode lets the component run in the editor as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIButton : MonoBehaviour
{
    [System.Serializable]
    public class ItemStates
    {
        [System.Serializable]
        public struct ButtonState
        {
            /// <summary>
            /// A clear colour and no sprite; applying it through either flag disables the target.
            /// </summary>
            public static readonly ButtonState Default = new ButtonState(Color.clear, null);

            public Color Color;

            public Sprite Sprite;

            public ButtonState(Color color, Sprite sprite)
            {
                this.Color = color;
                this.Sprite = sprite;
            }
        }
        
        public Graphic Target;

        /// <summary>
        /// Bit flags for what this item drives: value 1 sets the sprite of an Image, value 2 sets
        /// the Graphic's colour, and other bits are ignored.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        public byte state;

        public ButtonState Affordable = ButtonState.Default;

        public ButtonState Unaffordable = ButtonState.Default;

        public ButtonState Unavailable = ButtonState.Default;
    }

    public bool DisableGO;

    public ItemStates[] Items;

    public Button Button;

    [System.NonSerialized]
    public bool Available = true;

    [System.NonSerialized]
    public bool Affordable = true;

    /// <summary>
    /// With no Button assigned, it reads as interactable and ignores writes.
    /// </summary>
    public bool interactable
    {
        get
        {
            return Button == null || Button.interactable;
        }
        set
        {
            if (Button != null)
            {
                Button.interactable = value;
            }
        }
    }

    public void SetState(bool available, bool affordable)
    {
        Available = available;
        Affordable = affordable;
        bool anyEnabled = false;
        for (int i = 0; i < Items.Length; i++)
        {
            ItemStates itemStates = Items[i];
            // Unavailable takes precedence, and affordability matters only when the button is
            // available.
            ItemStates.ButtonState buttonState = ((!available) ? itemStates.Unavailable : (affordable ? itemStates.Affordable : itemStates.Unaffordable));
            bool targetEnabled = true;
            // When the sprite is driven, Target must be an Image, and a null sprite hides it.
            if ((itemStates.state & 1) != 0)
            {
                ((Image)itemStates.Target).sprite = buttonState.Sprite;
                targetEnabled &= buttonState.Sprite != null;
            }
            if ((itemStates.state & 2) != 0)
            {
                itemStates.Target.color = buttonState.Color;
                // A fully clear colour also hides the target, so either condition alone is enough
                // to disable it.
                targetEnabled &= buttonState.Color != Color.clear;
            }
            // An item with neither flag set always stays enabled.
            itemStates.Target.enabled = targetEnabled;
            anyEnabled |= targetEnabled;
        }
        if (DisableGO)
        {
            // With DisableGO, the object stays active only while at least one target is enabled,
            // so an empty Items array deactivates it.
            base.gameObject.SetActive(anyEnabled);
        }
    }
}
