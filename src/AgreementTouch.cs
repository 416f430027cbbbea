/*
 * Forwards the OnClick message on its object to one assigned callback, if any.
 */
using UnityEngine;
using System;

public class AgreementTouch : MonoBehaviour {
	
	// クリック通知受け取り用アクション
	private Action m_ClickAction;
	
	public Action ClickCallback { set { m_ClickAction = value; } }
	
	void OnClick() {
		if(m_ClickAction != null) m_ClickAction();
	}
	
}
