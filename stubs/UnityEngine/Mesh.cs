// Stand-in for the Unity engine: Mesh (keeps the geometry it is given).
namespace UnityEngine
{
	public class Mesh : Object
	{
		int[][] m_triangles = { new int[0] };

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }

		public int subMeshCount
		{
			get { return m_triangles.Length; }
			set
			{
				int[][] t = new int[value < 1 ? 1 : value][];
				for (int i = 0; i < t.Length; i++)
				{
					t[i] = i < m_triangles.Length ? m_triangles[i] : new int[0];
				}
				m_triangles = t;
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			m_triangles[submesh] = triangles ?? new int[0];
		}

		/// <summary>
		/// Empty in this stub, unlike Unity, which computes vertex normals from the triangles; this
		/// mesh keeps no normals at all.
		/// </summary>
		public void RecalculateNormals()
		{
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
			{
				b.Encapsulate(v);
			}
			bounds = b;
		}
	}
}
