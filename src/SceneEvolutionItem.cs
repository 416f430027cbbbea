using System;
using UnityEngine;
 
/// <summary>
/// シーン：エボリューションアイテム画面
/// </summary>
public class SceneEvolutionItem : SceneBase
{
	// シーン生成時のみ一回だけ呼ばれる処理を記述します
	protected override void OnCreate()
	{
		PvCountSetter.SetIncrement( PvCountTypes.EquipEvoMaterial );
		
		// 画面クリア&外見を生成
		Toolbox.Get< GarbezaScreenManager >().SetScreen( "ScreenEvolutionItem", null, null );
	}
	
	// 初期化処理
	// Initialize 結果が true と OnStart が呼ばれます
	// 時間のかかる処理が行われる場合、Initialize を継続し false を戻したのちコルーチンで処理を行い
	// 終了時に true を戻すと次のフェーズに移行します
	protected override bool OnInitialize()
	{
		return true;
	}

	// 開始処理
	// この関数から trueで抜けると OnUpdate が毎フレーム呼ばれシーンがアクティブになります
	protected override bool OnStart()
	{
		ScreenMaskFade.FadeResume( FadeType.NoneSelected );

		return true;
	}
	
	// 更新処理
	// シーンがアクティブな間、毎フレーム呼ばれる処理を記述します
	protected override void OnUpdate()
	{
	}
	
	// 終了処理
	// falseを戻しつづけているとずっと切り替わりません。
	// フェードアウトなどの処理を行う場合は、待ってから true を戻すと次のフェーズに移行します
	protected override bool OnTerminate()
	{
		Toolbox.Get< GarbezaScreenManager >().ClearScreen();

		return true;
	}

	// サーバ通信成功後
	public void	ResponsedEvolutionItem( bool fSuccess )
	{
		ScreenManager.SetEventReceiver(true);
		if( fSuccess )
		{
			Console.Log( "進化素材交換成功" );
		}

		// The current screen may no longer be the exchange screen when the reply arrives, hence
		// the type check.
		ScreenEvolutionItem screen = Toolbox.Get< GarbezaScreenManager >().CurrentScreen as ScreenEvolutionItem;
		if( screen != null ) {
			screen.FinishConversion( fSuccess );
		} else {
			Console.LogError( "Current Screen Not ScreenEvolutionItem" );
		}
	}
}
