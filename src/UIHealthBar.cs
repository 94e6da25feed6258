/*
 * Writes current/max health text and a fill ratio for the player and for a monster; the monster's
 * maximum comes from the first profile of the role found by key.
 */
using UnityEngine;

public class UIHealthBar : MonoBehaviour 
{
	public UILabel labRoleHp;
	public UISprite spRoleHp;
	
	public UILabel labMonsterHp;
	public UISprite spMonsterHp;
	
	public void UpdateRolePanel()
	{
		int hp, totalhp;
		hp = MonoSingleton<UserManager>.Instance.GetHealth();
		totalhp = MonoSingleton<UserManager>.Instance.GetMaxHealth();
		
		labRoleHp.text = hp + "/" + totalhp;
		// Multiplying by 1f forces float division, so 30 of 120 gives 0.25 rather than 0.
		spRoleHp.fillAmount = 1f * hp / totalhp;
	}
	
	public void UpdateMonsterPanel(string key, int currentHp)
	{
		// Update Profile
		RoleManager rm = MonoSingleton<UserManager>.Instance.monsterMgr;
		
		Role r;
		if((r = rm.GetRole(key)) != null)
		{
			RoleProfile rp = r.profileList[0];
			labMonsterHp.text = currentHp + "/" + rp.health;
			spMonsterHp.fillAmount = 1f * currentHp / rp.health;
		}
		else
		{
			Debug.LogWarning("[Error] update monster panel failed");
		}
	}
}
