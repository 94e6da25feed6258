/*
 * Walks a transform cell by cell along a path of grid nodes using NGUI position tweens. StartMove
 * caches the path, and MoveNext pops the next node, runs the optional limit check, updates the
 * facing and tweens to that cell's widget. Each tween's finish callback either ends the walk or,
 * if toNextEnd allows it, calls MoveNext again. Init must run before any move, because it sets
 * moveTarget and creates cachePath.
 */
using UnityEngine;
using System.Collections.Generic;
using AStar;

public class MoveController : MonoBehaviour {

	#region external depend

	/// <summary>
	/// The caller sets these hooks. Each is null-checked before use except checkFailed, which is
	/// called whenever checkLimits returns false.
	/// </summary>
	public CallbackBool<Node, Node> checkLimits;
	public Callback<Node, Node> checkFailed;
	public Callback<int> directionChange;
	public Callback<Node, Node> toNextBegin;
	public CallbackBool<Node> toNextEnd;
	public Callback moveBegin;
	public Callback moveEnd;
	public Callback moveStop;
	/// <summary>
	/// Seconds to cross one cell; longer steps take proportionally longer.
	/// </summary>
	public float moveTime = 0.33f;

	#endregion
	
	public bool moving{ get; private set; }
	public int lastDirection{ get; private set; }
	public List<Node> cachePath{ get; private set; }
	public Node to{ get; private set; }

	/// <summary>
	/// While moving, this is the node being walked to, so the next step starts where the last one
	/// ended. Otherwise a ray starting 100 units along +z and cast along -z on the A* ray layer
	/// finds the cell collider under moveTarget. That collider is mapped through mapMgr.nodeDatas
	/// to an A* node. No hit, or an unknown collider, gives null.
	/// </summary>
	public Node current{
		get{ 
			if(to != null && moving)
				return to;
			else{
				RaycastHit hitInfo;
				var ray = new Ray(moveTarget.position + new Vector3(0f, 0f, 100f), Vector3.back);
				if(Physics.Raycast(ray, out hitInfo, Mathf.Infinity, (int)MonoSingleton<AStar.AStarManager>.Instance.rayLayer)){ // Raycast in float.Inf
					var hitGo = hitInfo.collider.gameObject;
					if(GlobalManager.mapMgr.nodeDatas.ContainsKey(hitGo)){
						var node = GlobalManager.mapMgr.nodeDatas[hitGo];
						return MonoSingleton<AStarManager>.Instance.map.Get(node.x, node.y);
					}
				}

				Debug.LogWarning("[Error] Raycast failed");
				return null;
			}
		}
	}

	public float uiScale{ 
		get{ return uiRoot.transform.localScale.x; }
	}

	public Transform moveTarget{ get; private set; }
	public UIRoot uiRoot{ get; private set; }
	TweenPosition tween;
	
	/// <summary>
	/// Gets the direction from one node to a neighbouring node.
	/// </summary>
	/// <returns>The direction.</returns>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	public static int GetDirection(Node from, Node to){
		// Handles neighbour cells only: the same node, the same coordinates or a diagonal all give
		// Undefined. Example: from (2,3), (2,4) is Up and (1,3) is Left.
		if ((from == to) || (from.x == to.x && from.y == to.y) || (from.x != to.x && from.y != to.y) )
			return Def.Undefined;

		if (to.y > from.y)
			return Def.Up;
		if (to.y < from.y)
			return Def.Down;
		if (to.x < from.x)
			return Def.Left;
		if (to.x > from.x)
			return Def.Right;

