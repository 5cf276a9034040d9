// Stand-in for an outside screen-transition package: the wipe effect the intro camera triggers.
// It draws nothing.
using UnityEngine;

namespace BeautifulTransitions.Scripts.Transitions.Components.Screen
{
	public class WipeScreen : MonoBehaviour
	{
		public void TransitionIn() { }
	}
}
