/*
 * Records the name, lightmap index and lightmap scale-offset of every MeshRenderer found by
 * FindObjectsOfType, and logs each one as a warning. CollectLightmapTiling rebuilds a serialized
 * array from the current scene. Dump logs whatever that array holds, either from the last
 * collection or from what Unity deserialized into the field. Start and Update are empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbezaLightmapTiling : MonoBehaviour {

    /// <summary>
    /// Serialized so that Unity saves the collected values with the component.
    /// </summary>
    [SerializeField]
    private LightmapTiling[] m_lightmapTilings;

    // Use this for initialization
    void Start() {	
    }
	
    // Update is called once per frame
    void Update() {	
    }

    public LightmapTiling[] LightmapTilingState
    {
        get { return m_lightmapTilings; }
    }

    public void CollectLightmapTiling() {

        var meshRendererList = new List<LightmapTiling>();
        // FindObjectsOfType returns only active loaded objects, so renderers on inactive objects
        // are left out.
        MeshRenderer[] meshRenderers = FindObjectsOfType<MeshRenderer>();
        foreach ( var meshRenderer in meshRenderers ) {
            var dbgMsg = string.Format( ">>> {0} : {1} = {2},{3},{4},{5}",
                                         meshRenderer.name,
                                         meshRenderer.lightmapIndex,
                                         meshRenderer.lightmapScaleOffset.x,
                                         meshRenderer.lightmapScaleOffset.y,
                                         meshRenderer.lightmapScaleOffset.z,
                                         meshRenderer.lightmapScaleOffset.w
                                        );
            Debug.LogWarning(dbgMsg);
            // Entries are keyed by name alone, so renderers that share a name produce separate
            // entries in scan order.
            meshRendererList.Add( new LightmapTiling(  meshRenderer.name,
                                                       meshRenderer.lightmapIndex,
                                                       meshRenderer.lightmapScaleOffset ) 
                                );
        }

        // Replaces any earlier array rather than merging with it.
        m_lightmapTilings = meshRendererList.ToArray();
    }

    public void Dump() {
        // Throws if nothing has been collected or deserialized yet, because the array is then
        // null.
        foreach ( var state in m_lightmapTilings ) {
            var dbgMsg = string.Format( "@@@ {0} : {1} = {2},{3},{4},{5}",
                                         state.m_meshName,
                                         state.m_lightmapIndex,
                                         state.m_tilingParam.x,
                                         state.m_tilingParam.y,
                                         state.m_tilingParam.z,
                                         state.m_tilingParam.w
                                        );
            Debug.LogWarning(dbgMsg);
        }
    }

    [System.Serializable]
    public class LightmapTiling {
        [SerializeField]
        public string m_meshName = string.Empty;
        [SerializeField]
        public int    m_lightmapIndex = 65565;
        [SerializeField]
        public Vector4 m_tilingParam = Vector4.zero;

        public LightmapTiling( string meshName, int lightmapIndex, Vector4 tilingParam ) {
            m_meshName = meshName;
            m_lightmapIndex = lightmapIndex;
            m_tilingParam = tilingParam;
        }
    }
}
