/*
 * Wraps the SsSprite on the same object so callers can play, pause, stop and restyle a sprite
 * animation through one component. Awake runs Initialize, which finds or adds the helper
 * components, caches the renderer and applies the serialized animation; most public methods do
 * nothing until it has finished. All playback goes through PlaySprite and StopSprite, which keep
 * m_isPlaying, the sprite's enabled state and the renderer in step. In InLoopOut mode three frame
 * marks split the clip into an intro, a repeating middle and an outro that In, Loop and Out chain
 * together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Unity adds these components automatically when this one is added, so Initialize normally finds
/// them rather than creating them.
/// </summary>
[RequireComponent(typeof(SsSprite))]
[RequireComponent(typeof(GarbezaUIParts))]
public class GarbezaSsSpritePlayer : MonoBehaviour
{
    /// <summary>
    /// Play works in both modes; In, Loop and Out return immediately unless the type is InLoopOut.
    /// </summary>
    public enum PlayType
    {
        Simple,
        InLoopOut,
    }

    [SerializeField]
    private PlayType m_type = PlayType.Simple;
    [SerializeField]
    private SsAnimation m_animation = null;
    /// <summary>
    /// Frame marks for InLoopOut: with in=0, loop=10, out=30 and a maximum frame of 40, In plays
    /// 0–9, Loop repeats 10–29 and Out plays 30–40.
    /// </summary>
    [SerializeField]
    private int m_inFrame;
    [SerializeField]
    private int m_loopFrame;
    [SerializeField]
    private int m_outFrame;

    private GarbezaUIParts m_uiParts = null;
    private SsSprite m_sprite = null;
    private Renderer m_spriteRenderer = null;
    /// <summary>
    /// Set by PlaySprite and cleared by StopSprite; IsPlaying needs both this flag and the sprite's
    /// own playing state.
    /// </summary>
    private bool m_isPlaying = false;
    /// <summary>
    /// Kept apart from the renderer so a hidden player stays hidden when PlaySprite turns the
    /// renderer back on.
    /// </summary>
    private bool m_isVisible = true;
    /// <summary>
    /// Materials from SetColor and from the texture replacement; each list is destroyed before it
    /// is replaced and again in OnDestroy.
    /// </summary>
    private Dictionary<string, Material> m_changeMaterialList = null;
    private List<Material> m_duplicatesMatList = null;
    private bool m_isInitialized = false;

    public PlayType Type
    {
        get
        {
            return this.m_type;
        }
        set
        {
            this.m_type = value;
        }
    }

    public SsAnimation Animation
    {
        get
        {
            if (this.m_sprite != null)
            {
                return this.m_sprite.Animation;
            }
            return null;
        }
    }

    public int InFrame
    {
        get
        {
            return this.m_inFrame;
        }
        set
        {
            this.m_inFrame = value;
        }
    }

    public int LoopFrame
    {
        get
        {
            return this.m_loopFrame;
        }
        set
        {
            this.m_loopFrame = value;
        }
    }

    public int OutFrame
    {
        get
        {
            return this.m_outFrame;
        }
        set
        {
            this.m_outFrame = value;
        }
    }

    public GarbezaUIParts UIParts
    {
        get
        {
            return this.m_uiParts;
        }
    }

    public SsSprite Sprite
    {
        get
        {
            return this.m_sprite;
        }
    }

    public bool IsInitialized
    {
        get
        {
            return this.m_isInitialized;
        }
    }

    public bool IsVisible
    {
        get
        {
            return this.m_isVisible;
        }
    }

    public bool IsPlaying
    {
        get
        {
            if(!this.IsInitialized)
            {
                return false;
            }
            return (this.m_isPlaying && this.m_sprite.IsPlaying());
        }
    }

    /// <summary>
    /// PlaySprite writes PlayCount 0 for looping playback and 1 for a single pass, so 0 reads back
    /// as looping.
    /// </summary>
    public bool IsLoop
    {
        get
        {
            if (!this.IsInitialized)
            {
                return false;
            }
            return (this.m_sprite.PlayCount == 0);
        }
    }

    public float GetFrame()
    {
        if (this.IsInitialized)
        {
            return this.m_sprite.AnimFrame;
        }
        return 0;
    }

    /// <summary>
    /// Returns 0 before initialization or with no animation, which makes Play clamp any range to
    /// frame 0.
    /// </summary>
    public int GetMaxFrame()
    {
        if (this.IsInitialized && this.m_sprite._animation != null)
        {
            return this.m_sprite._animation.EndFrame;
        }
        return 0;
    }
    private GarbezaScreenManager ScreenManager
    {
        get
        {
            return Toolbox.Get<GarbezaScreenManager>();
        }
    }

	void Awake()
    {
        this.Initialize();
    }

    void OnDestroy()
    {
        SpriteStudioAnimUtility.DestroyMaterialList(this.m_changeMaterialList);
        this.DestroyDuplicatesMaterialList();
    }
    public static GarbezaSsSpritePlayer Create(string filePath, GameObject parent)
    {
        string name = Path.GetFileName(filePath);

        GameObject gameObject = GarbezaUIUtility.CreateGameObject(name, parent, (GameObject)null);
        // Activating first makes Unity run Awake, and so Initialize, inside AddComponent, so
        // SetAnimation and Apply below find the sprite already cached.
        gameObject.SetActive(true);

        GarbezaSsSpritePlayer player = gameObject.AddComponent<GarbezaSsSpritePlayer>();

        if (!string.IsNullOrEmpty(filePath))
        {
            player.SetAnimation(Resources.Load(filePath) as SsAnimation);
            player.Apply();
        }

        return player;
    }

    /// <summary>
    /// Guarded by m_isInitialized so repeat calls return at once.
    /// </summary>
    public void Initialize()
    {
        if (this.m_isInitialized)
        {
            return;
        }

        this.m_uiParts = this.GetComponent<GarbezaUIParts>();

        if (this.m_uiParts == null)
        {
            this.m_uiParts = this.gameObject.AddComponent<GarbezaUIParts>();
        }

        this.m_sprite = this.GetComponent<SsSprite>();

        if (this.m_sprite == null)
        {
            this.m_sprite = this.gameObject.AddComponent<SsSprite>();
        }

        this.m_spriteRenderer = this.m_sprite.GetComponent<Renderer>();

        this.Apply();
        this.StopSprite();

        this.m_isInitialized = true;
    }

    public void SetAnimation(SsAnimation animation)
    {
        this.m_animation = animation;
        if (this.m_sprite != null)
        {
            this.m_sprite.Animation = animation;
        }
    }

    public void Play(bool isLoop = false, Action finishCallback = null)
    {
        this.Play(0, this.GetMaxFrame(), isLoop, finishCallback);
    }

    /// <summary>
    /// start and end are clamped to 0..GetMaxFrame(): with a maximum of 40, Play(-5, 50, ...) plays
    /// 0 to 40. When not initialized, finishCallback still fires at once so callers waiting on it
    /// continue.
    /// </summary>
    public void Play(int start, int end, bool isLoop, Action finishCallback = null)
    {
        if (this.IsInitialized)
        {
            start = Mathf.Clamp(start, 0, this.GetMaxFrame());
            end = Mathf.Clamp(end, 0, this.GetMaxFrame());

            this.PlaySprite(start, end, isLoop, delegate(SsSprite sprite)
           {
               if(finishCallback != null)
                {
                    finishCallback();
                }
           });
        }
        else if(finishCallback != null)
        {
            finishCallback();
        }
    }

    public void Stop()
    {
        this.StopSprite();
    }

    public void Pause()
    {
        if (this.IsInitialized)
        {
            this.m_sprite.Pause();
        }
    }

    /// <summary>
    /// Calls the sprite's Play without resetting range, frame or callback, so playback continues
    /// from where Pause left it.
    /// </summary>
    public void Resume()
    {
        if (this.IsInitialized)
        {
            this.m_sprite.Play();
        }
    }

    public void In(Action finishCallback = null)
    {
        if (!this.IsInitialized)
        {
            return;
        }
        if (this.m_type != PlayType.InLoopOut)
        {
            return;
        }

        // When the intro finishes, the looping middle starts before the caller's callback runs.
        this.PlaySprite(this.m_inFrame, this.m_loopFrame - 1, false, delegate(SsSprite sprite)
        {
            this.Loop();

            if (finishCallback != null)
            {
                finishCallback();
            }
        });
    }

    public void Loop()
    {
        if (!this.IsInitialized)
        {
            return;
        }
        if (this.m_type != PlayType.InLoopOut)
        {
            return;
        }

        // No finish callback: PlayCount 0 marks this section as looping until another PlaySprite
        // or Stop replaces it.
        this.PlaySprite(this.m_loopFrame, this.m_outFrame - 1, true, null);
    }

    public void Out(Action finishCallback = null)
    {
        if (!this.IsInitialized)
        {
            return;
        }
        if (this.m_type != PlayType.InLoopOut)
        {
            return;
        }

        // After the outro the player stops, which also hides the renderer, before the caller is
        // notified.
        this.PlaySprite(this.m_outFrame, this.GetMaxFrame(), false, delegate(SsSprite sprite)
        {
            this.Stop();

            if (finishCallback != null)
            {
                finishCallback();
            }
        });
    }

    public void ForceUpdate()
    {
        if (this.IsInitialized)
        {
            this.m_sprite.UpdateAlways(true);
        }
    }

    public void SetPosition(Vector3 position)
    {
        if (this.IsInitialized)
        {
            this.m_sprite.transform.localPosition = position;
        }
    }

    public void SetRotation(Quaternion rotation)
    {
        if (this.IsInitialized)
        {
            this.m_sprite.transform.localRotation = rotation;
        }
    }

    public void SetRotationZ(float rotation)
    {
        this.SetRotation(Quaternion.AngleAxis(rotation, new Vector3(0.0f, 0.0f, 1.0f)));
    }

    public void SetScale(Vector3 scale)
    {
        if (this.IsInitialized)
        {
            this.m_sprite.transform.localScale = scale;
        }
    }

    public void SetColor(Color color)
    {
        if (this.IsInitialized)
        {
            // The previous colour materials are destroyed first so repeated calls do not pile up
            // copies.
            SpriteStudioAnimUtility.DestroyMaterialList(this.m_changeMaterialList);
            this.m_changeMaterialList = SpriteStudioAnimUtility.SetSSAnimColor(this.m_sprite, color, null);
        }
    }

    public void SetSpeed(float speed)
    {
        if (this.IsInitialized)
        {
            this.m_sprite.Speed = speed;
        }
    }

    public void SetFrame(float frame)
    {
        if (this.IsInitialized)
        {
            this.m_sprite.AnimFrame = frame;
        }
    }

    /// <summary>
    /// The renderer shows only while visible and playing; when not playing the flag is just stored
    /// and applied by the next PlaySprite.
    /// </summary>
    public void SetVisible(bool flg)
    {
        this.m_isVisible = flg;
        if (this.IsInitialized)
        {
            this.m_spriteRenderer.enabled = (this.m_isVisible && this.IsPlaying);
        }
    }

    /// <summary>
    /// flg is passed straight to SetPartsFixedHide; unknown part names are ignored.
    /// </summary>
    public void SetPartsVisible(string partsName, bool flg)
    {
        if (this.IsInitialized)
        {
            SsPart parts = this.m_sprite.GetPart(partsName);
            if (parts != null)
            {
                parts.SetPartsFixedHide(flg);
            }
        }
    }

    public void ReplaceDuplicatesSSAnimMatListTexture2D(Texture2D tex, string dummyMatName)
    {
        if (this.IsInitialized)
        {
            this.DestroyDuplicatesMaterialList();
            this.m_duplicatesMatList = SpriteStudioAnimUtility.ReplaceDuplicatesSSAnimMatListTexture2D(this.Sprite, tex, dummyMatName);
        }
    }


    /// <summary>
    /// Reassigns the stored clip, then only when a screen manager exists and uses asset bundles
    /// swaps each image's texture for the screen texture with the same base file name and calls
    /// SetSpecialRenderQueue; otherwise it returns before both.
    /// </summary>
    public void Apply()
    {
        if (this.m_animation != null)
        {
            this.SetAnimation(this.m_animation);

            if(this.ScreenManager == null)
            {
                return;
            }
            if(!this.ScreenManager.IsUseAssetBundle)
            {
                return;
            }

            foreach (SsImageFile image in this.m_sprite.Animation.ImageList)
            {
                string texturename = Path.GetFileNameWithoutExtension(image.path);

                if(string.IsNullOrEmpty(texturename))
                {
                    continue;
                }

                Texture tex = this.ScreenManager.GetScreenTexture(texturename);
                if(tex == null)
                {
                    continue;
                }

                image.texture = tex as Texture2D;

                foreach (Material mat in image.materials)
                {
                    if (mat == null)
                    {
                        continue;
                    }

                    // Removes the shader-derived suffix from the material name: for shader
                    // "Ss/Alpha" the suffix is "_Mat_Alpha", so material "chara_Mat_Alpha" gives
                    // "chara", which must equal the texture name for mainTexture to be replaced.
                    string name = mat.name.Replace(mat.shader.name.Replace("Ss/", "_Mat_"), string.Empty);

                    if (texturename.CompareTo(name) == 0)
                    {
                        mat.mainTexture = tex;
                    }
                }
            }

            this.m_uiParts.SetSpecialRenderQueue();
        }
    }

    /// <summary>
    /// Replaces AnimationFinished on every call, so a callback from an earlier run cannot fire for
    /// this one; a null callback clears it.
    /// </summary>
    void PlaySprite(int start, int end, bool isLoop, SsSprite.AnimationCallback finishCallback)
    {
        if (this.IsInitialized)
        {
            this.m_isPlaying = true;
            this.m_sprite.enabled = true;
            this.m_spriteRenderer.enabled = this.m_isVisible;
            this.m_sprite._endAnimeFrame = end;
            this.m_sprite._startAnimeFrame = start;
            this.m_sprite.AnimFrame = start;
            this.m_sprite.PlayCount = (isLoop) ? 0 : 1;
            this.m_sprite.AnimationFinished = finishCallback;
            this.m_sprite.UpdateAlways(true);

            this.m_sprite.Play();
        }
    }

    /// <summary>
    /// Restores the full 0..GetMaxFrame() range and disables both sprite and renderer; m_isVisible
    /// is left as is so visibility survives the stop.
    /// </summary>
    void StopSprite()
    {
        if (this.IsInitialized)
        {
            this.m_sprite._endAnimeFrame = this.GetMaxFrame();
            this.m_sprite._startAnimeFrame = 0;
            this.m_isPlaying = false;
            this.m_sprite.enabled = false;
            this.m_spriteRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Nulls the list after destroying its entries, so a second call does nothing.
    /// </summary>
    void DestroyDuplicatesMaterialList()
    {
        if (this.m_duplicatesMatList != null)
        {
            for (int i = 0; i < this.m_duplicatesMatList.Count; i++)
            {
                if (this.m_duplicatesMatList[i] != null)
                {
                    UnityEngine.Object.Destroy(this.m_duplicatesMatList[i]);
                }
            }
            this.m_duplicatesMatList = null;
        }
    }
}
