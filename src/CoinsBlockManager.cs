using UnityEngine;

/// <summary>
/// Marks a block of coin positions: each child is one coin's place (ObstaclesManager reads them).
/// </summary>
public class CoinsBlockManager : MonoBehaviour {
}
