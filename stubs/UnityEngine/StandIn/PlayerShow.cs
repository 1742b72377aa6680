// Stand-in-only: the player's `show` command, a text picture of the screen.
using System;
using System.Globalization;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        /// <summary>Prints, in hierarchy order, the texts, buttons, toggles, sliders and input fields
        /// shown on active, enabled canvases (not under a CanvasGroup at alpha 0), world texts, and
        /// the world objects with enabled colliders in front of the main camera, at screen positions.</summary>
        static void Show()
        {
            RefreshUI();
            Console.WriteLine("--- screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
            foreach (GameObject go in Hierarchy())
            {
                Canvas canvas = go.GetComponentInParent<Canvas>();
                if (canvas == null)
                {
                    TMP_Text worldText = go.GetComponent<TMP_Text>();
                    if (worldText != null && worldText.enabled && worldText.text.Length > 0)
                        Console.WriteLine("text   " + Path(go) + " = " + Quote(worldText.text));
                    continue;
                }
                if (!Shown(go))
                    continue;
                foreach (Component c in go.GetComponents<Component>())
                {
                    Behaviour b = c as Behaviour;
                    if (b == null || !b.enabled)
                        continue;
                    string line = null;
                    if (c is Text && ((Text)c).text.Length > 0)
                        line = "text   " + Path(go) + " = " + Quote(((Text)c).text);
                    else if (c is TMP_Text && ((TMP_Text)c).text.Length > 0)
                        line = "text   " + Path(go) + " = " + Quote(((TMP_Text)c).text);
                    else if (c is Button)
                        line = "button " + Path(go) + (((Button)c).IsInteractable() ? "" : " (not interactable)");
                    else if (c is Toggle)
                        line = "toggle " + Path(go) + " = " + (((Toggle)c).isOn ? "on" : "off") + Interactable((Selectable)c);
                    else if (c is Slider)
                        line = "slider " + Path(go) + " = " + ((Slider)c).value.ToString("0.###", CultureInfo.InvariantCulture) + Interactable((Selectable)c);
                    else if (c is InputField)
                        line = "input  " + Path(go) + " = " + Quote(((InputField)c).text) + Interactable((Selectable)c);
                    if (line != null)
                        Console.WriteLine(line);
                }
            }
            Camera cam = Camera.main;
            if (cam == null)
                return;
            foreach (GameObject go in Hierarchy())
            {
                Collider col = EnabledCollider(go);
                if (col == null)
                    continue;
                Vector3 s = cam.WorldToScreenPoint(col.bounds.center);
                if (s.z <= 0f || s.x < 0f || s.y < 0f || s.x > Screen.width || s.y > Screen.height)
                    continue;
                Console.WriteLine("world  " + Path(go) + " @ " + Mathf.RoundToInt(s.x) + "," + Mathf.RoundToInt(s.y));
            }
        }

        /// <summary>Whether every Canvas above is enabled and no enabled CanvasGroup above hides it with alpha 0.</summary>
        static bool Shown(GameObject go)
        {
            bool groups = true;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && !c.enabled)
                    return false;
                CanvasGroup g = groups ? t.GetComponent<CanvasGroup>() : null;
                if (g != null && g.enabled)
                {
                    if (g.alpha <= 0f)
                        return false;
                    groups = !g.ignoreParentGroups;
                }
            }
            return true;
        }

        static string Interactable(Selectable s)
        {
            return s.IsInteractable() ? "" : " (not interactable)";
        }

        static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "") + "\"";
        }
    }
}
