using UnityEngine;

/// <summary>
/// The HUD on the "GUIManager" object (its groups are in GUIManager.cs): switches the panels when
/// the player's race starts and ends.
/// </summary>
public class GUIManager : MonoBehaviour {

	public HudPanels panels;

	void RaceStart() {
		panels.countdown.SetActive(false);
		panels.gui.SetActive(true);
	}

	void RaceEnd() {
		panels.gui.SetActive(false);
		panels.finish.SetActive(true);
	}
}
