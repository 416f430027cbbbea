/*
 * Shows one dropped item, with its name label, rarity and an icon slot, and fades all its widgets
 * in or out together. CreateUI instantiates the prefab and attaches the component, Awake locates
 * the child parts, and SetParameter fills them from an ItemData. InitTwAlpha must run before
 * either AlphaListAll method, because it builds the paired tween and widget lists those methods
 * index together.
 */
using UnityEngine;
using System.Collections.Generic;

#region [コイン以外]アイコンのサイズで引っ張れるイベントの表示用クラス


public class EventDropInfoUI : MonoBehaviour
{
	#region Property
	/// <summary>
	/// アイコンのクラスを外部書き換え出来るようにする処理（その判定用 例　武器のアイコンとか）
	/// </summary>
	public BaseIconUI IconUI { get; set; }

	/// <summary>
	/// アイコンを表示するオブジェクトの位置
	/// </summary>
    public GameObject IconPos { get; private set; }

	/// <summary>
	/// 名前
	/// </summary>
	public UILabel Name { get; private set; }

	public ItemRarityUI RarityUI { get; private set; }
	public ItemData NowItemData { get; private set; }

	private List<TweenAlpha> TwAlphaList { get; set; }
	private List<UIWidget> UIWidgetList { get; set; }
	#endregion
	
	// Use this for initialization
	void Awake()
	{
		//------------------ Root Property References. ------------//
		GameObject retObj = null;
		UILabel retUILabel;
		ItemRarityUI retCreateRarity;

		// A failed lookup ends Awake early, leaving that property and every later one null;
		// IconPos is found last.
		var retResult = Utility.FindChildNullCheck(transform, "Name", out retObj);
		retResult &= Utility.ComponentNullCheck<UILabel>( retObj, out retUILabel);

		if (!retResult)
			return;
		Name = retUILabel;

		retResult = Utility.FindChildNullCheck(transform, "ItemRarityUI", out retObj);
		retResult &= Utility.ComponentNullCheck(retObj, out retCreateRarity);

		if (!retResult)
			return;
		RarityUI = retCreateRarity;


		retResult = Utility.FindChildNullCheck(transform, "IconPosition",out retObj);
		
		if (!retResult)
			return;
		
        IconPos = retObj;
	}

	public void SetParameter(ItemData iData)
	{
		NowItemData = iData;

		Name.text = NowItemData.Name;
		RarityUI.SetRarity(NowItemData.Rarity, 0);
	}

	public void InitTwAlpha()
	{
		TwAlphaList = new List<TweenAlpha>();
		UIWidgetList = new List<UIWidget>();

		// 透明なUIWidgetを有効にしつつtweenAlphaが反映されないようにする
		gameObject.SetActive(true);
		// GetComponentsInChildren without includeInactive skips inactive objects, which is why the
		// object was activated first. Each tween is left disabled, so nothing fades until a play
		// call.
		var uiWidgetList = gameObject.GetComponentsInChildren<UIWidget>();
		for( int i = 0; i < uiWidgetList.Length; ++i) {
			// Every widget gets a play-once, 0.3 s TweenAlpha starting from alpha 0. Index i in
			// TwAlphaList and in UIWidgetList refers to the same widget.
			var retAddComponent = Utility.SetComponent<TweenAlpha> (uiWidgetList[i].gameObject);

			retAddComponent.style = UITweener.Style.Once;
			retAddComponent.duration = 0.3f;

			retAddComponent.from = 0.0f;
			retAddComponent.enabled = false;

			TwAlphaList.Add(retAddComponent);
			UIWidgetList.Add((UIWidget)uiWidgetList[i]);
		}
	}

	public void AlphaListAllPlayForward(bool IsAnimation = true, System.Action finishCallback = null)
	{
		// Only the tween at index 0 carries finishCallback, so the callback fires once rather than
		// once per widget; with an empty list it never fires.
		for (int i = 0; i < TwAlphaList.Count; ++i)
		{
			if (! IsAnimation)	//アニメーションしなくていい
			{
				// Without animation, each widget jumps straight to the tween's end alpha, and
				// tweenFactor is set to 1 so a later reverse starts from the end.
				TwAlphaList[i].value = TwAlphaList[i].to;
				UIWidgetList[i].alpha = TwAlphaList[i].to;
				TwAlphaList[i].tweenFactor = 1f;
				
				if (i == 0 && finishCallback != null)
					finishCallback();
				
				continue;
			}

			if (i == 0)	//すべての最初だけコールバックする
			{
				EventDelegate retDelegate = new EventDelegate(() =>
                {
						if (finishCallback != null)
							finishCallback();

				});

				retDelegate.oneShot = true;
				TwAlphaList[i].SetOnFinished(retDelegate);
			}


			TwAlphaList[i].PlayForward();

		}
	}

	public void AlphaListAllPlayReverse(bool IsAnimation = true, System.Action finishCallback = null)
	{
		for (int i = 0; i < TwAlphaList.Count; ++i)
		{
			//アニメーションしなくていい
			if (! IsAnimation)
			{
				// The no-animation path mirrors the forward one: alpha jumps to from and
				// tweenFactor to 0.
				TwAlphaList[i].value = TwAlphaList[i].from;
				UIWidgetList[i].alpha = TwAlphaList[i].from;
				TwAlphaList[i].tweenFactor = 0f;
				
				if (i == 0 && finishCallback != null)
					finishCallback();
				
				continue;
			}
			
			if( i == 0 ) {

				//すべての最初だけコールバックする
				EventDelegate retDelegate = new EventDelegate(() => {
					if (finishCallback != null)
						finishCallback();
				}) ;

				retDelegate.oneShot = true;

				TwAlphaList[i].SetOnFinished(retDelegate);

			}

			TwAlphaList[i].PlayReverse();
			
		}
	}


	#region Static
	/// <summary>
	/// EventList用のポップアップ群
	/// </summary>
	/// <param name="parentObj">Parent object.</param>
	/// <param name="name">Name.</param>
	public static EventDropInfoUI CreateUI(GameObject parentObj, string name = default(string))
	{
		EventDropInfoUI retClass = null;

		//ネームがデフォルトなら
		if(string.IsNullOrEmpty(name))
			name = "EventDropInfoUI";

		GameObject retObj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.SELECTSTAGE_RESOURCE_PATH + "EventDropInfoUI");
		if (retObj == null) 
		{
			Console.LogError ("Miss EventListUIObj Create");
			return null;
		}
		
		retClass = Utility.SetComponent<EventDropInfoUI>(retObj);
		return retClass;
	}
	#endregion
}
#endregion
