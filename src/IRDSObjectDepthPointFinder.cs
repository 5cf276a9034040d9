using UnityEngine;

// Marks the point of a car that the camera measures its depth from.
public class IRDSObjectDepthPointFinder : MonoBehaviour {
}
