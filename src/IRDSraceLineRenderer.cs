using UnityEngine;

// Marks the racing line's object, switched off when the racing line is disabled.
public class IRDSraceLineRenderer : MonoBehaviour {
}
