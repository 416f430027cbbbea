/// <summary>
/// The list screens whose sort/filter settings are saved, one entry each. The saved data is keyed by
/// the member's name; Count is the number of screens and must stay last.
/// </summary>
public enum SortFilterSeveSceneCategory
{
	ReinforceBase = 0,		// 強化ベース選択
	EvolutionBase,			// 進化ベース選択
	ReinforceMaterial,		// 強化素材選択
	Warehouse,				// 倉庫
	ChangeWeapon,			// 着せ替え 武器
	ChangeWoManCostume,		// 着せ替え 女性衣装
	ChangeManCostume,		// 着せ替え 男性衣装
	PictureBook,			// 図鑑
	Shop,					// ショップ
	Count,
}
