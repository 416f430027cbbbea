/// <summary>
/// What a banner, mission or web page link does. The server sends the number as "actionType".
/// Numbers start at 1, so an absent or 0 action (a banner without a link) does nothing.
/// </summary>
public enum LinkActionType
{
	inAppJumpScene = 1,		// アプリ内ページ (code はシーン名)
	inAppCommand = 2,		// アプリ内コマンド (code はコマンド名)
	outAppUrl = 3,			// アプリ外Webページ (code は URL)
}
