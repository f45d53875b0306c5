// Stand-in for Unity's UnityEngine.SocialPlatforms: only the namespace, which ConfigurableJointIK.cs names and does not use (an empty namespace doesn't reach another assembly, so an internal marker holds it).
namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceMarker { }
}
