// Stand-in for the Unity engine: MeshFilter (holds a mesh).
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m_mesh;

		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
	}
}
