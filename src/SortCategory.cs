/// <summary>
/// What an item or shop list is sorted by. The number is saved with the sort/filter settings
/// (SortFilterLoadSave), so the values keep their order; it follows the sort text ids
/// txt_sort_0001 (Obtaining) to txt_sort_0021 (SaleStartDate).
/// </summary>
public enum SortCategory
{
	Obtaining = 0,		// 入手順
	Rarity,				// レア度
	Level,				// レベル
	Attack,				// 攻撃力
	AttackType,			// 攻撃タイプ
	AttackSpeed,		// 攻撃速度
	Range,				// 射程
	Grade,				// グレード
	UnitSize,			// ユニットサイズ
	UnitHp,				// ユニットHP
	UnitAttack,			// ユニット攻撃力
	UnitDefense,		// ユニット防御力
	UnitSpeed,			// ユニット移動速度
	Hp,					// HP
	Defense,			// 防御力
	Ability,			// アビリティ
	Exp,				// 獲得経験値
	PictureBookID,		// 図鑑番号
	SalePrice,			// 売却額
	Price,				// 価格
	SaleStartDate,		// 販売開始日
	/// <summary>
	/// The number of categories; a sort menu uses it for "nothing chosen yet".
	/// </summary>
	Length,
	/// <summary>
	/// No sort (the shop before its settings are read).
	/// </summary>
	None,
}
