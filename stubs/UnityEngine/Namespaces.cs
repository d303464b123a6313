// Stand-in for Unity's engine: the UnityEngine.SceneManagement and UnityEngine.SocialPlatforms namespaces,
// which src/ imports without using anything from them.
namespace UnityEngine.SceneManagement
{
	internal static class SceneManagementNamespace
	{
	}
}

namespace UnityEngine.SocialPlatforms
{
	internal static class SocialPlatformsNamespace
	{
	}
}
