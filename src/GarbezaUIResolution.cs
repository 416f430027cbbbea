/*
 * Converts between device screen pixels and the fixed 1136x640 design resolution, scaling by width
 * and correcting for aspect ratios that differ from the design. Every member is static and reads
 * Screen on each call, so results follow resolution changes.
 */
using UnityEngine;

public class GarbezaUIResolution
{
	//----------------------------------------
	// 定数宣言
	//----------------------------------------
	private const float m_touchMargin = 5f; // タッチ時のマージン
	
	//----------------------------------------
	// const型の変数宣言
	//---------------------------------------- 
	private static readonly Vector2 m_baseSize = new Vector2(1136, 640); // ゲーム内で定めた原本の解像度
	
	//----------------------------------------
	// プロパティ
	//----------------------------------------
	public static float TouchMargin
	{
		get { return m_touchMargin; }
	}
	
	// 原本の解像度を取得する
	public static Vector2 BaseSize
	{
		get { return m_baseSize; }
	}
	
	// UIの中心点
	public static Vector2 BaseCenter
	{
		get { return BaseSize * 0.5f; }
	}
	
	// 画面の解像度を取得する
	public static Vector2 ScreenSize
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}
	
	// 実際の画面の中心点
	public static Vector2 ScreenCenter
	{
		get { return ScreenSize * 0.5f; }
	}
	
	// ゲーム内の解像度と実際の解像度の差分を取得
	public static float ResolutionRateX
	{
		// Example: a 2272-pixel-wide screen gives 2.
		get { return (ScreenSize.x / BaseSize.x); }
	}
	
	public static float ResolutionRateY
	{
		get { return (ScreenSize.y / BaseSize.y); }
	}
	
	// ゲーム内の解像度に基づく、アスペクト比を算出
	public static float BaseAspectX
	{
		get { return m_baseSize.x / m_baseSize.y; }
	}
	
	public static float BaseAspectY
	{
		get { return m_baseSize.y / m_baseSize.x; }
	}
	
	// 実解像度に基づくアスペクト比を算出
	public static float ScreenAspectX
	{
		get { return (float)Screen.width / (float)Screen.height; }
	}
	
	public static float ScreenAspectY
	{
		get { return (float)Screen.height / (float)Screen.width; }
	}
	
	// 現在のアスペクト比と基本アスペクト比の差を取得
	public static float AspectRateX
	{
		get
		{
			// Above 1 for screens wider than 1136:640, below 1 for narrower ones.
			return ScreenAspectX / BaseAspectX;
		}
	}
	
	public static float AspectRateY
	{
		get
		{
			return ScreenAspectY / BaseAspectY;
		}
	}
	
	// 画面のY軸方向の余りを取得する
	public static float DifferenceScreenHeight
	{
		// Design-space height left over when width is matched; e.g. 2272x1704 gives 1704/2 - 640 =
		// 212, and wider screens clamp to 0.
		get { return Mathf.Clamp(ScreenSize.y / ResolutionRateX - BaseSize.y, 0f, float.MaxValue); }
	}
	
	//----------------------------------------
	// Public function
	//---------------------------------------- 
	// 実解像度からゲーム内解像度に機体から返還する
	public static Vector2 ToBaseSizeDelta(Vector2 onDragDelta)
	{
		// Aspect rates below 1 clamp to 1, so narrower screens scale by width only (on 2272x1704 a
		// 100-pixel drag becomes 50); on wider screens the divisor works out to screen height /
		// 640.
		Vector2 calculatedValue;
		
		// アスペクト比を考慮した処理
		calculatedValue = onDragDelta / (ResolutionRateX / Mathf.Clamp(AspectRateX, 1, float.MaxValue));
		
		return calculatedValue;
	}
	
	// ワールド座標をスクリーン座標に変換する
	public static Vector2 WorldToScreen(Vector3 world, Camera camera)
	{
		// Without a camera the centre point, zero, is returned.
		if(camera == null)
		{
			return Vector2.zero;
		}
		
		// カメラから見たスクリーン上の座標を求める
		Vector2 screen = camera.WorldToScreenPoint(world);
		// スクリーン上の座標を左下中央基準から画面中央基準に変換する
		screen -= new Vector2(Screen.width, Screen.height) * 0.5f;
		// スクリーンサイズを基本解像度に置き換える
		screen /= ResolutionRateX;
		// アスペクト比の補正値で対応する
		screen *= Mathf.Clamp(AspectRateX, 1, float.MaxValue);
		
		// The point is measured from the screen centre and scaled the same way as ToBaseSizeDelta.
		return screen;
	}
}
