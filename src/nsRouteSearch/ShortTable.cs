/*
 * A table of short values with one entry for every ordered pair of grid cells, one row of mapSize
 * values per source cell; negative values count as unset. It also converts between cell indices
 * and x/y, writes the table out as text lines, and can build a table whose every entry is its own
 * destination.
 */
using System;
using System.Collections.Generic;

namespace nsRouteSearch
{
public class ShortTable : GenericTable<short> {
	public ShortTable(int a_width, int a_height)
		: base(a_width, a_height)
	{
	}

	public ShortTable(int a_width, int a_height, List<short> a_data)
        : base(a_width, a_height, a_data)
    {
    }

	// テーブルの参照インデックスを返す
	protected override int GetTableIndex(short a_from, short a_to){
		// Row-major by source: with mapSize 12, from 2 and to 5 give 2*12+5 = 29.
		return (int)(a_to + a_from * this.mapSize);
	}
	protected override short DefaultValue(int a_index){
		return this.InvalidValue();
	}
	protected override short InvalidValue(){
		return -1;
	}
	protected override bool IsInvalid(short a_data){
		return (a_data < 0);
	}
	protected override bool IsSame(short a_dataA, short a_dataB){
		return (a_dataA == a_dataB);
	}

	public string[] ExportStringArray(int a_ver){
		string[] tableArray = null;
		List<string> strList = new List<string>();
		strList.Add(string.Format("x{0:D},y{1:D},ver{2:D}", this.mapWidth, this.mapHeight, a_ver));
		List<short> exportData = this.ExportData();
		for (short index = 0; index < this.mapSize; index++) {
			string str = string.Empty;
			// Each row line is built by appending every value of that source row with a comma
			// after it.
			for (short i = 0; i < this.mapSize; i++)	str += string.Format("{0:D},", exportData[(int)(index * this.mapSize + i)]);
			str.Trim(new char[]{','});
			strList.Add(str);
		}
		tableArray = strList.ToArray();
		return tableArray;
	}

	public override short GetGridIndex(int a_x, int a_y){
		return (short)(a_x + a_y * this.mapWidth);
	}
	public override int GetGridX(short a_gridIndex){
		// Inverse of GetGridIndex: with width 4, index 9 gives x 1 and y 2.
		return a_gridIndex % this.mapWidth;
	}
	public override int GetGridY(short a_gridIndex){
		return a_gridIndex / this.mapWidth;
	}

	public override bool IsGridIndexValid(short a_gridIndex){
		return a_gridIndex >= 0 && a_gridIndex < this.mapSize;
	}

	// 最短ルートが設定された状態のテーブルを返す
	public static ShortTable MakePlainTable(int a_width, int a_height){
		ShortTable table = new ShortTable(a_width, a_height);
		for(short fromIndex = 0; fromIndex < a_width*a_height; fromIndex++) {
			for(short toIndex = 0; toIndex < a_width*a_height; toIndex++) {
				table.Set(fromIndex, toIndex, toIndex);
			}
		}
		return table;
	}
}

}
