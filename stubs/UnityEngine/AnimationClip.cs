// Stand-in for the Unity engine: AnimationClip (blank: length 0 unless set).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}
}
