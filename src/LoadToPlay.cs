using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The content of one stage: monsters, map atlas, dialogs, backgrounds and sounds. UILoading makes
/// one from the stage's prefab before a map scene loads, and MapManager destroys it with the scene.
/// A XiaoGuai on the same object supplies the monster skins.
/// </summary>
public class LoadToPlay : MonoBehaviour
{
	public RoleManager monsters;
	public RolePrefabs monsterInRoom;
	public RolePrefabs bossInMap;
	public ProfileManager dengzhuMgr;
	public GameObject dialogRoot;
	public List<AudioClip> battleFxSounds = new List<AudioClip>();
	public UIAtlas mapAtlas;
	public Texture battleBg;
	public Texture battleAcceptBg;
	public AudioClip mapBGM;
}
