/*
 * Builds the fog-of-war objects for a stage and answers whether a grid point is visible.
 * InitializeFog creates a fog camera and a stage fog that both follow the main camera, plus a
 * fixed minimap fog camera, all parented under the current scene object. CreateSight spawns a
 * sight object that tracks a unit, placed for the fog camera to see. IsInSight asks every
 * controller registered through AddSightObject. Start must run first, since it registers this
 * manager with the current scene and creates that list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 視界を管理するクラス
/// </summary>
public class SightManager : MonoBehaviour
{
    /// <summary>
    /// 通常キャラクターの視界
    /// </summary>
    public const float CharacterOutlook = 5.0f;

    /// <summary>
    /// 心臓の視界
    /// </summary>
    public const float HeartOutlook = 4.0f;

    /// <summary>
    /// 城の視界
    /// </summary>
    public const float CastleOutlook = 6.0f;

    /// <summary>
    /// リソースパス
    /// </summary>
    private const string ResourcePath = "PreIn/Sight/";

    /// <summary>
    /// 全体フォグのプレハブ名
    /// </summary>
    private const string FogPrefab = "PreIn/Sight/Fog";
    /// <summary>
    /// 視界のプレハブ名
    /// </summary>
    private const string SightPrefab = "PreIn/Sight/Sight";
    /// <summary>
    /// フォグを表示するカメラを表すプレハブ名
    /// </summary>
    private const string CameraPrefab = "PreIn/Sight/FogCamera";
    /// <summary>
    /// ミニマップ用フォグを表示するカメラを表すプレハブ名
    /// </summary>
    private const string MiniMapCameraPrefab = "PreIn/Sight/MiniMapFogCamera";
    /// <summary>
    /// ミニマップ用フォグのプレハブ名
    /// </summary>
    private const string MiniMapFpgPrefab = "PreIn/Sight/MiniMapFog";

    /// <summary>
    /// フォグを表示するカメラの高さ
    /// </summary>
    private const int FogCameraHeight = 1000;
    /// <summary>
    /// 視界の高さ
    /// </summary>
    private const int SightHeight = 10;
    /// <summary>
    /// フォグの高さ
    /// </summary>
    private const float FogHeight = 19f;

    /// <summary>
    /// モデル作成クラス
    /// </summary>
    private ModelCreator m_modelCreator;
    /// <summary>
    /// シーン管理クラス
    /// </summary>
    private SceneManager m_sceneManager;

    /// <summary>
    /// 視界対象リスト
    /// </summary>
    private List<BaseController> m_sightObjects;

    /// <summary>
    /// オフセット値
    /// </summary>
    private static float SightOffset { get { return 1.0f; } }
    /// <summary>
    /// スケール値
    /// </summary>
    private static float SightScale { get { return 1.0f; } }

    /// <summary>
    /// ロ−カルリソースローダー
    /// </summary>
    private LocalResourceLoader loader
    {
        // ModelCreator is fetched from Toolbox on first use and cached; the loader itself is
        // requested from it on every access.
        get
        {
            if (m_modelCreator == null)
            {
                m_modelCreator = Toolbox.Get<ModelCreator>();
            }
            return m_modelCreator.GetLoader();
        }
    }
    /// <summary>
    /// シーン管理クラス
    /// </summary>
    private SceneManager sceneManager
    {
        get
        {
            if (m_sceneManager == null)
            {
                m_sceneManager = Toolbox.Get<SceneManager>();
            }
            return m_sceneManager;
        }
    }
	
    void Start ()
    {
        sceneManager.CurrentScene.Set(this);

        m_sightObjects = new List<BaseController>();
	}

    /// <summary>
    /// フォグ初期化
    /// </summary>
    /// <param name="a_gridMap"></param>
    public void InitializeFog( BaseGridMap a_gridMap, Camera a_camera, Vector3 a_scale)
    {
        // The fog is centred on the map with z negated, so map rows run along negative z; a 20 by
        // 10 map puts the fog camera at (10, 1000, -5) and the fog at (10, 19, -5).
        Vector3 fogPosition = new Vector3((a_gridMap.GetWidth() / 2), FogCameraHeight, (-a_gridMap.GetHeight() / 2));

        CreateFogCamera(fogPosition, a_camera);
        CreateMiniMapFogCamera(fogPosition, a_scale);
        CreateStageFog(new Vector3((a_gridMap.GetWidth() / 2), FogHeight, (-a_gridMap.GetHeight() / 2)), a_camera);
    }

    /// <summary>
    /// フォグを表示するカメラを生成しコンポーネントを設定する
    /// </summary>
    /// <param name="a_position"></param>
    /// <param name="a_camera"></param>
    /// <returns></returns>
    private GameObject CreateFogCamera(Vector3 a_position, Camera a_camera)
    {
        var go = loader.LoadObject(CameraPrefab, "FogCamera", a_position, Quaternion.Euler(new Vector3(90.0f, 0, 0))) as GameObject;
        if (go == null)
        {
            return null;
        }

        go.transform.parent = sceneManager.CurrentSceneObject.transform;

        FogCameraController fcc = go.GetComponent<FogCameraController>();
        if (fcc != null)
        {
            // Its local position is fixed at the camera height, and SightController adds the main
            // camera's x and z each frame, so it stays 1000 up over the main camera, rotated to
            // look straight down.
            fcc.SetTarget(Vector3.up * a_position.y, a_camera.transform);
            fcc.SetTargetCamera(a_camera);
        }

        return go;
    }

    /// <summary>
    /// ミニマップ用フォグを表示するカメラを生成しコンポーネントを設定する
    /// </summary>
    /// <param name="a_position"></param>
    /// <param name="a_scale"></param>
    /// <returns></returns>
    private GameObject CreateMiniMapFogCamera(Vector3 a_position, Vector3 a_scale)
    {
        var go = loader.LoadObject(MiniMapCameraPrefab, "MiniMapFogCamera", a_position, Quaternion.Euler(new Vector3(90.0f, 0, 0))) as GameObject;
        if (go == null)
        {
            return null;
        }

        go.transform.parent = sceneManager.CurrentSceneObject.transform;

        FogCameraController fcc = go.GetComponent<FogCameraController>();
        if (fcc != null)
        {
            // With no target it keeps a_position as a fixed local position, and its orthographic
            // size is half the larger of a_scale's x and y, so (40, 30, 1) gives 20.
            fcc.SetTarget(a_position, null);
            float maxSize = a_scale.x > a_scale.y ? a_scale.x : a_scale.y;
            fcc.SetOrthographicSize(maxSize / 2.0f);
        }

        return go;
    }

    /// <summary>
    /// フォグを生成しコンポーネントを設定する
    /// </summary>
    /// <param name="a_position"></param>
    /// <param name="a_camera"></param>
    /// <returns></returns>
    private GameObject CreateStageFog( Vector3 a_position, Camera a_camera )
    {
        var go = loader.LoadObject(FogPrefab, "Fog", a_position, Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
        if (go == null)
        {
            return null;
        }

        go.transform.parent = sceneManager.CurrentSceneObject.transform;

        FogController fc = go.GetComponent<FogController>();
        if (fc != null)
        {
            // Follows the main camera horizontally at height 19, while FogController rescales it
            // from the camera's view each frame.
            fc.SetTarget(Vector3.up * a_position.y, a_camera.transform);
            fc.SetCamera(a_camera);
        }

        return go;
    }

    /// <summary>
    /// 視界コントローラー生成
    /// </summary>
    /// <param name="a_parent"></param>
    /// <returns></returns>
    public SightController CreateSight(string a_name, float a_outlook, Transform a_parent, Vector3 a_offset)
    {
        // Created at the origin with a _sight suffix on the name, then repositioned by SetTarget
        // below.
        var go = loader.LoadObject(SightPrefab, a_name + "_sight", Vector3.zero, Quaternion.Euler(new Vector3(90.0f, 0, 0))) as GameObject;
        if (go == null)
        {
            return null;
        }

        SightController sc = go.GetComponent<SightController>();
        if (sc == null)
        {
            return null;
        }

        go.transform.parent = sceneManager.CurrentSceneObject.transform;
        // The diameter is twice the outlook plus 1 plus SightOffset, times SightScale: a
        // character's outlook of 5 gives 12, a heart's 4 gives 10 and a castle's 6 gives 14.
        go.transform.localScale = Vector3.one * ((a_outlook * 2) + (1 + SightOffset)) * SightScale;

        // Placed 990 up, just below the 1000-high fog camera looking down, shifted by a_offset and
        // moved each frame by a_parent's x and z.
        sc.SetTarget(Vector3.up * (FogCameraHeight - SightHeight) + a_offset, a_parent);

        return sc;
    }

    /// <summary>
    /// 視界対象オブジェクト追加
    /// </summary>
    /// <param name="a_controller"></param>
    public void AddSightObject(BaseController a_controller)
    {
        // A controller already in the list is not added again.
        if (m_sightObjects.Contains(a_controller))
        {
            return;
        }

        m_sightObjects.Add(a_controller);
    }

    /// <summary>
    /// 視界内チェック
    /// </summary>
    /// <returns></returns>
    public bool IsInSight(Point a_point)
    {
        // Before Start has created the list, every point counts as out of sight.
        if (m_sightObjects == null)
        {
            return false;
        }

        // A point is visible when any non-null controller reports it in sight; null entries are
        // skipped.
        foreach (var controller in m_sightObjects)
        {
            if (controller == null)
            {
                continue;
            }

            if (controller.IsInSight(a_point))
            {
                return true;
            }            
        }

        return false;
    }
}
