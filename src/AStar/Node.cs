namespace AStar
{
	/// <summary>
	/// One grid cell for path finding. An unwalkable node is never entered; the penalty is added to
	/// the cost of entering a walkable one, so paths go round monsters, doors and NPCs when they can.
	/// </summary>
	public class Node
	{
		public int x;
		public int y;
		public bool walkable = true;
		public int penalty;

		public Node(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public override string ToString()
		{
			return string.Format("Node[{0}, {1}] walkable = {2}, penalty = {3}", x, y, walkable, penalty);
		}
	}
}
