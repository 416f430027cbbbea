/*
 * Home-screen banner. InitializeUI instantiates the banner prefab under a parent and attaches this
 * component. Awake then finds the BannerButton child and its Root/BannerTexture child, and puts an
 * image loader on the texture. SetParameter names the button after its index and starts loading
 * the banner image from the data's URL.
 */
using System;

using UnityEngine;

/// <summary>
/// ホーム画面　バナーUI
/// </summary>
public class HomeBannerUI : MonoBehaviour {

	/// <summary>
	/// プロパティ
	/// </summary>
	public GarbezaUIButton BannerBtn { get; private set; }				// バナーボタン
	public UITexture BannerTex { get; private set; }				// バナー用テクスチャ
	public WWWImageLoader ImgLoader { get; private set; }			// バナー用　画像ファイル読み込み

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        GarbezaUIButton btn; UITexture tex; GameObject findObj;

		// バナーボタン
        if (Utility.FindChildNullCheck(gameObject.transform, "BannerButton", out findObj))
        {
            // If the component is missing, Awake returns early and the properties stay null.
            if ( !Utility.ComponentNullCheck<GarbezaUIButton>(findObj, out btn) )
                return;
            BannerBtn = btn;
        }

        if (Utility.FindChildNullCheck(BannerBtn.transform, "Root/BannerTexture", out findObj))
        {
            if ( !Utility.ComponentNullCheck<UITexture>(findObj, out tex) )
                return;

            // 画像のロード
            BannerTex = tex;
            ImgLoader = Utility.SetComponent<WWWImageLoader>(BannerTex.gameObject);
        }
    }

	/// <summary>
	/// HomeBannerUIの初期化
	/// </summary>
	/// <param name="parentObj"></param>
	public static HomeBannerUI InitializeUI(GameObject parentObj, string name = null)
	{
		HomeBannerUI ui = null;
		// A null or empty name falls back to "HomeBannerUI".
		if (string.IsNullOrEmpty(name))
		{
			name = "HomeBannerUI";
		}
		GameObject createObj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.VIEW_RESOURCE_PATH + "HomeBanner_Org");

		// Returns null if the prefab could not be created, so callers must check the result.
		if (createObj == null)
		{
			Console.LogError("Faild to HomeBannerUI Initialized.", true);
			return null;		// 生成に失敗したら終了
		}
		ui = Utility.SetComponent<HomeBannerUI>(createObj);
		return ui;
	}

	/// <summary>
	/// ホーム画面　バナーのパラメータをセット
	/// </summary>
	/// <param name="index">バナー番号</param>
	/// <param name="bData">バナーデータ</param>
	public void SetParameter(int index, BannerData bData)
	{
		// The index gives each button a distinct name; for example, index 2 becomes "bannerBtn_2".
		BannerBtn.name = string.Format("bannerBtn_{0}", index);

		// URLの画像を読み込む
		ImgLoader.Initialize( bData.ImageUrl, null, null);
	}
}
