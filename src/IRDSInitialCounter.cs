/*
 * Obsolete-as-error component that shows or hides a GUIText counter and scales its font with
 * screen size; Start picks the path from initialCounter.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using IRDS.Game;

[Obsolete("Deprecated class, no longer used and replaced by the new UI class IRDSStatsGUI", true)]
public class IRDSInitialCounter : MonoBehaviour {
	
	public int initialCounterFontSize;
	public Color initialCounterColor;
	GUIText myGuiText;
	float proportionalSize;

	public bool initialCounter;
	
	void Start () {

		myGuiText = GetComponent<GUIText>();

		if (initialCounter) {
			
			activateGUI ();

			// Scale is the smaller screen side over 1000: at 1920 by 1080 it is 1.08, so a font
			// size of 40 becomes floor(43.2) = 43.
			proportionalSize = Mathf.Min (Screen.width / 1000f, Screen.height / 1000f);
			applyModifications ();

		} else {

			deactivateGUI();

		}

	}
	

	public void applyModifications()
	{
        applyModifications(Vector2.zero);
    }
	
	public void applyModifications(Vector2 sceneScreen)
	{
		if (myGuiText == null) {
			myGuiText = GetComponent<GUIText> ();
		}

		// Outside play mode the passed scene size replaces the cached scale, so the parameterless
		// overload, passing zero, yields font size 0 there.
		if (!Application.isPlaying) {
			proportionalSize = Mathf.Min (sceneScreen.x / 1000f, sceneScreen.y / 1000f);
		} else {
			myGuiText.material.color = initialCounterColor;
		}
		
		myGuiText.fontSize = Mathf.FloorToInt (initialCounterFontSize * proportionalSize);

	}

	public void activateGUI(){

        if (myGuiText == null)
        {
            myGuiText = GetComponent<GUIText>();
        }

        myGuiText.enabled = true;

	}
	
	public void deactivateGUI(){

        if (myGuiText == null)
        {
            myGuiText = GetComponent<GUIText>();
        }

        myGuiText.enabled = false;

        // In play mode a disabled counter also deactivates its whole GameObject.
        if (!initialCounter && Application.isPlaying) {
			
			gameObject.SetActive (false);

		}

	}
}
