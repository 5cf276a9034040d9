// Stand-in for an outside wheel package: GUIManager.cs imports the namespace `Wheels` and uses
// nothing from it, so the namespace only has to exist.
namespace Wheels { internal static class WheelsNamespace { } }
