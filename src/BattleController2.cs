/*
 * Runs a turn-based fight between the player and one map monster. BeginBattleInMap shows the
 * monster, opens the battle panel and schedules PlayerTurn. PlayerTurn and MonsterTurn then call
 * each other through MonoExtend.YieldSeconds, with a delay of timePerTurn between turns. Each hit
 * is attack minus defence, floored at zero; the monster's stats are kept in a cloned RoleProfile
 * and the player's in GameController2 properties. Setting skip makes the next turn hand off to the
 * private SkipBattle, which settles the rest of the fight in one loop. Win removes the monster
 * from the map, runs its death events and grants gold and experience.
 */
using UnityEngine;

public class BattleController2 : MonoBehaviour 
{
	public float timePerTurn = 0.15f;
	public EventDelegate.Callback onFinished;
	
	public GameObject locationLeft;
	RoleProfile monsterRP;							// profile 		-> 临时存储怪物信息
	BattleMenu2 bm2;								// 战斗面板
	NodeData monsterNd;								// 存储该怪物节点[MapManager 使用]
	GameObject monsterGo;							// 怪物实例
	
	UIRoleStatus uiRoleStatus;						// 结束返回page
	
	/// <summary>
	/// Static, so every instance shares it; Awake, OnDestroy and Win reset it to false.
	/// </summary>
	public static bool skip
	{
		get;
		private set;
	}
	
	public void SkipBattle()
	{
		// This only sets the flag; PlayerTurn and MonsterTurn read it after their next hit and
		// then divert to the private SkipBattle.
		if(monsterGo != null && !skip)
		{
			skip = true;
		}
	}
	
	// MonoBehaviour
	void Awake () 
	{
		bm2 = GetComponent<BattleMenu2>();
		uiRoleStatus = FindObjectOfType(typeof(UIRoleStatus)) as UIRoleStatus;
		skip = false;
	}
	
	void OnDestroy()
	{
		if(monsterGo != null)	Destroy(monsterGo);
		monsterGo = null;
		monsterRP = null;
		skip = false;
	}
	
	/// <summary>
	/// inPlayerTurn is true when called right after the player's hit, so the monster's pending hit
	/// is counted first. For example, with monster HP 10, player ATK 6 and monster DEF 1, the loop
	/// deals 5 and 5, and the monster lands one hit between them.
	/// </summary>
	void SkipBattle(bool inPlayerTurn)
	{
		GameController2 g2 = MonoSingleton<GameController2>.Instance;
		int m_hp = monsterRP.health;
		// If the monster is already dead, this returns without scheduling Win.
		if(m_hp <= 0)	return;
		// UpdateProperty with a delta of 0 is used here only to read the current value.
		int p_atk = g2.UpdateProperty(ClassicModeProperties.ATK, 0);
		int p_def = g2.UpdateProperty(ClassicModeProperties.DEF, 0);
		int p_damageTaken = 0;
		int m_atk = monsterRP.damage;
		int m_def = monsterRP.defence;
		
		if(inPlayerTurn)	p_damageTaken += Mathf.Max(0, m_atk - p_def);

		while(true)
		{
			m_hp -= p_atk - m_def;
			if(m_hp <= 0)	break;	
			// As in the turn-by-turn path, a hit is never below zero; the total is not capped at
			// the player's HP.
			p_damageTaken += Mathf.Max(0, m_atk - p_def);	
		}

		g2.UpdateProperty(ClassicModeProperties.HP, -p_damageTaken);
		MonoExtend.YieldSeconds(this, timePerTurn, Win);
	}
	
	public void BeginBattleInMap(RoleProfile monsterRP, NodeData node)
	{
		monsterNd = node;
		// All later turns change only the clone, so the caller's monsterRP keeps its values.
		this.monsterRP = monsterRP.Clone();
		
		MonsterProfile profile = null;
		// The monster object is added only when a profile exists for node.hashId and the map has
		// an active object for this node.
		if(MonoSingleton<GlobalManager>.Instance.monsterMgr.GetProfile<MonsterProfile>(node.hashId, out profile))
		{
			if(GlobalManager.mapMgr.activeMonsterGo.ContainsKey(node))
			{
				GameObject monsterPrefab = GlobalManager.mapMgr.activeMonsterGo[node];
				monsterGo = NGUITools.AddChild(locationLeft, monsterPrefab);
				NGUITools.SetLayer(locationLeft, LayerMask.NameToLayer("SpineUI"));
			}
		}
		
		
		bm2.Open(true);
		// This passes the parameter, which shadows the field, not the clone.
		bm2.UpdatePanel(monsterRP);
		MonoExtend.YieldSeconds(this, timePerTurn, PlayerTurn);
	}
	
