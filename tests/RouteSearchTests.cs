using System.Collections.Generic;
using nsRouteSearch;
using UnityEngine;
using Xunit;

// The battle's unit movement: the route search over the map.
public class RouteSearchTests
{
	static SimpleMap WalledMap(bool leaveGap)
	{
		// 5 x 5 with a wall down column 2; the bottom cell of the wall is open when leaveGap is set.
		var map = new SimpleMap(5, 5, MoveType.EightDirectionalStep, false);
		for (int y = 0; y < (leaveGap ? 4 : 5); y++)
		{
			map.SetGrid(map.GetIndex(2, y), Direction.None);
		}
		return map;
	}

	[Fact]
	public void RouteGoesRoundAWallThroughItsGapOrIsNone()
	{
		var map = WalledMap(true);
		List<int> route = map.GetObjectiveIndexList(map.GetIndex(0, 0), map.GetIndex(4, 0));
		Assert.Equal(map.GetIndex(4, 0), route[route.Count - 1]);
		Assert.Contains(map.GetIndex(2, 4), route);

		var closed = WalledMap(false);
		Assert.Null(closed.GetObjectiveIndexList(closed.GetIndex(0, 0), closed.GetIndex(4, 0)));
	}

	[Fact]
	public void ShortTableAgreesWithTheSearch()
	{
		var map = WalledMap(true);
		var table = new ShortTableSearch();
		table.MakeTable(map, MoveType.EightDirectionalStep);
		short from = (short)map.GetIndex(0, 0), to = (short)map.GetIndex(4, 0);
		Assert.True(table.IsRouteExist(from, to));
		List<short> route = table.GetObjectiveIndexList(from, to);
		Assert.Equal(to, route[route.Count - 1]);
		Assert.Contains((short)map.GetIndex(2, 4), route);
	}
}
