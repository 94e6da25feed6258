using System.Collections.Generic;
using System.Linq;
using AStar;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class AStarTests
{
	// Rows are drawn top (highest y) first: S start, T target, # blocked by the handler's answer,
	// d blocked by the handler itself (like dengzhu tiles), m a monster (penalty), M a monster target,
	// W a blocked target.
	static List<Node> Path(params string[] rows)
	{
		Engine.Reset();
		var a = new GameObject("AStar").AddComponent<AStarManager>();
		int h = rows.Length;
		a.CreateMap(rows[0].Length, h);
		Node s = null, t = null;
		a.map.Handle(n => {
			char c = rows[h - 1 - n.y][n.x];
			if (c == 'S') s = n;
			if (c == 'T' || c == 'M' || c == 'W') t = n;
			if (c == 'm' || c == 'M') n.penalty = 200;
			if (c == 'd') n.walkable = false;
			return c != '#' && c != 'W';
		});
		List<Node> path;
		bool found = a.Find(s, t, out path);
		Assert.Equal(found, path != null);
		if (found)
		{
			Assert.Same(s, path[0]);
			Assert.Same(t, path[path.Count - 1]);
			for (int i = 1; i < path.Count; ++i)
				Assert.Equal(1, System.Math.Abs(path[i].x - path[i - 1].x) + System.Math.Abs(path[i].y - path[i - 1].y));
		}
		return path;
	}

	[Fact]
	public void FindsShortestPaths()
	{
		Assert.Equal(6, Path("S...", "....", "...T").Count);
		Assert.Equal(7, Path("S#T", ".d.", "...").Count);
		// the penalised tile is avoided when a longer free route exists, crossed when none does
		Assert.Equal(5, Path("SmT", "...").Count);
		Assert.Equal(new[] { 0, 1, 2 }, Path("SmM").Select(n => n.x));
	}

	[Fact]
	public void NoPathToWalledInTarget()
	{
		Assert.Null(Path("S.#.", "..dT", "..##"));
		Assert.Null(Path("S.", ".W"));
	}
}
