/*
 * Draws a battle minimap. It fits the world area reported by the camera manager into a map widget,
 * places icons for players, enemies, hearts and castles, and keeps a view frame in step with the
 * camera. Initialize must run first: it sizes the map, places the frame and builds one icon set
 * per entity type. Each set keeps its manager and maps world positions through the minimap's
 * CamToMap. UpdateMove either follows camera movement or, while the map is pressed, moves the
 * camera to the pointer through UpdatePosition and MapToCam. Icons move only when
 * UpdateItemPositions, UpdateHeartDefault or UpdateCastlePosition is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Minimap : MonoBehaviour {
	private BaseSceneBattle m_scene;
	private CameraManager m_cameraManager;
	private UISprite m_viewPoint;
	private UISprite m_viewMap;
	private UITexture m_viewMapRect;
	private UITexture m_fog;
	private InputPartsUI m_InputRect;
	private Player m_player;
	private Castle m_castle;
	private Enemy m_enemy;
	private Heart m_heart;
	/// <summary>
	/// Set by Press and read through pressFlag. While true, UpdateMove stops mirroring the camera
	/// and lets the pointer drive it instead.
	/// </summary>
	private bool m_press;
	/// <summary>
	/// Last size applied to the view frame. It starts at zero, so the first nonzero size passed to
	/// UpdateViewPoint always resizes the frame.
	/// </summary>
	private Vector3 m_nowOrthographicSize = Vector3.zero;
	/// <summary>
	/// Last camera position mirrored onto the frame. UpdatePosition refreshes it after moving the
	/// camera, so UpdateMove sees no change and does not snap the frame back.
	/// </summary>
	private Vector3 m_nowCameraPosition = Vector3.zero;

	private BaseSceneBattle scene { get { return m_scene; } }
	private CameraManager cameraManager { get { return m_cameraManager; } }

	public void Initialize(BaseSceneBattle a_scene, Action<InputPartsUI, bool> a_inputAction) {
		m_scene = a_scene;
		m_cameraManager = m_scene.Get<CameraManager>();
		m_nowCameraPosition = cameraManager.GetCameraPosition();

		GameObject rectMap;
		if(Utility.FindChildNullCheck(transform, "RectMap", out rectMap)) {
			if(Utility.ComponentNullCheck(rectMap, out m_viewMapRect) && m_scene.MiniMapTexCache != null) {
				m_viewMapRect.mainTexture = m_scene.MiniMapTexCache;
			}
			if(Utility.ComponentNullCheck(rectMap, out m_InputRect)) {
				m_InputRect.PressCallback = a_inputAction;
			}
			if(Utility.FindChildAndComponentNullCheck(rectMap, "MiniMapFog", out m_fog)) {
				// The fog is shown only when the scene uses sight, and SetMapScreen sizes it only
				// in that case.
				m_fog.gameObject.SetActive(m_scene.isSight);
			}
		}
		Utility.FindChildAndComponentNullCheck(gameObject, "ViewPoint", out m_viewPoint);
		if(Utility.FindChildAndComponentNullCheck(gameObject, "Map", out m_viewMap)) {
			m_viewMap.color = Color.black;
		}

		// The map rect must be sized before the frame is sized and placed, because both scale by
		// m_viewMapRect's width and height.
		SetMapScreen();
		UpdateViewPoint(cameraManager.GetOrthographicSize3D());
		viewPoint = CamToMap(cameraManager.GetCameraPosition());

		// Each set is built once; a later call to an Initialize*Item method returns early and
		// keeps the existing set.
		InitializePlayerItem(m_scene.Get<PlayerManager>());
		InitializeEnemyItem(m_scene.Get<EnemyManager>());
		InitializeHeartItem(m_scene.Get<HeartObjManager>());
		InitializeCastleItem(m_scene.Get<CastleManager>());
	}
	// マップ表示サイズの決定
	private void SetMapScreen() {
		// Uses the smaller of the two scale ratios, so the world area fits inside the Map sprite
		// with its aspect kept. For example, Map 200x100 and world 400x100 give rateX 0.5 and
		// rateY 1, so the rect becomes 200x50.
		Rect rect = cameraManager.GetViewMapRect();
		float mapWidth = rect.width;
		// The rect height is negated here and in the other conversions, so a view rect stored with
		// a negative height yields a positive map height.
		float mapHeight = -rect.height;
		float rateX = m_viewMap.width / mapWidth;
		float rateY = m_viewMap.height / mapHeight;
		if(rateX >= rateY) {
			m_viewMapRect.width = (int)(mapWidth * rateY);
			m_viewMapRect.height = (int)(mapHeight * rateY);
		} else {
			m_viewMapRect.width = (int)(mapWidth * rateX);
			m_viewMapRect.height = (int)(mapHeight * rateX);
		}

		if(m_scene.isSight) {
			m_fog.width = m_viewMapRect.width;
			m_fog.height = m_viewMapRect.height;
			// Crops a centered band of the fog texture whose aspect matches the widget, instead of
			// squeezing the whole texture. For example, a 200x50 fog gets a uv height of 0.25 at y
			// 0.375.
			Rect uv = new Rect(0f, 0f, 1f, 1f);
			if(m_fog.width > m_fog.height) {
				uv.height = (float)m_fog.height / (float)m_fog.width;
				uv.y = (1f - uv.height) / 2f;
			} else {
				uv.width = (float)m_fog.width / (float)m_fog.height;
				uv.x = (1f - uv.width) / 2f;
			}
			m_fog.uvRect = uv;
		}
	}

	public void InitializePlayerItem(PlayerManager a_manager) {
		if(m_player != null) { return; }
		GameObject root;
		Utility.FindChildNullCheck(transform, Player.Path, out root);
		m_player = new Player(this, a_manager, root.transform, a_manager.GetPlayerNum());
	}
	public void InitializeEnemyItem(EnemyManager a_manager) {
		if(m_enemy != null) { return; }
		GameObject root;
		Utility.FindChildNullCheck(transform, Enemy.Path, out root);
		m_enemy = new Enemy(this, a_manager, root.transform);
	}
	private void InitializeHeartItem(HeartObjManager a_manager) {
		if(m_heart != null) { return; }
		GameObject root;
		Utility.FindChildNullCheck(transform, Heart.Path, out root);
		m_heart = new Heart(this, a_manager, root.transform);
	}
	private void InitializeCastleItem(CastleManager a_manager) {
		if(m_castle != null) { return; }
		GameObject root;
		Utility.FindChildNullCheck(transform, Castle.Path, out root);
		m_castle = new Castle(this, a_manager, root.transform);
	}

	/// <summary>
	/// Castles are not moved here; they move only through UpdateCastlePosition. Hearts pass false,
	/// so out-of-sight enemy hearts keep their last color.
	/// </summary>
	public void UpdateItemPositions() {
		if(m_player != null) { m_player.UpdatePosition(); }
		if(m_enemy != null) { m_enemy.UpdatePosition(); }
		if(m_heart != null) { m_heart.UpdatePositionAndColor(false); }
	}
	/// <summary>
	/// Passes true, so every built heart shows its owner's colors whatever its sight state.
	/// </summary>
	public void UpdateHeartDefault() {
		if(m_heart == null) { return; }
		m_heart.UpdatePositionAndColor(true);
	}
	public void UpdateCastlePosition(BattleSide a_side) {
		if(m_castle == null) { return; }
		m_castle.UpdatePosition(a_side);
	}
	// 表示範囲枠のサイズ更新
	private void UpdateViewPoint(Vector3 a_orthographicSize) {
		if(m_nowOrthographicSize == a_orthographicSize) { return; }
		m_nowOrthographicSize = a_orthographicSize;

		Rect rect = cameraManager.GetViewMapRect();
		float mapWidth = rect.width;
		float mapHeight = -rect.height;
		// Scales the camera's visible extent by the world-to-map ratio, with x setting the width
		// and z the height. For example, a 200-wide map of a 400-wide world with orthographic x
		// 100 gives a 50-wide frame.
		m_viewPoint.width = (int)(m_viewMapRect.width * m_nowOrthographicSize.x / mapWidth);
		m_viewPoint.height = (int)(m_viewMapRect.height * m_nowOrthographicSize.z / mapHeight);
	}
	public void UpdateMove(bool a_isDragging) {
		UpdateViewPoint(cameraManager.GetOrthographicSize3D());

		// While pressed, camera movement is not mirrored, so it cannot fight the pointer-driven
		// frame position.
		if(m_nowCameraPosition != cameraManager.GetCameraPosition() && !pressFlag) {
			m_nowCameraPosition = cameraManager.GetCameraPosition();
			viewPoint = CamToMap(m_nowCameraPosition);
		}

		// Pointer steering needs a press that is not a drag and fewer than two touches, so
		// two-finger touches never move the camera from here.
		if(pressFlag && !a_isDragging && Input.touchCount < 2) {
			// The pointer passes through the camera manager's two conversions. The frame parent's
			// local offset is then removed, so the result is in the same space as viewPoint.
			Vector3 worldPosition = cameraManager.ScreenToWorldPoint(Input.mousePosition);
			Vector3 mapPosition = cameraManager.WorldToScreen(worldPosition);
			Transform parent = m_viewPoint.transform.parent;
			mapPosition.x -= parent.localPosition.x;
			mapPosition.y -= parent.localPosition.y;
			UpdatePosition(mapPosition);
		}
	}
	public void UpdatePosition(Vector3 a_position) {
		Vector3 rectPosition = m_viewMapRect.transform.localPosition;
		// Clamps the frame center so the whole frame stays inside the map rect. For example, a
		// rect at x 0 with width 200 and a frame 50 wide allow x from -75 to 75.
		float left = rectPosition.x - m_viewMapRect.width * 0.5f + m_viewPoint.width * 0.5f;
		float right = rectPosition.x + m_viewMapRect.width * 0.5f - m_viewPoint.width * 0.5f;
		float top = rectPosition.y + m_viewMapRect.height * 0.5f - m_viewPoint.height * 0.5f;
		float bottom = rectPosition.y - m_viewMapRect.height * 0.5f + m_viewPoint.height * 0.5f;

		if(a_position.x < left) { a_position.x = left; }
		if(a_position.x > right) { a_position.x = right; }
		if(a_position.y < bottom) { a_position.y = bottom; }
		if(a_position.y > top) { a_position.y = top; }

		// The camera is moved to the clamped point. Its new position is stored so the next
		// UpdateMove does not treat this move as an outside change.
		Vector3 cameraPosition = MapToCam(a_position);
		cameraManager.SetPosition(cameraPosition);
		viewPoint = a_position;
		m_nowCameraPosition = cameraManager.GetCameraPosition();
	}
	// カメラ座標からマップ座標へ
	private Vector3 CamToMap(Vector3 CamPos) {
		// Starts from the current frame position so its z is kept. The world x and z become
		// fractions of the world rect, are scaled to the map rect, and are shifted so the map
		// center is 0, with y flipped. For example, xMin 0, world width 400 and a 200-wide map
		// turn world x 100 into 0.25, then 50, then -50.
		Vector3 result = viewPoint;
		Rect rect = cameraManager.GetViewMapRect();
		float mapWidth = rect.width;
		float mapHeight = -rect.height;
		Vector3 position = CamPos;
		position.x -= rect.xMin;
		position.z -= rect.yMin;

		result.x = position.x / mapWidth;
		result.y = -position.z / mapHeight;
		result.x = result.x * m_viewMapRect.width;
		result.y = result.y * m_viewMapRect.height;
		result.x = result.x - m_viewMapRect.width * 0.5f;
		result.y = -(result.y - m_viewMapRect.height * 0.5f);
		return result;
	}
	// マップ座標からカメラ座標へ
	private Vector3 MapToCam(Vector3 MapPos) {
		// Reverses CamToMap for x and z. The map point is shifted to the rect corner, divided by
		// the map size, scaled by the world rect and offset by its minimum.
		Rect rect = cameraManager.GetViewMapRect();
		Vector3 result = new Vector3(0f, 0f, 0f);
		float width = m_viewMapRect.width;
		float height = m_viewMapRect.height;
		Vector3 position = MapPos;

		result.x = position.x + m_viewMapRect.width * 0.5f;
		result.y = -position.y + m_viewMapRect.height * 0.5f;
		result.x = result.x / width;
		result.y = result.y / height;
		result.x = result.x * rect.width;
		result.z = result.y * rect.height;
		result.x += rect.xMin;
		result.z += rect.yMin;
		return result;
	}

	public void SetPlayerActive(int a_index, bool a_value) {
		if(m_player == null) { return; }
		m_player.SetActive(a_index, a_value);
	}
	public void SetEnemyActive(int a_index, bool a_value) {
		if(m_enemy == null) { return; }
		m_enemy.SetActive(a_index, a_value);
	}
	/// <summary>
	/// Turning input off also clears the press flag, so a held press cannot keep steering the
	/// camera after the collider is disabled.
	/// </summary>
	public void SetInputRectActive(bool a_bool) {
		if(m_InputRect == null) { return; }
		m_InputRect.IsColliderEnable = a_bool;
		if(!a_bool) {
			pressFlag = false;
		}
	}
	public bool pressFlag {
		get { return m_press; }
		set { m_press = value; }
	}
	/// <summary>
	/// Center of the view frame in its parent's local space; all map coordinates in this class use
	/// that space.
	/// </summary>
	public Vector3 viewPoint {
		get { return m_viewPoint.transform.localPosition; }
		set { m_viewPoint.transform.localPosition = value; }
	}
	/// <summary>
	/// MapViewFlag is set to true on both press and release.
	/// </summary>
	public void Press(bool a_isPress) {
		if(cameraManager == null) { return; }
		pressFlag = a_isPress;
		cameraManager.MapViewFlag = true;
	}

	/// <summary>
	/// Base for an icon group. It holds the minimap for coordinate conversion and the manager that
	/// supplies world positions; subclasses cast the manager back to their own type.
	/// </summary>
	private abstract class ItemSet {
		private Minimap m_minimap;
		private MonoBehaviour m_manager;

		protected ItemSet(Minimap a_minimap, MonoBehaviour a_manager) {
			m_minimap = a_minimap;
			m_manager = a_manager;
		}

		protected MonoBehaviour baseManager { get { return m_manager; } }

		/// <summary>
		/// The nested type can reach the minimap's private CamToMap, so every icon group uses the
		/// same conversion.
		/// </summary>
		protected Vector3 CamToMap(Vector3 a_position) {
			return m_minimap.CamToMap(a_position);
		}

		protected abstract class ItemBase {
			protected GameObject m_base;
			protected UISprite m_icon;
			protected UISprite m_frame;

			protected abstract string IconPath { get; }
			protected abstract string FramePath { get; }

			/// <summary>
			/// IconPath and FramePath are read here, before the subclass constructor body runs, so
			/// overrides must return constants. A null base leaves icon and frame null and turns
			/// the position, active and color setters into no-ops.
			/// </summary>
			protected ItemBase(GameObject a_base) {
				m_base = a_base;
				if(m_base == null) { return; }

				m_base.SetActive(true);

				Utility.FindChildAndComponentNullCheck(m_base, IconPath, out m_icon);
				Utility.FindChildAndComponentNullCheck(m_base, FramePath, out m_frame);
			}

			public void SetLocalPosition(Vector3 a_vector) {
				if(m_base == null) { return; }
				m_base.transform.localPosition = a_vector;
			}

			public void SetActive(bool a_value) {
				if(m_base == null) { return; }
				m_base.SetActive(a_value);
			}
			// 色の設定
			protected void SetIconColor(Color a_color) {
				if(m_icon == null) { return; }
				m_icon.color = a_color;
			}
			protected void SetIconColor(BattleSide a_side) {
				SetIconColor(GetSideColor(a_side));
			}
			protected void SetFrameColor(BattleSide a_side) {
				if(m_frame == null) { return; }
				m_frame.color = GetFrameSideColor(a_side);
			}
			// アイコン色の決定
			private static Color GetSideColor(BattleSide a_side) {
				switch(a_side) {
				case BattleSide.Player:
					return new Color32(0x1e, 0x40, 0xff, 0xff);
				case BattleSide.Enemys:
					return new Color32(0xe7, 0x00, 0xbd, 0xff);
				default:
					return Color.white;
				}
			}
			// フレーム色の決定
			private static Color GetFrameSideColor(BattleSide a_side) {
				switch(a_side) {
				case BattleSide.Player:
					return Color.white;
				case BattleSide.Enemys:
					return Color.black;
				default:
					return new Color32(0x95, 0x93, 0x91, 0xff);
				}
			}
		}
	}

	/// <summary>
	/// Icon group indexed by entity number. First is the key of the template icon found in the
	/// scene, and the other indices are cloned from that template.
	/// </summary>
	private abstract class Character : ItemSet {
		protected Character(Minimap a_minimap, MonoBehaviour a_manager) : base(a_minimap, a_manager) { }
		protected virtual int First { get { return 1; } }
		/// <summary>
		/// Gets the entity's world position from the subclass and converts it to map space.
		/// </summary>
		protected Vector3 CamToMap(int a_index) {
			return base.CamToMap(GetPosition(a_index));
		}
		protected abstract Vector3 GetPosition(int a_index);

		// 複製可能な要素
		protected abstract class ItemReplicable : ItemBase {
			protected ItemReplicable(GameObject a_base) : base(a_base) { }
			/// <summary>
			/// Clone constructor: it creates a sibling of the other item's base, named by IconName,
			/// before ItemBase looks up the icon and frame inside it.
			/// </summary>
			protected ItemReplicable(int a_index, ItemReplicable a_other) : base(
						GarbezaUIUtility.CreateGameObject(a_other.IconName(a_index), a_other.parent, a_other.m_base)) { }
			protected abstract string IconFormat { get; }
			/// <summary>
			/// Names are zero-based, so index 2 gives Player_1, while the template is Player_0.
			/// </summary>
			public virtual string IconName(int a_index) { return string.Format(IconFormat, a_index - 1); }
			protected GameObject parent {
				get {
					if(m_base == null) { return null; }
					return m_base.transform.parent.gameObject;
				}
			}
		}
		// 要素
		protected abstract class Item : ItemReplicable {
			protected Item(int a_index, GameObject a_base) : base(a_base) {
				SetDepth(a_index);
            }
            protected Item(int a_index, Item a_other) : base(a_index, a_other) {
				SetDepth(a_index);
			}
			private void SetDepth(int a_index) {
				// Lowers icon and frame depth by 2 for each index after the first, so entries get
				// stepped depths. For example, index 3 is lowered by 4.
				if(m_icon != null) { m_icon.depth -= (a_index - 1) * 2; }
				if(m_frame != null) { m_frame.depth -= (a_index - 1) * 2; }
			}
		}
	}

	private class Player : Character {
		public const string Path = "PlayerAll";

		private Dictionary<int, Item> m_items;

		public Player(Minimap a_minimap, PlayerManager a_manager, Transform root, int a_num) : base(a_minimap, a_manager) {
			m_items = new Dictionary<int, Item>();

			m_items.Add(First, MakeFirstItem(root));

			// Keys run from 1 to a_num. The last player always takes color index 4, and that index
			// also sets its name and depth. For example, a_num 3 gives keys 2 and 3 with indices 2
			// and 4, named Player_1 and Player_3. With a_num 0 or 1, only the template entry
			// exists.
			for(int i = 1; i <= a_num; i++) {
				if(i == First) { continue; }
				int colorIndex = i;
				if(a_num == i) { colorIndex = 4; }
				m_items.Add(i, new Item(colorIndex, m_items[First], CamToMap(i)));
			}
		}

		public PlayerManager manager { get { return baseManager as PlayerManager; } }
		// 一つ目の要素生成
		private Item MakeFirstItem(Transform root) {
			GameObject m_base;
			Utility.FindChildNullCheck(root, Item.FirstIconName, out m_base);
			return new Item(First, m_base, CamToMap(First));
		}
		public void SetActive(int a_index, bool a_value) {
			if(m_items == null) { return; }
			if(!m_items.ContainsKey(a_index)) { return; }
			m_items[a_index].SetActive(a_value);
		}
		public void UpdatePosition() {
			if(m_items == null) { return; }
			foreach(KeyValuePair<int, Item> it in m_items) {
				if(it.Value == null) { continue; }
				it.Value.SetLocalPosition(CamToMap(it.Key));
			}
		}
		protected override Vector3 GetPosition(int a_index) {
			// A missing manager or player yields the world origin, which CamToMap then places on
			// the map like any other point.
			if(manager == null) { return Vector3.zero; }
			if(manager.GetPlayer(a_index) == null) { return Vector3.zero; }
			return manager.GetPlayer(a_index).transform.position;
		}

		// 位置丸枠
		private class Item : Character.Item {
			public Item(int a_index, GameObject a_base, Vector3 a_position) : base(a_index, a_base) {
				SetIconColor(GetColor(a_index));
				SetFrameColor(BattleSide.Player);
				SetLocalPosition(a_position);
			}
			public Item(int a_index, Item a_other, Vector3 a_position) : base(a_index, a_other) {
				SetIconColor(GetColor(a_index));
				SetFrameColor(BattleSide.Player);
				SetLocalPosition(a_position);
			}
			protected override string IconFormat {
				get {
					return "Player_{0}";
				}
			}
			protected override string IconPath { get { return "IconFrame"; } }
			protected override string FramePath { get { return "IconFrame2"; } }
			// アイコン色の決定
			private static Color GetColor(int a_index) {
				// Indices 1 to 4 have fixed colors; any other index is white.
				switch(a_index) {
				case 1:
					return new Color32(0xff, 0x00, 0x00, 0xff);
				case 2:
					return new Color32(0x00, 0xae, 0xe8, 0xff);
				case 3:
					return new Color32(0xff, 0xa8, 0x00, 0xff);
				case 4:
					return new Color32(0x1c, 0xac, 0x00, 0xff);
				default:
					return Color.white;
				}
			}
			public static string FirstIconName { get { return "Player_0"; } }
		}
	}

	private class Enemy : Character {
		public const string Path = "EnemyAll";

		private Dictionary<int, Item> m_items;
		
		public Enemy(Minimap a_minimap, EnemyManager a_manager, Transform root) : base(a_minimap, a_manager) {
			m_items = new Dictionary<int, Item>();

			m_items.Add(First, MakeFirstItem(root));

			// GetEnemyNum is read again on each pass. All enemies share one color, and each key is
			// also used as the name and depth index.
			for(int i = 1; i <= manager.GetEnemyNum(); i++) {
				if(i == First) { continue; }
				m_items.Add(i, new Item(i, m_items[First], CamToMap(i)));
			}
		}

		public EnemyManager manager { get { return baseManager as EnemyManager; } }
		// 一つ目の要素生成
		private Item MakeFirstItem(Transform root) {
			GameObject m_base;
			Utility.FindChildNullCheck(root, Item.FirstIconName, out m_base);
			return new Item(First, m_base, CamToMap(First));
		}
		public void SetActive(int a_index, bool a_value) {
			if(m_items == null) { return; }
			if(!m_items.ContainsKey(a_index)) { return; }
			m_items[a_index].SetActive(a_value);
		}
		public void UpdatePosition() {
			if(m_items == null) { return; }
			foreach(KeyValuePair<int, Item> it in m_items) {
				if(it.Value == null) { continue; }
				// Entries whose enemy object is gone are skipped and keep their last position and
				// visibility. Hidden enemies are switched off, and all others are switched on at
				// every call, which replaces any earlier SetEnemyActive(false) for them.
				GameObject enemyObject = manager.GetEnemy(it.Key);
				if (enemyObject == null) { continue; }
				EnemyController controller = enemyObject.GetComponent<EnemyController>();

				if ( controller != null && controller.isHidden ) {
					it.Value.SetActive(false);
				} else {
					it.Value.SetActive(true);
					it.Value.SetLocalPosition(CamToMap(it.Key));
				}
			}
		}
		protected override Vector3 GetPosition(int a_index) {
			if(manager == null) { return Vector3.zero; }
			return manager.GetEnemy(a_index).transform.position;
		}

		// 位置丸枠
		private class Item : Character.Item {
			public Item(int a_index, GameObject a_base, Vector3 a_position) : base(a_index, a_base) {
				SetIconColor(GetColor());
				SetFrameColor(BattleSide.Enemys);
				SetLocalPosition(a_position);
			}
			public Item(int a_index, Item a_other, Vector3 a_position) : base(a_index, a_other) {
				SetIconColor(GetColor());
				SetFrameColor(BattleSide.Enemys);
				SetLocalPosition(a_position);
			}
			protected override string IconFormat {
				get {
					return "Enemy_{0}";
				}
			}
			protected override string IconPath { get { return "Icon"; } }
			protected override string FramePath { get { return "IconFrame"; } }
			// アイコン色の決定
			private static Color GetColor() {
				return new Color32(0xff, 0x00, 0x9c, 0xff);
			}
			public static string FirstIconName { get { return "Enemy_0"; } }
		}
	}

	private class Heart : Character {
		public const string Path = "HeartAll";

		private Dictionary<int, Item> m_items;

		public Heart(Minimap a_minimap, HeartObjManager a_manager, Transform root) : base(a_minimap, a_manager) {
			m_items = new Dictionary<int, Item>();

			m_items.Add(First, MakeFirstItem(root));
			// Hearts are keyed from 0 to getHeartCountMax minus one, with the template at key 0.
			// Clones get no position or color until UpdatePositionAndColor runs.
			for(int i = 0; i < manager.getHeartCountMax(); i++) {
				if(i == First) { continue; }
				m_items.Add(i, new Item(i, m_items[First]));
			}
		}

		/// <summary>
		/// Sets the first key to 0, matching the zero-based heart indices passed to the manager.
		/// </summary>
		protected override int First { get { return 0; } }
		public HeartObjManager manager { get { return baseManager as HeartObjManager; } }
		// 一つ目の要素生成
		private Item MakeFirstItem(Transform root) {
			GameObject m_base;
			Utility.FindChildNullCheck(root, Item.FirstIconName, out m_base);
			return new Item(m_base);
		}
		protected override Vector3 GetPosition(int a_index) {
			if(manager == null) { return Vector3.zero; }
			return manager.GetHeartObject(a_index).transform.position;
		}
		// 座標色更新
		public void UpdatePositionAndColor(bool a_isDefault = false) {
			if(m_items == null) { return; }
			foreach(KeyValuePair<int, Item> it in m_items) {
				GameObject go = manager.GetHeartObject(it.Key);
				if(go == null) { continue; }

				it.Value.SetLocalPosition(CamToMap(go.transform.position));

				HeartObjController controller = go.GetComponent<HeartObjController>();
				// 上物の中でハートだけ
				if(controller == null) { continue; }
				// Unbuilt hearts show as Unknown. A built heart takes its owner's colors only when
				// default is forced, the heart is in player sight, or the owner is not the enemy,
				// so an out-of-sight enemy heart keeps its last color.
				if(controller.isApparentlyConstructionAlready) {
					HeartObjParameter parameter = manager.GetHeartObjParameter(it.Key);
					if(a_isDefault || controller.IsInPlayerSight() || parameter.side != BattleSide.Enemys) {
						it.Value.side = parameter.side;
					}
				} else {
					it.Value.side = BattleSide.Unknown;
				}
			}
		}

		// 位置四角枠
		private class Item : ItemReplicable {
			/// <summary>
			/// Derives from ItemReplicable rather than Character.Item, so hearts get no depth
			/// stepping. IconName uses the index unchanged, for example index 1 gives Heart_1.
			/// </summary>
			public Item(GameObject a_base) : base(a_base) { }
			public Item(int a_index, Item a_other) : base(
						GarbezaUIUtility.CreateGameObject(a_other.IconName(a_index), a_other.parent, a_other.m_base)) { }
			protected override string IconFormat { get { return "Heart_{0}"; } }
			protected override string IconPath { get { return "Heart"; } }
			protected override string FramePath { get { return "HeartFrame"; } }
			public override string IconName(int a_index) { return string.Format(IconFormat, a_index); }
			/// <summary>
			/// Write-only: sets both the icon and frame colors for the given side.
			/// </summary>
			public BattleSide side { set { SetIconColor(value); SetFrameColor(value); } }
			public static string FirstIconName { get { return "Heart_0"; } }
		}
	}

	private class Castle : ItemSet {
		public const string Path = "CastleAll";

		private Dictionary<BattleSide, Item> m_items;
		
		public Castle(Minimap a_minimap, CastleManager a_manager, Transform a_root) : base(a_minimap, a_manager) {
			m_items = new Dictionary<BattleSide, Item>();

			// Exactly two icons, found as the Player and Enemy children. Their colors are set once
			// here; after that only their positions change.
			m_items.Add(BattleSide.Player, MakeItem(a_root, BattleSide.Player));
			m_items.Add(BattleSide.Enemys, MakeItem(a_root, BattleSide.Enemys));
		}

		public CastleManager manager { get { return baseManager as CastleManager; } }
		// 城作成
		private Item MakeItem(Transform root, BattleSide a_side) {
			GameObject m_base;
			Utility.FindChildNullCheck(root, a_side == BattleSide.Player ? "Player" : "Enemy", out m_base);
			return new Item(m_base, a_side);
		}
		// 座標更新
		public void UpdatePosition(BattleSide a_side) {
			// Sides other than Player and Enemys are ignored.
			if(!m_items.ContainsKey(a_side)) { return; }
			m_items[a_side].SetLocalPosition(CamToMap(manager.GetCastle(a_side).transform.position));
		}

		// 左下、右上丸枠
		private class Item : ItemBase {
			public Item(GameObject a_base, BattleSide a_side) : base(a_base) {
				SetIconColor(a_side);
				SetFrameColor(a_side);
			}
			protected override string IconPath { get { return "Castle"; } }
			protected override string FramePath { get { return "Frame"; } }
		}
	}
}
