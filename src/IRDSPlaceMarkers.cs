using UnityEngine;

// Marks the object that holds the track's markers.
public class IRDSPlaceMarkers : MonoBehaviour {
}
