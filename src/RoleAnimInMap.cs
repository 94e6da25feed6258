using UnityEngine;

/// <summary>
/// The hero's animation on the map: idle or walking (AnimType), facing one of the Def directions.
/// Setting animType alone keeps the facing; an undefined direction keeps it too.
/// </summary>
public class RoleAnimInMap : MonoBehaviour
{
	/// <summary>
	/// Animation names by direction: Def.Up, Down, Left, Right.
	/// </summary>
	public string[] idleNames = { "idle_up", "idle_down", "idle_left", "idle_right" };
	public string[] walkNames = { "walk_up", "walk_down", "walk_left", "walk_right" };

	int _animType = AnimType.Idle;
	int _direction = Def.Down;
	SkeletonAnimation skeleton;

	public int direction
	{
		get { return _direction; }
	}

	public int animType
	{
		get { return _animType; }
		set { SetState(value, _direction); }
	}

	void Awake()
	{
		skeleton = GetComponentInChildren<SkeletonAnimation>();
	}

	public void SetState(int animType, int direction)
	{
		_animType = animType;
		if (direction >= 0)
		{
			_direction = direction;
		}
		skeleton.loop = true;
		skeleton.AnimationName = (animType == AnimType.Walk ? walkNames : idleNames)[_direction];
	}
}
