/*
 * Keeps a stack of screen names and turns its top entry into a live screen object under five UI
 * layer panels, each panel tracking the objects created on it. PushScreen, SetScreen, PopScreen
 * and ClearScreen edit the stack and then call ChangeScreen. ChangeScreen waits for the current
 * screen to terminate, destroys it, builds the new top screen, loads its atlas textures through
 * GarbezaAssetBundleLoader and creates its parts on the panels. m_isStable is false during a
 * transition, and every public transition method except ClearScreen refuses to start while
 * IsStable is false. Atlases added outside a screen are reference counted in m_addAtlases so their
 * bundles are released as often as they were downloaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面遷移基底クラス
/// </summary>
public class GarbezaScreenManager : IToolboxSingleton{

    /// <summary>
    /// Each name must match both a child object named "Panel" plus the name and a Unity layer of
    /// the same name. The values 0 to 4 index m_layers and m_panels directly, which is why
    /// NumOfLayer is 5.
    /// </summary>
    public enum Layer
    {
        GUI = 0,
        FrontGUI,
        TopGUI,
        SystemGUI,
        DebugGUI,
    }

    /// <summary>
    /// DontDestroyOnLoad keeps the manager, its panels and its screen stack alive across Unity
    /// scene loads.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        GameObject.DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Order matters: m_camera and m_layers must be set before SetEventReceiver runs at the end,
    /// because that method returns early without a camera and reads layer ids.
    /// </summary>
    private void Start()
    {
        transform.localPosition = m_rootPosition;

        System.Array layerArray = System.Enum.GetValues(typeof(Layer));

        Transform trans = null;

        m_layers = new LayerData[NumOfLayer];
        m_panels = new PanelData[NumOfLayer];

        // For each layer, the child panel is found by name and paired with the Unity layer index
        // resolved from the same name.
        foreach (Layer layer in layerArray)
        {
            trans = transform.Find("Panel" + layer.ToString());
            if (trans == null)
            {
                Console.LogError("panel not found. [Panel" + layer.ToString() + "]", true);
            }

            m_layers[(int)layer] = new LayerData(LayerMask.NameToLayer(layer.ToString()), layer.ToString());
            m_panels[(int)layer] = new PanelData(trans.gameObject);
        }

        trans = transform.Find("Camera2D");
        if (trans == null)
        {
            Console.LogError("camera2d not found.", true);
        }

        m_camera = trans.GetComponent<UICamera>();

        // The loader is created here, so AddAtlas, RemoveAtlas and screen atlas loading only work
        // after Start has run.
        m_loader = gameObject.AddComponent<GarbezaAssetBundleLoader>();

        Toolbox.Set(this);

        // The manager becomes stable only now, so transitions requested before Start are refused
        // by IsStable.
        m_isStable = true;
        SetEventReceiver(true);
    }

    private void Update()
    {
    }

    void OnDestroy()
    {
        m_screenStack.Clear();

        m_camera = null;
        m_currentScreen = null;

        m_layers = null;
        m_panels = null;
    }

    /// <summary>
    /// 画面をセットする
    /// </summary>
    /// <param name="screenName"></param>
    public bool SetScreen(
            string screenName,
            Action CurrentScreenFinishCallback = null,
            Action NextScreenInitCallback = null)
    {
        if (string.IsNullOrEmpty(screenName))
        {
            return false;
        }

        if (!IsStable)
        {
            // 表示中、遷移中は新たな画面遷移を許可しない
            return false;
        }

        // The top entry is dropped before pushing, so the stack depth stays the same; with
        // ["A","B"], SetScreen("C") leaves ["A","C"].
        if (m_screenStack.Count > 0)
        {
            // 現在のスクリーンを先に削除する
            m_screenStack.RemoveAt(m_screenStack.Count - 1);
        }

        // PushScreen repeats the checks already passed above, so from here it always returns true.
        return PushScreen(screenName, CurrentScreenFinishCallback, NextScreenInitCallback);
    }

    /// <summary>
    /// 画面を遷移する
    /// </summary>
    /// <param name="screenName"></param>
    public bool PushScreen(
            string screenName,
            Action CurrentScreenFinishCallback = null,
            Action NextScreenInitCallback = null)
    {
        if (string.IsNullOrEmpty(screenName))
        {
            return false;
        }
        
        if (!IsStable)
        {
            // 表示中、遷移中は新たな画面遷移を許可しない
            return false;
        }
  
        // The name is pushed before ChangeScreen runs, because ChangeScreen reads the new screen
        // from CurrentScreenName.
        m_screenStack.Add(screenName);

        ChangeScreen(CurrentScreenFinishCallback, NextScreenInitCallback);

        return true;
    }

    /// <summary>
    /// ひとつ前の画面に戻る
    /// </summary>
    /// <returns></returns>
    public bool PopScreen(
            Action CurrentScreenFinishCallback = null,
            Action NextScreenInitCallback = null)
    {
        return PopScreen(1, CurrentScreenFinishCallback, NextScreenInitCallback);
    }

    /// <summary>
    /// 指定した数だけ前の画面に戻る
    /// </summary>
    /// <returns></returns>
    public bool PopScreen(
            int popNum,
            Action CurrentScreenFinishCallback = null,
            Action NextScreenInitCallback = null)
    {
        if (!IsStable)
        {
            // 表示中、遷移中は新たな画面遷移を許可しない
            return false;
        }

        // Popping stops early at an empty stack; with ["A","B"] and popNum 5 the stack becomes
        // empty and ChangeScreen only clears the panels. A popNum of zero or less removes nothing,
        // so the current top screen is terminated and built again.
        for (int i = 0; i < popNum; ++i)
        {
            if (m_screenStack.Count > 0)
            {
                m_screenStack.RemoveAt(m_screenStack.Count - 1);
            }
            else
            {
                break;
            }
        }

        ChangeScreen(CurrentScreenFinishCallback, NextScreenInitCallback);

        return true;
    }

    /// <summary>
    /// Empties the whole stack and runs a transition to no screen; finishCallback is passed as the
    /// init callback, so it runs after the panels have been cleared.
    /// </summary>
    public bool ClearScreen(Action finishCallback = null)
    {
        m_screenStack.Clear();
        ChangeScreen(null, finishCallback);

        return true;
    }

    /// <summary>
    /// UIカメラのイベントフラグのオンオフ
    /// </summary>
    /// <param name="flg"></param>
    public void SetEventReceiver(bool flg)
    {
        // Without a camera the flag is left unchanged, so IsEnableEventReciver keeps its old
        // value.
        if ((null == m_camera))
        {
            return;
        }

        m_isEnableEventReceiver = flg;

        if (flg)
        {
            // The loop stops before SystemGUI, so only GUI, FrontGUI and TopGUI are toggled;
            // SystemGUI and DebugGUI keep receiving events either way.
            for (int i=0 ; i<(int)Layer.SystemGUI ; i++)
            {
                // Converts the Unity layer index into its mask bit; a layer id of 8 gives 1 << 8 =
                // 256, which is OR-ed in to enable or cleared with AND NOT to disable.
                int id = (1 << m_layers[i].LayerId);

                m_camera.eventReceiverMask = (LayerMask)((int)(m_camera.eventReceiverMask) | id);
            }
        }
        else
        {
            for (int i=0 ; i<(int)Layer.SystemGUI ; i++)
            {
                int id = (1 << m_layers[i].LayerId);

                m_camera.eventReceiverMask = (LayerMask)((int)(m_camera.eventReceiverMask) & ~id);
            }
        }
    }

    /// <summary>
    /// 現在のスクリーンにアトラスを追加
    /// </summary>
    /// <param name="atlasName"></param>
    /// <returns></returns>
    public void AddAtlas(string atlasName, Action finishCallback)
    {
        if (!m_isStable)
        {
            Console.LogError("GarbezaScreenManager::AddAtlas() is bussy!", true);
            return;
        }

        // With asset bundles off, no counting or download happens and the callback runs at once.
        if (!m_isUseAssetBundle)
        {
            if (finishCallback != null)
            {
                finishCallback();
            }

            return;
        }
        
        // The first request for an atlas creates its entry with count zero and the atlas loaded
        // from the Resources paths.
        if (!m_addAtlases.ContainsKey(atlasName))
        {
            AtlasData data  = new AtlasData();
            data.Count      = 0;
            data.Atlas      = GetAtlas(atlasName);

            m_addAtlases.Add(atlasName, data);
        }
        
        // Every call adds one reference and starts one download, matching the single RemoveBundle
        // per RemoveAtlas call.
        m_addAtlases[atlasName].Count++;

        string bundleName = atlasName + "Texture";

        // The bundle and the asset inside it share the name atlasName plus "Texture". The callback
        // runs whether or not a handle came back; on a null handle the texture is left unchanged.
        m_loader.DownloadBundle(bundleName, (handle) =>
        {
            if (handle != null)
            {       
                if (m_addAtlases[atlasName].Atlas)
                {
                    m_addAtlases[atlasName].Atlas.spriteMaterial.mainTexture = handle.AssetBundle.LoadAsset(bundleName) as Texture;
                }
            }

            if (finishCallback != null)
            {   
                finishCallback();
            }

        }, ".bndl");
    }

    public void RemoveAtlas(string atlasName, Action finishCallback)
    {
        if (!m_isStable)
        {
            Console.LogError("GarbezaScreenManager::AddAtlas() is bussy!", true);
            return;
        }
       
        if (m_addAtlases.ContainsKey(atlasName))
        {
            AtlasData data = m_addAtlases[atlasName];
            
            // The texture is only detached once the count reaches zero, since the same atlas may
            // still be used by a screen or another caller.
            data.Count--;

            // 各画面に使われているアトラスの可能性あり
            // 管理数が1以下の場合にはアトラスのテクスチャをはずす
            if (data.Count <= 0)
            {
                if (data.Atlas != null)
                {
                    data.Atlas.spriteMaterial.mainTexture = null;
                }
            }

            string bundleName = atlasName + "Texture";

            // The bundle is released once per call, even while other references remain.
            m_loader.RemoveBundle(bundleName);
        }
    }

    /// <summary>
    /// Detaches every added atlas texture and releases each bundle as many times as it was counted;
    /// the dictionary entries and their counts are left as they are.
    /// </summary>
    public void RemoveAtlasAll()
    {
        if (!m_isStable)
        {
            Console.LogError("GarbezaScreenManager::AddAtlas() is bussy!", true);
            return;
        }

        foreach (string key in m_addAtlases.Keys)
        {
            UIAtlas atlas = GetAtlas(key);
            if (atlas != null)
            {
                atlas.spriteMaterial.mainTexture = null;
            }

            string bundleName = key + "Texture";

            int num = m_addAtlases[key].Count;
            for (int j = 0; j < num; ++j)
            {
                m_loader.RemoveBundle(bundleName);
            }       
        }
    }

    /// <summary>
    /// Searches only the atlases of the current screen and matches on the texture name; returns
    /// null when no screen is shown or nothing matches.
    /// </summary>
    public Texture GetScreenTexture(string textureName)
    {
        if (CurrentScreen != null)
        {
            foreach (UIAtlas atlas in CurrentScreen.Atlases)
            {
                if (atlas != null)
                {
                    if (atlas.texture != null)
                    {
                        if (atlas.texture.name == textureName)
                        {
                            return atlas.texture;
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Tries each prefab path in order and returns the UIAtlas of the first prefab found at path
    /// plus name, or null when none is found.
    /// </summary>
    public UIAtlas GetAtlas(string atlasName)
    {
        foreach(string atlasPath in m_atlasPrefabPath)
        {
            GameObject atlasObject = Resources.Load(atlasPath + atlasName) as GameObject;
            if (atlasObject != null)
            {
                return atlasObject.GetComponent<UIAtlas>();
            }
        }

        return null;
    }

    public GameObject GetPanel(Layer layer)
    {
        return m_panels[(int)layer].Panel;
    }

    /// <summary>
    /// Layers are searched in enum order from GUI to DebugGUI, so the first layer holding the name
    /// wins.
    /// </summary>
    public GameObject GetGameObject(string objectName)
    {
        GameObject go = null;

        System.Array layerArray = System.Enum.GetValues(typeof(Layer));
        foreach (Layer layer in layerArray)
        {
            go = GetGameObject(layer, objectName);
            if (go != null)
            {
                break;
            }
        }

        return go;
    }

    public GameObject GetGameObject(Layer layer, string objectName)
    {
        return m_panels[(int)layer].FindObject(objectName);
    }

    public List<GameObject> GetAllGameObjets()
    {
        List<GameObject> objects = new List<GameObject>();

        System.Array enums = System.Enum.GetValues(typeof(Layer));

        foreach (Layer layer in enums)
        {
            // Both lists are collected, so the result includes objects that survive screen changes
            // as well as those destroyed by them.
            foreach (GameObject go in m_panels[(int)layer].Objects)
            {
                objects.Add(go);
            }

            foreach (GameObject go in m_panels[(int)layer].DontDestroyObjects)
            {
                objects.Add(go);
            }
        }

        return objects;
    }

    /// <summary>
    /// With destroy set to false, the object goes to the panel's DontDestroyObjects list and
    /// survives screen transitions.
    /// </summary>
    public bool AddObject(Layer layer, GameObject go, bool destroy = true)
    {
        return m_panels[(int)layer].AddObject(go, destroy);
    }

    public bool RemoveObject(Layer layer, GameObject go)
    {
        return m_panels[(int)layer].RemoveObject(go);
    }

    public bool RemoveObjectDestroy(Layer layer, GameObject go)
    {
        if (!m_panels[(int)layer].RemoveObject(go))
        {
            return false;
        }

        GameObject.Destroy(go);

        return true;
    }

    public bool RemoveObjectDestroy(Layer layer, string name)
    {
        // The name is looked up across all layers, but removal uses the given layer, so an object
        // found on another layer makes this return false without destroying it.
        GameObject go = GetGameObject(name);
        if (go == null)
        {
            return false;
        }

        if (!RemoveObjectDestroy(layer, go))
        {
            return false;
        }

        return true;
    }

    public void RemovePanelAllObjectDestroy(Layer layer)
    {
        m_panels[(int)layer].DestroyObjects(true);
    }

    /// <summary>
    /// Returns the enum layer whose Unity layer id matches, or GUI when none matches; parts on
    /// unknown layers therefore land on the GUI panel.
    /// </summary>
    public Layer IdToLayer(int layerId)
    {
        System.Array enums = System.Enum.GetValues(typeof(Layer));

        foreach (Layer layer in enums)
        {
            if (m_layers[(int)layer].LayerId == layerId)
            {
                return layer;
            }
        }

        return Layer.GUI;
    }

    public Layer NameToLayer(string layerName)
    {
        System.Array enums = System.Enum.GetValues(typeof(Layer));

        foreach (Layer layer in enums)
        {
            if (m_layers[(int)layer].LayerName == layerName)
            {
                return layer;
            }
        }

        return Layer.GUI;
    }

    /// <summary>
    /// The loop stops before DebugGUI, so the scalers under the four other panels are rescaled and
    /// the DebugGUI panel is skipped.
    /// </summary>
    public void ReScaling()
    {
        for (Layer i = Layer.GUI; i < Layer.DebugGUI; ++i)
        {
            GameObject go = m_panels[(int)i].Panel;
            if (go != null)
            {
                GarbezaUIScaler[] scalers = go.GetComponentsInChildren<GarbezaUIScaler>();
                for (int j = 0; j < scalers.Length; ++j)
                {
                    scalers[j].Scaling();
                }
            }
        }
    }

    /// <summary>
    /// Runs a transition to whatever is now on top of the stack. It clears m_isStable at once and
    /// sets it back only when the new screen has been built, or at once when there is none.
    /// </summary>
    private void ChangeScreen(Action currentScreenFinishCallback, Action nextScreenInitCallback)
    {
        Action ChangeScreenAction = () =>
        {
            // Textures of both the added atlases and the outgoing screen's atlases are detached
            // before the loader's bundle data is cleared.
            if (m_isUseAssetBundle)
            {
                // 削除するアトラスのテクスチャをはずす
                foreach (AtlasData data in m_addAtlases.Values)
                {
                    if (data.Atlas != null)
                    {
                        data.Atlas.spriteMaterial.mainTexture = null;
                    }
                }

                if (m_currentScreen != null)
                {
                    // 削除するアトラスのテクスチャをはずす
                    foreach (UIAtlas atlas in m_currentScreen.Atlases)
                    {
                        if (atlas != null)
                        {
                            atlas.spriteMaterial.mainTexture = null;
                        }
                    }
                }

                m_loader.ClearBundlData();
            }

            // The destroyed object is detached from m_currentScreen right away, so CurrentScreen
            // and IsStable no longer see the old screen.
            if (m_currentScreen != null)
            {
                // 現在持っている画面を終了させる
                UnityEngine.Object.Destroy(m_currentScreen.gameObject);

                m_currentScreen = null;
            }

            // The finish callback runs after the old screen is gone but before the new one is
            // created.
            if (currentScreenFinishCallback != null)
            {
                currentScreenFinishCallback();
            }

            //
            // 新しい画面に遷移する
            //
            if (CurrentScreenName != string.Empty)
            {
                // An empty stack gives an empty name and goes to the last branch, which only
                // clears the panels.
                m_currentScreen = CreateScreen(CurrentScreenName);
                if (m_currentScreen != null)
                {
                    // Panels are cleared and parts are created only after all atlas textures have
                    // loaded, so parts never appear with missing textures.
                    LoadAtlas(m_currentScreen, () =>
                    {
                        // 各Panelの設定を全削除
                        foreach (PanelData panelData in m_panels)
                        {
                            // DestroyObjects is called without its flag, so each panel's
                            // DontDestroyObjects list is kept.
                            panelData.DestroyObjects();
                        }

                        // 使用しているパーツを新規作成
                        if (m_currentScreen.Parts != null)
                        {
                            foreach (GameObject partObject in m_currentScreen.Parts)
                            {
                                if (partObject == null)
                                {
                                    continue;
                                }

                                // Each part prefab is placed on the panel matching its own Unity
                                // layer and keeps the prefab's name, so GetGameObject can find it
                                // by that name.
                                CreateObject(GetPanel(IdToLayer(partObject.layer)), partObject.name, partObject);
                            }
                        }

                        // Initialize runs after all parts exist, and stability returns only after
                        // that, so the init callback sees a fully built screen.
                        m_currentScreen.Initialize();

                        m_isStable = true;

                        if (nextScreenInitCallback != null)
                        {
                            nextScreenInitCallback();
                        }
                    });
                }
                else
                {
                    // 各Panelの設定を全削除
                    foreach (PanelData panelData in m_panels)
                    {
                        panelData.DestroyObjects();
                    }

                    m_isStable = true;

                    if (nextScreenInitCallback != null)
                    {
                        nextScreenInitCallback();
                    }
                }
            }
            else
            {
                // 各Panelの設定を全削除
                foreach (PanelData panelData in m_panels)
                {
                    panelData.DestroyObjects();
                }

                m_isStable = true;

                if (nextScreenInitCallback != null)
                {
                    nextScreenInitCallback();
                }
            }
        };

        // Set before Terminate, so any transition requested while the old screen shuts down is
        // refused.
        m_isStable = false;

        if (m_currentScreen != null)
        {
            // 現在の画面を終了する
            m_currentScreen.Terminate(() =>
            {
                // 次の画面に遷移する
                ChangeScreenAction();
            });
        }
        else
        {
            // 次の画面に遷移する
            ChangeScreenAction();
        }

    }


    /// <summary>
    /// Looks for a prefab under each screen path in order. When none is found, a component whose
    /// type is named by screenName is added to the new child object instead.
    /// </summary>
    private GarbezaScreenBase CreateScreen(string screenName)
    {
        if (string.IsNullOrEmpty(screenName))
        {
            return null;
        }

        UnityEngine.Object screenObject     = null;
        GameObject gameObject               = null;
        GarbezaScreenBase screen               = null;

        if (m_screenPrefabPath != null)
        {
            foreach (string screenPath in m_screenPrefabPath)
            {
                screenObject = Resources.Load(screenPath + screenName);
                if (screenObject != null)
                {
                    break;
                }
            }
        }

        gameObject      = GarbezaUIUtility.AddChild(this.gameObject, screenObject as GameObject) as GameObject;
        gameObject.name = screenName;

        if (screenObject != null)
        {
            screen = gameObject.GetComponent<GarbezaScreenBase>();
        }
        else
        {
            // Type.GetType with a bare name resolves only types it can find by that name,
            // returning null otherwise.
            screen = gameObject.AddComponent(System.Type.GetType(screenName)) as GarbezaScreenBase;
        } 

        // A type that is not a GarbezaScreenBase gives null here. The object is then removed so
        // no stray child stays under the manager.
        if (screen == null)
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        return screen;
    }

    private GameObject CreateObject(GameObject parent, string objectName, GameObject prefab, bool destroy = true)
    {
        GameObject go  = GarbezaUIUtility.AddChild(parent, prefab) as GameObject;
        go.name = objectName;
        // The object is registered on the panel of its parent's layer, so it is tracked and later
        // destroyed with that panel's objects.
        AddObject(IdToLayer(parent.layer), go, destroy);

        return go;
    }

    /// <summary>
    /// Downloads atlas textures one after another: each download's callback advances atlasIndex and
    /// starts the next, and finishCallback runs after the last one. A null screen returns without
    /// calling finishCallback.
    /// </summary>
    private void LoadAtlas(GarbezaScreenBase screen, Action finishCallback)
    {

        if (screen == null)
        {
            return;
        }

        if (m_isUseAssetBundle)
        {   
            // atlasIndex is captured by both lambdas, so it is shared state for the whole chain.
            int atlasIndex = 0;
            Action DownloadAction = null;
            Action<AssetBundle> DownloadCallback = null;
            
            DownloadAction = () =>
            {
                // An empty atlas array or a null entry skips the download but still goes through
                // DownloadCallback, so the index advances. With no atlases, the index goes from 0
                // to 1, 1 < 0 is false, and the chain finishes at once.
                if (screen.Atlases.Length > 0 && screen.Atlases[atlasIndex] != null)
                {
                    m_loader.DownloadBundle(screen.Atlases[atlasIndex].name + "Texture", (handle) =>
                    {
                        DownloadCallback(handle != null ? handle.AssetBundle : null);
                    }, ".bndl");
                }
                else
                {
                    DownloadCallback(null);
                }
                
            };

            // A null bundle leaves the atlas texture as it was and only moves on to the next
            // index.
            DownloadCallback = (bundle) =>
            {
                if (bundle != null)
                {
                    screen.Atlases[atlasIndex].spriteMaterial.mainTexture = bundle.LoadAsset(screen.Atlases[atlasIndex].name + "Texture") as Texture;
                }

                atlasIndex++;

                if (atlasIndex < screen.Atlases.Length)
                {
                    DownloadAction();
                }
                else
                {
                    if (finishCallback != null)
                    {
                        finishCallback();
                    }
                }
            };

            DownloadAction();
        }
        else
        {
            if (finishCallback != null)
            {
                finishCallback();
            }
        }
    }

    /// <summary>
    /// Returns a copy ordered from the bottom of the stack to the top, so callers cannot change the
    /// stack through it.
    /// </summary>
    public List<string> GetScreenNameStack()
    {
        List<string> stack = new List<string>();

        foreach(string screenName in m_screenStack)
        {
            stack.Add(screenName);
        }

        return stack;
    }


    /// <summary>
    /// Pairs an enum layer with the Unity layer index and name resolved from it in Start.
    /// </summary>
    private class LayerData
    {
        public LayerData(int id, string name)
        {
            LayerId     = id;
            LayerName   = name;
        }

        public int LayerId
        {
            get;
            private set;
        }

        public string LayerName
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Tracks a layer's panel object together with two lists: objects destroyed on every screen
    /// change and objects kept across changes.
    /// </summary>
    private class PanelData
    {
        public PanelData(GameObject panelObject)
        {
            Panel               = panelObject;
            Objects             = new List<GameObject>();
            DontDestroyObjects  = new List<GameObject>();


        }

        public GameObject Panel
        {
            get;
            private set;
        }
        
        public List<GameObject> Objects
        {
            get;
            private set;
        }

        public List<GameObject> DontDestroyObjects
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns true for any non-null object, including one already in the list, which is then
        /// not added twice.
        /// </summary>
        public bool AddObject(GameObject go, bool destroy)
        {
            if (go == null)
            {
                return false;
            } 

            if (destroy)
            {
                if (!Objects.Contains(go))
                { 
                    Objects.Add(go);
                }
            }
            else    // destroyフラグがOFFだったらnoDestroyObjectsに入れる
            {       // シーン遷移でも消されずに残したいせずに残したいオブジェクト
                if (!DontDestroyObjects.Contains(go))
                {
                    DontDestroyObjects.Add(go);
                }
            }

            return true;
        }

        /// <summary>
        /// Tries the screen-scoped list first and the persistent list second, and returns whether
        /// either held the object.
        /// </summary>
        public bool RemoveObject(GameObject go)
        {
            if (go == null)
            {
                return false;
            }

            if (Objects.Remove(go))
            {
                return true;
            }

            return DontDestroyObjects.Remove(go);

        }

        public GameObject FindObject(string objectName)
        {
            // Searches from the newest entry backwards, so the last added object with a given name
            // is returned.
            for (int i=Objects.Count -1 ; i >= 0 ; --i)
            {
                if (Objects[i] == null)     // 使われなくなったものはなにもしない
                {
                    continue;
                }

                if (Objects[i].name == objectName)
                {
                    return Objects[i];
                }
            }

            for (int i = DontDestroyObjects.Count - 1; i >= 0; --i)
            {
                if (DontDestroyObjects[i].name == objectName)
                {
                    return DontDestroyObjects[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Without the flag, only Objects is cleared; true also destroys and clears
        /// DontDestroyObjects, as RemovePanelAllObjectDestroy does.
        /// </summary>
        public void DestroyObjects(bool isDestroyAllObjects = false)
        {
            for (int i = Objects.Count - 1; i >= 0; --i)
            {
                GarbezaUIUtility.SafeDestroy(Objects[i]);
            }

            Objects.Clear();

            if (isDestroyAllObjects)
            {
                for (int i = DontDestroyObjects.Count - 1; i >= 0; --i)
                {
                    GarbezaUIUtility.SafeDestroy(DontDestroyObjects[i]);
                }

                DontDestroyObjects.Clear();
            }
        }
    }

    /// <summary>
    /// Reference count for an atlas added with AddAtlas, alongside the atlas itself.
    /// </summary>
    private class AtlasData
    {
        public AtlasData()
        {

        }

        public UIAtlas Atlas
        {
            get;
            set;
        }

        public int Count
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Fixed at 5 to match the number of Layer values, which sizes m_layers and m_panels.
    /// </summary>
    public int NumOfLayer
    {
        get { return 5; }
    }


    public UICamera UICamera { get { return m_camera; } }
    public GarbezaScreenBase CurrentScreen { get { return m_currentScreen; } }
    public GameObject CurrentScreenObject
    {
        get
        {
            if (m_currentScreen != null)
            {
                return m_currentScreen.gameObject;
            }

            return null;
        }

    }

    /// <summary>
    /// Top of the stack, or an empty string when the stack is empty; ChangeScreen uses this to
    /// choose the screen to build.
    /// </summary>
    public string CurrentScreenName
    {
        get
        {
            if (m_screenStack.Count > 0)
            {
                return m_screenStack[m_screenStack.Count - 1];
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Second entry from the top, or an empty string when the stack holds fewer than two names.
    /// </summary>
    public string PreviousScreenName
    {
        get
        {
            if (m_screenStack.Count > 1)
            {
                return m_screenStack[m_screenStack.Count - 2];
            }

            return string.Empty;
        }
    }

    
    /// <summary>
    /// True only when the manager is not in a transition and, if a screen exists, that screen also
    /// reports itself stable.
    /// </summary>
    public bool IsStable
    {
        get
        {
            return (CurrentScreen == null) ? m_isStable : CurrentScreen.IsStable && m_isStable;
        }
    }

    public bool IsUseAssetBundle { get { return m_isUseAssetBundle; } }
    public bool IsEnableEventReciver { get { return m_isEnableEventReceiver; } }

    public bool IsEditMode{ get; set; }

    /// <summary>
    /// Resources folder prefixes tried in order by CreateScreen; the screen name is appended
    /// directly, so each prefix needs its own trailing separator.
    /// </summary>
    [SerializeField]
    private string[]                m_screenPrefabPath;

    [SerializeField]
    private string[]                m_atlasPrefabPath;
    
    /// <summary>
    /// Applied as the local position in Start; defaults to (0, 500, 0).
    /// </summary>
    [SerializeField]
    private Vector3                 m_rootPosition = new Vector3(0.0f, 500.0f, 0.0f);
    

    private UICamera                m_camera;
    private GarbezaScreenBase           m_currentScreen;

    /// <summary>
    /// The last element is the current screen and the element before it is the previous one.
    /// </summary>
    private List<string>            m_screenStack = new List<string>();

    private LayerData[]             m_layers;
    private PanelData[]             m_panels;

    private GarbezaAssetBundleLoader    m_loader;

    private bool                    m_isStable;
    /// <summary>
    /// Starts true and has no setter, so atlas textures are always loaded through bundles unless it
    /// is changed in the Inspector or by code.
    /// </summary>
    private bool                    m_isUseAssetBundle = true;
    private bool                    m_isEnableEventReceiver;
    /// <summary>
    /// Keyed by atlas name; entries are created by AddAtlas and updated by RemoveAtlas but not
    /// removed by either.
    /// </summary>
    private Dictionary<string, AtlasData> m_addAtlases = new Dictionary<string, AtlasData>();

    
}
