using System;

namespace AStar
{
	/// <summary>
	/// The grid of nodes, indexed [x, y] like the map widgets (y grows upwards).
	/// </summary>
	public class Map
	{
		Node[,] nodes;

		public Map(int xCount, int yCount)
		{
			nodes = new Node[xCount, yCount];
			for (int x = 0; x < xCount; ++x)
			{
				for (int y = 0; y < yCount; ++y)
				{
					nodes [x, y] = new Node (x, y);
				}
			}
		}

		/// <summary>
		/// Null outside the grid.
		/// </summary>
		public Node Get(int x, int y)
		{
			if (x < 0 || y < 0 || x >= nodes.GetLength (0) || y >= nodes.GetLength (1))
			{
				return null;
			}
			return nodes [x, y];
		}

		/// <summary>
		/// Calls the handler on every node; a false answer makes the node unwalkable. A true answer
		/// never makes it walkable again, so a handler may also block nodes itself.
		/// </summary>
		public void Handle(Func<Node, bool> handler)
		{
			foreach (Node n in nodes)
			{
				if (!handler (n))
				{
					n.walkable = false;
				}
			}
		}
	}
}
