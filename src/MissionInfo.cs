/*
 * Serializable record pairing a mission id with its integer state.
 */
using UnityEngine;

[System.Serializable]
public class MissionInfo
{
	public int id;
	public int state;
}
