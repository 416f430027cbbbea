/*
 * Relays string commands of the form "method,argument" through Unity's SendMessage. They go to
 * components on this GameObject, on its parent's GameObject, or on the current battle scene. The
 * text before the first comma names the method, and everything after it, commas included, becomes
 * the single string argument. OnEvent and OnSe accept a string and do nothing.
 */
using UnityEngine;
using System;

public class MotionEvent : MonoBehaviour
{
	public void OnEvent(string e)
	{
	}

	public void OnSe(string id)
	{
	}
	
	public void OnSendMessage(string e)
	{
		// e must contain a comma. For "Hit,12,3", st[0] is "Hit" and the Substring skips those 3
		// characters and the comma, passing "12,3". DontRequireReceiver keeps a missing method
		// from raising an error.
		string[] st = e.Split(',');
		SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnSendDamage(string e)
	{
		string[] st = e.Split(',');
		SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnSendEffect(string e)
	{
		string[] st = e.Split(',');
		SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnSendSe(string e)
	{
		string[] st = e.Split(',');
		SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}

	public void OnSendSkillPower(string e)
	{
		string[] st = e.Split(',');
		SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}

	public void OnSendSkillEffect(string e)
	{
		string[] st = e.Split(',');
		SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnSendDamageToParent(string e)
	{
		string[] st = e.Split(',');
		// Transform.SendMessage targets the parent's GameObject, so the method runs on the
		// parent's components, not this object's.
		Transform rootAnimationObject = transform.parent;
		rootAnimationObject.SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnSendEffectToParent(string e)
	{
		string[] st = e.Split(',');
		Transform rootAnimationObject = transform.parent;
		rootAnimationObject.SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnSendSeToParent(string e)
	{
		string[] st = e.Split(',');
		Transform rootAnimationObject = transform.parent;
		rootAnimationObject.SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnSendAttackEffect(string e)
	{
		string[] st = e.Split(',');
		SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnSendAttackEffectToParent(string e)
	{
		string[] st = e.Split(',');
		Transform rootAnimationObject = transform.parent;
		rootAnimationObject.SendMessage( st[0], e.Substring( st[0].Length+1, e.Length- (st[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnSendEffectFinish(string e)
	{
		string[] strs = e.Split(',');
		// The cast uses as, so the current scene must be a BaseSceneBattle for the message to go
		// anywhere.
		BaseSceneBattle baseSceneBattle = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;
		baseSceneBattle.SendMessage( strs[0], e.Substring( strs[0].Length+1, e.Length- (strs[0].Length+1) ), SendMessageOptions.DontRequireReceiver );
	}
}