	void PlayerTurn()
	{
		GameController2 g2 = MonoSingleton<GameController2>.Instance;
		int hurt = g2.UpdateProperty(ClassicModeProperties.ATK, 0);
		int modifiedHurt = hurt - monsterRP.defence;
		if(modifiedHurt < 0)	modifiedHurt = 0;
		monsterRP.health -= modifiedHurt;
		if(monsterRP.health < 0)	monsterRP.health = 0;
		bm2.UpdatePanel(monsterRP);
		MonoSingleton<GlobalManager>.Instance.PlayFxSound("knifehit1");
		if(monsterRP.health > 0)
		{
			if(skip)
			{
				MonoExtend.YieldSeconds(this, timePerTurn, delegate 
				{
					SkipBattle(true);
				});
			}
			else
			{
				MonoExtend.YieldSeconds(this, timePerTurn, MonsterTurn);
			}
		}
		else
		{
			MonoExtend.YieldSeconds(this, timePerTurn, Win);
		}
	}
	
	void MonsterTurn()
	{
		GameController2 g2 = MonoSingleton<GameController2>.Instance;
		int defence = g2.UpdateProperty(ClassicModeProperties.DEF, 0);
		int modifiedHurt = monsterRP.damage - defence;
		if(modifiedHurt < 0)	modifiedHurt = 0;
		int health = g2.UpdateProperty(ClassicModeProperties.HP, 0);
		// Clamps the hit to the remaining HP so it never goes below zero; with 3 HP and a hit of
		// 5, only 3 is taken.
		if(modifiedHurt > health)
		{
			modifiedHurt = health;
		}
		health = g2.UpdateProperty(ClassicModeProperties.HP, -modifiedHurt);
		bm2.UpdatePanel(monsterRP);
		MonoSingleton<GlobalManager>.Instance.PlayFxSound("knifehit1");
		if(health > 0)
		{
			if(skip)
			{
				MonoExtend.YieldSeconds(this, timePerTurn, delegate 
				{
					SkipBattle(false);
				});
			}
			else
			{
				MonoExtend.YieldSeconds(this, timePerTurn, PlayerTurn);
			}
		}
		else
		{
			 // 人物死亡
			Debug.LogWarning("[Error] Can Not Win But Battle Happen ?");
		}
	}
	
	void Win()
	{
		if(monsterGo != null)
		{
			Destroy(monsterGo);
			monsterGo = null;
		}
		bm2.Open(false);
		if(monsterNd != null)
		{
			GameObject go = GlobalManager.mapMgr.activeMonsterGo[monsterNd];
			GlobalManager.mapMgr.activeMonsterGo.Remove(monsterNd);
			Destroy(go);
			// The id is saved before hashId is zeroed, because the profile lookup below needs it.
			int id = monsterNd.hashId;
			
			monsterNd.typeId = 0;
			monsterNd.hashId = 0;
			// 处理掉落事件
			MonsterProfile mp = null;
			bool gonnaGetEquipment = false;
			if(MonoSingleton<GlobalManager>.Instance.monsterMgr.GetProfile<MonsterProfile>(id, out mp))
			{
				foreach(EeventHandler eh in mp.deadEvent0)
				{
					eh.Excute(monsterNd.x, monsterNd.y);
				}
				foreach(EeventHandler eh in mp.deadEvent1)
				{
					eh.Excute();
				}
				if(mp.monsterKey == "huolong")	// 龙复活
				{
					gonnaGetEquipment = true;
				}
			}
			else
			{
				Debug.LogWarning("Can Not Find Monster Profile " + id);
			}
			// Holding item 1002 doubles experience, and holding item 2004 doubles gold; with buy
			// 10 and item 2004 held, the player gets 20 gold.
			int effect = MonoSingleton<UserManager>.Instance.itemMgr.GetItemNumber(1002) > 0 ? 2 : 1;
			int effect1 = MonoSingleton<UserManager>.Instance.itemMgr.GetItemNumber(2004) > 0 ? 2 : 1;
			GameController2 g2 = MonoSingleton<GameController2>.Instance;
			g2.UpdateProperty(ClassicModeProperties.GOLD, monsterRP.buy * effect1);
			g2.UpdateProperty(ClassicModeProperties.EXP, monsterRP.experience * effect);
			
			// The callback runs once and is then cleared, so the next battle needs a new one.
			if(onFinished != null)
			{
				onFinished();
				onFinished = null;
			}
			
			PlayGameHandler.GetInstance.UpdateMaxValueToScoreLoaded(g2.data.hp,
			                                                       g2.data.atk,
			                                                       g2.data.def);
			
			// Equipment is granted only when the dead monster's monsterKey matched above.
			if(gonnaGetEquipment)
			{
				// 获得装备,因为是打 最后的boss才有
				StringPairInt pair = new StringPairInt();
				pair.key = "nishangyuyi";
				pair.val = 1;
				MonoSingleton<UserManager>.Instance.profile.equipmentsInBag.Add(pair);
				
				pair = new StringPairInt();
				pair.key = "wujianbucui";
				pair.val = 1;
				MonoSingleton<UserManager>.Instance.profile.equipmentsInBag.Add(pair);
				
				pair = new StringPairInt();
				pair.key = "zuiqiangfangyu";
				pair.val = 1;
				MonoSingleton<UserManager>.Instance.profile.equipmentsInBag.Add(pair);
				
				uiRoleStatus.ShowWinPanel();					// 显示战胜
			}
			
		}
		else
		{
			Debug.LogWarning("[Error] Missing Monster NodeData");
		}
		// Runs even when the node data is missing, so the next battle starts unskipped.
		skip = false;
	}
}
