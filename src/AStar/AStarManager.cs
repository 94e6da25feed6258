using System;
using System.Collections.Generic;
using UnityEngine;

namespace AStar
{
	/// <summary>
	/// Holds the path-finding grid of the current floor. rayCamera is the camera of the map UI and
	/// rayLayer the layers of the map tiles that the hero's raycast looks for.
	/// </summary>
	public class AStarManager : MonoSingleton<AStarManager>
	{
		public Camera rayCamera;
		public LayerMask rayLayer;

		public Map map { get; private set; }

		public void CreateMap(int xCount, int yCount)
		{
			map = new Map (xCount, yCount);
		}

		/// <summary>
		/// Finds the cheapest path over walkable nodes, four neighbours per step; a step costs 1 plus
		/// the penalty of the node entered. The path starts with start and ends with target.
		/// </summary>
		public bool Find(Node start, Node target, out List<Node> path)
		{
			path = null;
			if (start == null || target == null || !target.walkable)
			{
				return false;
			}
			var cost = new Dictionary<Node, int> ();
			var from = new Dictionary<Node, Node> ();
			var open = new List<Node> ();
			cost [start] = 0;
			open.Add (start);
			while (open.Count > 0)
			{
				Node n = open [0];
				foreach (Node o in open)
				{
					if (cost [o] + Estimate (o, target) < cost [n] + Estimate (n, target))
					{
						n = o;
					}
				}
				if (n == target)
				{
					path = new List<Node> ();
					for (; n != start; n = from [n])
					{
						path.Insert (0, n);
					}
					path.Insert (0, start);
					return true;
				}
				open.Remove (n);
				Node[] next = { map.Get (n.x, n.y + 1), map.Get (n.x, n.y - 1), map.Get (n.x - 1, n.y), map.Get (n.x + 1, n.y) };
				foreach (Node m in next)
				{
					if (m == null || !m.walkable)
					{
						continue;
					}
					int c = cost [n] + 1 + m.penalty;
					int old;
					if (cost.TryGetValue (m, out old) && old <= c)
					{
						continue;
					}
					cost [m] = c;
					from [m] = n;
					if (!open.Contains (m))
					{
						open.Add (m);
					}
				}
			}
			return false;
		}

		static int Estimate(Node n, Node target)
		{
			return Math.Abs (n.x - target.x) + Math.Abs (n.y - target.y);
		}
	}
}
