/*
 * Static helpers for building NGUI scenes: creating objects as children with a reset local
 * transform and the parent's layer, loading prefabs from Resources, setting layers down a
 * hierarchy, deriving widget depth from accumulated Z, and formatting a color as a label color
 * tag.
 */
using UnityEngine;

public static class GarbezaUIUtility {
	public const float DefaultLongTapTime = 0.35f;

	/* ------------------------------------------------------------ */
	/* GameObjectに子供を追加する
	 ------------------------------------------------------------ */
	public static GameObject AddChild(GameObject parent, GameObject prefab = null) {
		GameObject go = null;
		// With no parent, SetChild returns early and the new object stays at the scene root.
		if(prefab != null) {
			go = GameObject.Instantiate(prefab) as GameObject;
		} else {
			go = new GameObject();
		}
		SetChild(go, parent);
		return go;
	}

	/* ------------------------------------------------------------ */
	/* 親子付けと子供の設定
	 ------------------------------------------------------------ */
	public static void SetChild(GameObject go, GameObject parent) {
		if(go == null)
			return;

		if(parent == null)
			return;

		Transform tf = go.transform;
		// The child's local position, rotation and scale are reset after parenting, whatever they
		// were before.
		tf.parent = parent.transform;
		tf.localPosition = Vector3.zero;
		tf.localRotation = Quaternion.identity;
		tf.localScale = Vector3.one;

		// The child and its whole hierarchy take the parent's layer.
		SetLayerRecursively(go, parent.layer);
	}

	public static GameObject CreateGameObject(string name, GameObject parent = null, GameObject prefab = null) {
		GameObject go = AddChild(parent, prefab);
		if(go != null)
			go.name = name;
		return go;
	}

	public static GameObject CreateGameObject(string name, GameObject parent, string path) {
		// Returns null and creates nothing when no prefab loads from the path.
		GameObject prefab = Resources.Load(path) as GameObject;
		if(prefab != null) {
			return CreateGameObject(name, parent, prefab);
		}
		return null;
	}

	/* ------------------------------------------------------------ */
	/* 安全な破棄
	 ------------------------------------------------------------ */
	public static void SafeDestroy(GameObject go) {
		if (go != null) {
			GameObject.Destroy(go);
		}
	}

	/* ------------------------------------------------------------ */
	/* 再帰的にレイヤーを設定する
	 ------------------------------------------------------------ */
	public static void SetLayerRecursively(GameObject go, int layer) {

		/* 自身をレイヤーを設定
		---------------------------------------- */
		go.layer = layer;

		/* 子供たちのレイヤーを設定
		---------------------------------------- */
		foreach(Transform t in go.transform) {
			t.gameObject.layer = layer;
			SetLayerRecursively(t.gameObject, layer);
		}
	}

	public static void SetLayerRecursively(GameObject go, string layer) {
		SetLayerRecursively(go, LayerMask.NameToLayer(layer));
	}

	/* ------------------------------------------------------------ */
	/* Z座標を子供たちに伝搬して親と子供のWidgetのデプスを決定していく
	 ------------------------------------------------------------ */
	public static void ZtoDepth(GameObject go, float offset = 0.0f) {
		if(go != null) {
			// Z accumulates down the hierarchy and depth is its negation, truncated: parent z 0
			// and child z -50 give 50, and a grandchild at -3 gives 53.
			float z = go.transform.localPosition.z + offset;

			UIWidget uiWidget = go.GetComponent<UIWidget>();
			if(uiWidget != null)
				uiWidget.depth = (int)-z;

			for(int i = 0; i < go.transform.childCount; i++) {
				ZtoDepth(go.transform.GetChild(i).gameObject, z);
			}
		}
	}

	/* ------------------------------------------------------------ */
	/* ラベル用の色タグを作成する
	 ------------------------------------------------------------ */
	public static string ColorToTag(Color32 color) {
		// Alpha is left out: (255, 128, 0) gives "[FF8000]".
		return string.Format("[{0:X2}{1:X2}{2:X2}]", color.r, color.g, color.b);
	}
}
