/// <summary>
/// Map tile codes as stored in NodeData.typeId (Def.cs map region). Walk is the entrance code 5:
/// stepping on it is what moves the hero to another floor.
/// </summary>
public enum NodeType
{
	Door = 2,
	Item = 3,
	Monster = 4,
	Walk = 5,
	NPC = 6,
	Event = 7,
}
