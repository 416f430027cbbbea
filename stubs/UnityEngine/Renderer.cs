// Stand-in for the Unity engine: Renderer (draws nothing; keeps the materials and settings the game gives it).
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_materials;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public bool receiveShadows { get; set; }
		public ShadowCastingMode shadowCastingMode { get; set; }
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// A placeholder renderer holds one blank material with a blank shader, as the asset would have.
		public Material[] sharedMaterials
		{
			get
			{
				if (m_materials == null)
				{
					m_materials = new Material[] { new Material(Shader.Find("")) };
				}
				return (Material[])m_materials.Clone();
			}
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material sharedMaterial
		{
			get
			{
				Material[] m = sharedMaterials;
				return m.Length > 0 ? m[0] : null;
			}
			set
			{
				Material[] m = sharedMaterials;
				if (m.Length == 0)
				{
					m = new Material[1];
				}
				m[0] = value;
				m_materials = m;
			}
		}

		// Like the engine, the first use makes copies of the shared materials owned by this renderer.
		public Material[] materials
		{
			get
			{
				Material[] m = sharedMaterials;
				for (int i = 0; i < m.Length; i++)
				{
					if (m[i] != null && m[i].m_owner != this)
					{
						m[i] = new Material(m[i]);
						m[i].m_owner = this;
					}
				}
				m_materials = m;
				return (Material[])m.Clone();
			}
			set { sharedMaterials = value; }
		}

		public Material material
		{
			get
			{
				Material[] m = materials;
				return m.Length > 0 ? m[0] : null;
			}
			set { sharedMaterial = value; }
		}
	}
}
