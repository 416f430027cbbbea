using UnityEngine;
 
/// <summary>
/// シーン：ギルド画面
/// </summary>
public class SceneGuild : SceneBase
{
	// シーン生成時のみ一回だけ呼ばれる処理を記述します
	protected override void OnCreate()
	{
		// 画面クリア&外見を生成
		Toolbox.Get< GarbezaScreenManager >().SetScreen("ScreenGuild", null, null);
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
}
