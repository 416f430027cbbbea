/// <summary>
/// The kinds of story event command, one for each command that StoryEventManager reads from a
/// script, in the order of its command table.
/// </summary>
public enum StoryEventCommandType
{
	Initialize,		// 初期化
	Talk,			// 会話
	PlayBGM,		// BGM再生
	StopBGM,		// BGM停止
	PlaySE,			// SE再生
	PlayVoice,		// ボイス再生
	Tap,			// タップ
	TalkTap,		// 会話タップ待ち
	Wait,			// ウェイト
	Action,			// アクション
	Clear,			// クリア
}