		return Def.Undefined;
	}

	public static int GetDirection(NodeData from, NodeData to){
		if ((from == to) || (from.x == to.x && from.y == to.y) || (from.x != to.x && from.y != to.y) )
			return Def.Undefined;
		
		if (to.y > from.y)
			return Def.Up;
		if (to.y < from.y)
			return Def.Down;
		if (to.x < from.x)
			return Def.Left;
		if (to.x > from.x)
			return Def.Right;
		
		return Def.Undefined;
	}

	/// <summary>
	/// Does no neighbour check and tests y before x, so a move up and to the right reports Up.
	/// </summary>
	public static int GetDirection(Vector3 from, Vector3 to){
		if (to.y > from.y)
			return Def.Up;
		if (to.y < from.y)
			return Def.Down;
		if (to.x < from.x)
			return Def.Left;
		if (to.x > from.x)
			return Def.Right;

		return Def.Undefined;
	}

	public void Init(Transform moveTarget, UIRoot uiRoot){
		this.moveTarget = moveTarget;
		this.uiRoot = uiRoot;
		this.moving = false;
		this.lastDirection = Def.Down;
		this.cachePath = new List<Node>();
		this.to = null;
	}

	/// <summary>
	/// Clears the target and the remaining path and fires moveStop afterwards. A tween that is
	/// already running is left in place.
	/// </summary>
	public void StopMove(){
		to = null;
		moving = false;
		cachePath.Clear();		
		if(moveStop != null) moveStop();
	}

	/// <summary>
	/// A null or empty path is ignored. If a walk is running, StopMove fires moveStop before
	/// moveBegin fires for the new path.
	/// </summary>
	public void StartMove(List<Node> newPath){
		if(newPath == null || newPath.Count == 0) { Debug.LogWarning(233); return;}
		if(moving){
			StopMove();
			if(moveBegin != null) moveBegin();
			MovePath(newPath);					
		}else{
			if(moveBegin != null) moveBegin();
			MovePath(newPath);					
		}
	}

	/// <summary>
	/// If the target already stands on the first node's widget, that node is dropped so the walk
	/// does not step in place. The result is false when nothing remains, for example a one-node
	/// path to the current cell.
	/// </summary>
	bool CachePath(List<Node> path){
		cachePath.AddRange(path);
		var nCur = path[0];
		Vector3 posCur = GlobalManager.mapMgr.widgets[nCur.x , nCur.y].transform.position;
		if(moveTarget.position == posCur)
			cachePath.RemoveAt(0);
		return cachePath.Count > 0;
	}

	void MovePath(List<Node> path){
		if(CachePath(path)){
			moving = true;
			MoveNext();
		}else
			Debug.LogWarning(233);
	}

	void MoveNext(){
		var from = current;
		// Without a node under the target the walk stops before it begins.
		if(from == null){ StopMove(); return; }
		to = cachePath[0];
		cachePath.RemoveAt(0);

		bool limitCheckFailed = false;
		if(checkLimits != null){
			if(!checkLimits(from, to)){
				StopMove();
				limitCheckFailed = true;
				checkFailed(from, to);
			}else if(toNextBegin != null)
				toNextBegin(from, to);
		}else if(toNextBegin != null)
			toNextBegin(from, to);

		if (!limitCheckFailed) {
			int direction = GetDirection (from, to);
			// from equals to when current returned the node already being walked to. In that case
			// the direction comes from world positions, and Undefined there is treated as a warp
			// with no tween or turn.
			if (from == to) {
				Vector3 posTo = GlobalManager.mapMgr.widgets [to.x, to.y].transform.position;
				direction = GetDirection (moveTarget.position, posTo);
			}

			if (from == to && direction < 0) {
				//warp move
			} else if (direction != lastDirection) {			
				if (directionChange != null)
					directionChange (direction);
				lastDirection = direction;
			}

			// Cell spacing is measured from widget [0,0] to its neighbour along the facing axis.
			// Time is then distance / spacing * moveTime, so two cells at 0.33 take 0.66 seconds.
			Vector3 targetPos = GlobalManager.mapMgr.widgets [to.x, to.y].transform.position;
			float widgetCellDistance = 0f;
			Vector3 pos0 = Vector3.zero;
			Vector3 pos1 = Vector3.zero;
			switch (lastDirection) {
				case Def.Up:
				case Def.Down:
					pos0 = GlobalManager.mapMgr.widgets [0, 0].transform.position;
					pos1 = GlobalManager.mapMgr.widgets [0, 1].transform.position;
					break;
				case Def.Left:
				case Def.Right:
					pos0 = GlobalManager.mapMgr.widgets [0, 0].transform.position;
					pos1 = GlobalManager.mapMgr.widgets [1, 0].transform.position;
					break;
				default:
				Debug.LogError (lastDirection);
					break;
			}
			widgetCellDistance = Vector3.Distance (pos0, pos1);
			float time = Vector3.Distance (moveTarget.position, targetPos) / widgetCellDistance * moveTime;
			// Turns the world-space target into the local-position space that TweenPosition
			// animates, by offsetting the current local position.
			targetPos = moveTarget.localPosition + moveTarget.InverseTransformPoint (targetPos);
			// Runs after each step. With an empty path it ends the walk, fires moveEnd and
			// destroys the tween. Otherwise toNextEnd can refuse the next step, which stops the
			// walk.
			var callback = new EventDelegate.Callback (delegate() {
				if (cachePath.Count == 0) {
					to = null;
					moving = false;
					if (moveEnd != null)
						moveEnd ();

					if (tween != null)
						Destroy (tween);
				} else {
					bool toNext = true;
					if (toNextEnd != null)
						toNext = toNextEnd (to);

					if (toNext)
						MoveNext ();
					else {
						StopMove ();
					}
				}
			});
			// A warp runs the step callback at once instead of waiting for a tween, which goes
			// straight into the next step.
			if (from == to && direction < 0)
				callback ();
			else {
				tween = TweenPosition.Begin (moveTarget.gameObject, time, targetPos);
				tween.SetOnFinished (delegate() {
					callback ();
				}, true);
			}
		}
	}

}
