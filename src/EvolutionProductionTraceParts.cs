/*
 * Makes an item icon follow a sprite tracer. Each LateUpdate, and on demand through ForceUpdate,
 * it advances the tracer and copies its position, rotation, scale and alpha onto the icon. Set
 * must supply both objects before anything is copied.
 */
using UnityEngine;

//! 集まったオーラUIが飛んで行ってくっつくアニメーションを再生する為の部品クラス
public class EvolutionProductionTraceParts : MonoBehaviour
{
	private EvolutionItemIconUI m_iconUI;
	private GarbezaSsSpriteTracer m_tracer;
	
	//! 更新
	private void LateUpdate()
	{
		ForceUpdate();
	}
	
	public void Set( EvolutionItemIconUI iconUI, GarbezaSsSpriteTracer tracer )
	{
		m_iconUI = iconUI;
		m_tracer = tracer;
	}
	
	//! 強制トレース( 主にヒエラルキ配置後の親子づけの反映前にトレースを行う為 )
	public void ForceUpdate()
	{
		if ( m_tracer != null ) {
			m_tracer.ForceUpdate();
		}
		Trace();
	}
	
	public void SetVisible( bool isVisible )
	{
		m_iconUI.IconTex.enabled = isVisible;
	}
	
	//! トレース
	private void Trace()
	{
		if ( m_iconUI != null && m_tracer != null ) {
			m_iconUI.transform.localPosition = m_tracer.Position;
			m_iconUI.transform.localRotation = m_tracer.RotationQuaternion;
			m_iconUI.transform.localScale = m_tracer.Scale;
			m_iconUI.IconTex.alpha = m_tracer.Alpha;
		}
	}
}
