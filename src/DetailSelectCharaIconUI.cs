/*
 * Drives one character icon in a selection list. Awake finds the button, the flash sprite, the
 * face texture and the overlay for a character not owned under the button root, and makes a
 * private copy of a sepia material. SetCharaIcon fills the face from
 * StaticGameVarbs.CharaIconTexCache. SetSepiaActive, SetBlankActive and SetFlashEnabled toggle the
 * visual states. The copied material stays alive until DestroyMaterial is called.
 */
using UnityEngine;

//////////////////////////
///<summary>キャラ選択をした際のキャラアイコン部分のクラス</summary>
//////////////////////////
public class DetailSelectCharaIconUI : MonoBehaviour
{
    //=======フィールド=========================
    //==========================================
    /// <summary>セピアエフェクト用パス</summary>
    private const string SEPIA_PATH = "2D/2DEffect/Sepia/SepiaMat";

    /// <summary>通常表示のカラー値変更しているパラメータ</summary>
    private const string NORMAL_COLOR_STR = "_ColorNormal";

    /// <summary>フラッシュ</summary>
    private UISprite m_flash;

    /// <summary>キャラクター顔テクスチャ</summary>
    private UITexture m_icon;

    /// <summary>指定キャラアイコンが現在未所持になっている画像</summary>
    private GameObject m_blankAll;

    /// <summary>セピアエフェクト用マテリアル</summary>
    private Material m_sepiaMat;

    //=======プロパティ=========================
    //==========================================
    /// <summary>GarbezaUIボタンクラス</summary>
    public GarbezaUIButton Btn { get; private set; }

    //=======メンバ関数=========================
    //==========================================
    private void Awake()
    {
        GarbezaUIButton button = null;
        bool ret = Utility.ComponentNullCheck<GarbezaUIButton>(gameObject, out button);
        // Btn is assigned only after every child is found. A missing child leaves Btn null and the
        // sepia copy uncreated.
        if (ret == false) return;
        ret = Utility.FindChildAndComponentNullCheck<UISprite>(button.Root, "Flash", out m_flash);
        if (ret == false) return;
        ret = Utility.FindChildAndComponentNullCheck<UITexture>(button.Root, "Texture", out m_icon);
        if (ret == false) return;
        ret = Utility.FindChildNullCheck(button.Root.transform, "NonAll", out m_blankAll);
        if (ret == false) return;

        Btn = button;
	    
        // 破棄時消してね
        Material sepiaMat = Resources.Load(SEPIA_PATH) as Material;
        // The loaded asset is copied so that each icon can change its own shader value, and the
        // loaded original is unloaded right away. Only DestroyMaterial frees the copy.
        m_sepiaMat = Instantiate(sepiaMat) as Material;
        Resources.UnloadAsset(sepiaMat);
    } // Awake()

    /// <summary>キャラクターのアイコンをセットする/summary>
    public void SetCharaIcon(string IconName)
    {
        if (StaticGameVarbs.CharaIconTexCache.ContainsKey(IconName) == false)
            Console.LogError("SetCharaIcon CharaIconTexCache.ContainsKey Error IconName = " + IconName);

        m_icon.mainTexture = StaticGameVarbs.CharaIconTexCache[IconName];
    }

    /// <summary>指定キャラアイコンが現在未所持になっている画像のアクティブをセットする/summary>
    /// <param name="tf">アクティブ化フラグ</param>
    public void SetBlankActive(bool tf)
    {
        if (m_blankAll == null)
            Console.LogError("SetBlankActive m_blankAll = null");

        m_blankAll.SetActive(tf);
    } // SetBlankActive()

    /// <summary>セピアエフェクトのアクティブをセットする/summary>
    /// <param name="tf">アクティブ化フラグ</param>
    public void SetSepiaActive(bool tf)
    {
        // When tf is true the method writes 0 to _ColorNormal, and when tf is false it writes 1,
        // so the shader value is the inverse of the flag.
        float flag = 1f;
        if (tf) flag = 0f;

        if (m_icon.material == null)
        {
            // The sepia copy is attached only when the texture has no material yet. An existing
            // material is kept and changed only if it has _ColorNormal.
            m_icon.material = m_sepiaMat;
        }

        // このスクリプトがアタッチされた時点ではマテリアルの情報が取得できないため、
        // 念のためにここでセピアエフェクトを適用させるフラグの操作する
        if (m_icon.material.HasProperty(NORMAL_COLOR_STR))
        {
            m_icon.material.SetFloat(NORMAL_COLOR_STR, flag);
        }
    } // SetSepiaActive()

    /// <summary>UIFlashエフェクトをアクティブ化する/summary>
    /// <param name="tf">アクティブ化フラグ</param>
    public void SetFlashEnabled(bool tf)
    {
        if (m_flash == null)
            Console.LogError("SetFlashEnabled m_flash = null");

        // Only the sprite component is enabled or disabled; the active state of its GameObject is
        // left alone.
        m_flash.enabled = tf;
    } // SetFlashEnabled()

    /// <summary>マテリアル削除/summary>
    public void DestroyMaterial()
    {
        if (m_sepiaMat == null) return;
        Destroy(m_sepiaMat);
        // Setting the field to null makes a second call return early instead of destroying the
        // material again.
        m_sepiaMat = null;
    } // DestroyMaterial()
} // public class DetailSelectCharaIconUI : MonoBehaviour
