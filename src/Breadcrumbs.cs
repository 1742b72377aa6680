/*
 * Guides the player with a pointing hand along a chain of UI targets, where the last target is the
 * page to reach. Each LateUpdate ends the chain once that page is active. Otherwise it points at
 * the deepest target whose object is active, mapping tabs, the tavern and the world to the button
 * that opens them. The Hand_ methods drop the chain and animate the hand directly.
 */
using UnityEngine;

public class Breadcrumbs : MonoBehaviour {
	public HandPointer HandPrefab;
	[System.NonSerialized]
	public Component[] Targets;
	[System.NonSerialized]
	public HandPointer Hand;

	public void SetTargets(params Component[] targets) {
		if (Targets != null && Hand != null ) {
			Hand.Stop();
		}
		Targets = targets;
	}

	public Component TranslateTarget(Component target) {
		if (target is UITab) {
			return ((UITab)target).Button;
		} else if (target is UITavern) {
			return Singleton<Game>.Instance.GameUI.WorldUI.BTN_Tavern;
		} else if (target is UIWorld) {
			return Singleton<Game>.Instance.GameUI.TavernUI.BTN_Close;
		}
		return target;
	}

	public void LateUpdate() {
		if (Targets != null) {
			// Only a UIPage can finish the chain. Any other final type logs an error, and the
			// chain stays until replaced.
			var end = Targets[Targets.Length - 1];
			bool visible = false;
			if (end is UIPage) {
				visible = ((UIPage)end).IsActive;
			} else {
				Debug.LogError("Unknown target type " + end);
			}
			if (visible) {
				SetTargets(null);
			}
		}
		if (Targets != null) {
			int targetIndex = Targets.Length - 1;
			// Searching from the end points the hand at the visible step closest to the goal.
			for (; targetIndex >= 0; targetIndex--) {
				Component target = TranslateTarget(Targets[targetIndex]);
				bool visible = target.gameObject.activeSelf;
				if (visible) {
					break;
				}
			}
			if (targetIndex == -1) {
				if (Hand != null) {
					Hand.Stop();
				}
			} else {
				RequireHand();
				Component target = TranslateTarget(Targets[targetIndex]);
				Component handTarget = Hand.Targets != null && Hand.Targets.Length > 0 ? Hand.Targets[0] : null;
				// The press animation restarts only when the target changes, so it is not reset
				// every frame.
				if (handTarget != target) {
					Hand.DoPressAnim(target);
				}
			}
		}
	}

	private void RequireHand() {
		if (Hand == null) {
			Hand = HandPrefab.Instantiate(HandPrefab.transform.parent);
		}
	}

	public void Hand_DoDragAnim(params Component[] components) {
		// Clearing Targets keeps LateUpdate from overriding this direct animation.
		Targets = null;
		if (components == null || components.Length < 1) {
			Hand_Stop();
			return;
		}
		RequireHand();
		Hand.DoDragAnim(components);
	}

	public void Hand_DoPressAnim(params Component[] components) {
		Targets = null;
		if (components == null || components.Length < 1) {
			Hand_Stop();
			return;
		}
		RequireHand();
		Hand.DoPressAnim(components);

		var first = components != null && components.Length > 0 ? components[0] : null;
		if (first != null) {
			if (first.transform.position.y < 1) {	// Bit hacky, rotate hand downwards for area blocks (otherwise only lower left corner is clickable)
				Hand.SetRotation(140);
			}
		}
	}

	public void Hand_Stop() {
		if (Hand != null) {
			Hand.Stop();
		}
	}
}
