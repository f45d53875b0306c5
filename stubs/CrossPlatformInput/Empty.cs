// Stand-in for Unity Standard Assets' CrossPlatformInput: only the namespace, which Wheel.cs names and does not use (an empty namespace doesn't reach another assembly, so an internal marker holds it).
namespace UnityStandardAssets.CrossPlatformInput
{
    internal static class NamespaceMarker { }
}
