/*
 * Holds one skill's settings in private fields behind plain get/set pairs: ids, type, range,
 * timer, effect and sound ids, animation name, and a base power with a spread. GetPower is the
 * only accessor that does more than store or return a value. It rolls a fresh random power on
 * every call from the power and absolute fields.
 */
using System;
using UnityEngine;

public class CharacterSkill {

	private int skillId;

	private SkillType skillType;

	private SkillRange skillRange;

	private int power;

	private int timer;

	private int absolute;

	private int effectNo;

	private string waitEffectId;

	private string attackEffectId;

	private string damageEffectId;

	private string waitSeId;

	private string attackSeId;

	private string damageSeId;

	private string skillAnimName;

	public void SetSkillAnimName (string name){
		skillAnimName = name;

	}

	public string GetSkillAnimName (){
		return skillAnimName;
	}



	public void SetSkillId (int skillId){
		this.skillId = skillId;
	}

	public int GetSkillId (){
		return skillId;
	}

	public void SetSkillType (SkillType skillType){
		this.skillType = skillType;
	}

	public SkillType GetSkillType (){
		return skillType;
	}

	public void SetSkillRange (SkillRange skillRange){
		this.skillRange = skillRange;
	}

	public SkillRange GetSkillRange (){
		return skillRange;
	}

	public void SetPower (int power){
		this.power = power;
	}

	/// <summary>
	/// Picks a random value from power minus absolute to power plus absolute, raising the lower end
	/// to 1 when it would be zero or less. For example, power 10 and absolute 3 give 7 to 13, while
	/// power 2 and absolute 5 give 1 to 7.
	/// </summary>
	public int GetPower (){
		int minPower = power - absolute;
		int maxPower = power + absolute;

		if (0 >= minPower) {
			minPower = 1;
		}

		// The integer overload of UnityEngine.Random.Range excludes its maximum, so one is added
		// to make maxPower reachable.
		int calcPower = UnityEngine.Random.Range(minPower,maxPower+1);
		return calcPower;
	}

	public void SetTimer (int timer){
		this.timer = timer;

	}

	public int GetTimer (){
		return timer;
	}

	public void SetWaitEffectId (string id){
		waitEffectId = id;
	}

	public string GetWaitEffectId (){
		return waitEffectId;
	}

	public void SetAttackEffectId (string id){
		attackEffectId = id;
	}

	public string GetAttackEffectId (){
		return attackEffectId;
	}

	public void SetDamageEffectId (string id){
		damageEffectId = id;
	}

	public string GetDamageEffectId (){
		return damageEffectId;
	}

	public void SetWaitSeId (string id) {
		waitSeId = id;
	}

	public string GetWaitSeId () {
		return waitSeId;
	}

	public void SetAttackSeId (string id) {
		attackSeId = id;
	}

	public string GetAttackSeId () {
		return attackSeId;
	}
	
	public void SetDamageSeId (string id) {
		damageSeId = id;
	}
	
	public string GetDamageSeId () {
		return damageSeId;
	}

	public void SetAbsolute (int absolute) {
		this.absolute = absolute;
	}
	
	public int GetAbsolute () {
		return absolute;
	}
}
