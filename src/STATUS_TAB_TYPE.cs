/// <summary>
/// The tabs of a character's detail view: status, weapon, costume.
/// CHARA is 0 so that a field never set (StaticGameVarbs.SelectCharaDetailTabType) reads as the first tab.
/// </summary>
public enum STATUS_TAB_TYPE
{
	CHARA = 0,
	WEAPON,
	COSTUME,
}
