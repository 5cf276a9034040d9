// Stand-in for the game engine's UI widgets (UnityEngine.UI) as plain scripts, and the engine
// namespaces the scripts import but use nothing from.
namespace UnityEngine.UI
{
	public class Button : MonoBehaviour { }

	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Image : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Scrollbar : MonoBehaviour { }
}

namespace UnityEngine.SceneManagement { internal static class SceneManagementNamespace { } }
namespace UnityEngine.EventSystems { internal static class EventSystemsNamespace { } }
namespace UnityEngine.Events { internal static class EventsNamespace { } }
