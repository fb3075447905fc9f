// Stand-in for spine-unity: plain holders for the skeleton components (no skeleton data, nothing is drawn).
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour { }

	public class SkeletonAnimation : SkeletonRenderer { }

	public class BoneFollower : MonoBehaviour
	{
		public SkeletonRenderer skeletonRenderer;
		public string boneName;

		public bool SetBone(string _name)
		{
			boneName = _name;
			return skeletonRenderer != null;
		}

		public void Initialize() { }
	}
}
