/*
 * Groups the HUD's inspector references (buttons, labels, panels, sprites, minimap objects) into
 * serializable holders and defines a component that fades an Image in. The holder classes carry no
 * logic and only store references set in the Unity inspector. ImageAlpha sets its starting alpha
 * once in Awake, then raises it toward `to` each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Wheels;

using System;
using UnityEngine.SceneManagement;

#region === CLASS FOR BUTTONS ===
[System.Serializable]
public class HudButtons {


	public Button nitro;

	public Button left;
	public Button right;

	public GameObject wheel;

	public Button skipBoost;

	public Button boost1;
	public Button boost2;
	public Button boost3;
	public Button boost4;
	public Button boost5;
	public Button boost6;

	public Button pause;
	public Button resume;
	public Button restart;
	public Button home;
	public Button next;

	//Sorry for spanish.
	public Button controls;
	public Button sfx;
	public Button realod;

	public Scrollbar controlsSens;
}
#endregion

#region === CLASS FOR LABELS ===
[System.Serializable]
public class HudLabels {

	public Text lapTime;
	public Text totalTime;
	public Text bestTime;
	public Text position;
	public Text speed;
	public Text curtotLap;

	public Text loseWin;
	public Text coins;
	public Text gems;
	public Text boostGems;
}
#endregion

#region === CLASS FOR PANELS ===
[System.Serializable]
public class HudPanels {

	public GameObject gui;
	public GameObject finish;
	public GameObject boosts;
	public GameObject posicion;
	public GameObject pause;
	public GameObject countdown;
	public GameObject coins;
	public GameObject gems;
	public GameObject timer;
	public GameObject coinsLoader;
	public GameObject buttons;

	public GameObject newRecord;
	public GameObject challenge;
	public GameObject newCar;
	public GameObject newTrack;
	public GameObject newCountry;
	public GameObject minimap;
}
#endregion

#region === CLASS FOR SPRITES ===
[System.Serializable]
public class HudSprites {

	public Sprite boost1Gris;
	public Sprite boost1Verde;

	public Sprite boost2Gris;
	public Sprite boost2Verde;

	public Sprite boost3Gris;
	public Sprite boost3Verde;

	public Sprite boost4Gris;
	public Sprite boost4Verde;

	public Sprite boost5Gris;
	public Sprite boost5Verde;

	public Sprite boost6Gris;
	public Sprite boost6Verde;

	public Sprite on;
	public Sprite off;

	public Sprite tilt;
	public Sprite touch;

	public Sprite wheel;

	public Sprite buttonGris;
}
#endregion

#region ==== CLASS FOR MINIMAP ====
[System.Serializable]
public class MinimapRefs
{
	public GameObject minimap;
	public GameObject player;
	public GameObject[] opponents;
}
#endregion

public class ImageAlpha : MonoBehaviour {
    [Range(0, 1)]
    public float from;
    private Image _image;
    private Color _color;
    [Range(0,1)]
    public float to = 1;
    /// <summary>
    /// This is a rate in alpha units per second, not a duration: with from 0, to 1 and time 1 the
    /// fade takes about one second, and time 2 halves that.
    /// </summary>
    public float time = 1;

    void Awake()
    {
        _image = GetComponent<Image>();
        _color = _image.color;
        _color.a = from;
        _image.color = _color;
    }
    /// <summary>
    /// In Unity, Awake runs before the first OnEnable, so `_image` and `_color` are already set
    /// here.
    /// </summary>
    void OnEnable()
    {
        if (_image != null)
        {
            StartCoroutine("ToAlpha");
        }
    }
    IEnumerator ToAlpha()
    {
        // Alpha is not reset when the object is enabled again, so a finished fade stays at `to`.
        while (_image.color.a < to)
        {
            // Mathf.Min clamps the last step so alpha lands exactly on `to` and the loop ends; for
            // example, 0.95 plus a 0.1 step gives 1, not 1.05. If `to` is not above the current
            // alpha, the loop body never runs.
            _color.a = Mathf.Min(_color.a + Time.deltaTime * time, to);
            _image.color = _color;
            yield return null;
        }
        // This stops every coroutine running on this component, not only this fade.
        StopAllCoroutines();
    }
}
