/*
 * Holds static tallies of a battle's outcome: gains in gold, experience, level and stats, an
 * equipment key and win and clear flags. Reset sets all of them back to their starting values.
 */
using UnityEngine;

public static class BattleResult 
{
	public static string getEquip = string.Empty;
	public static bool stageClear = false;
	public static bool isWiner = false;
	public static int glodUped = 0;
	public static int expUped = 0;
	public static int lvUped = 0;
	public static int atkUped = 0;
	public static int defUped = 0;
	public static int hpUped = 0;
	
	public static void Reset()
	{
		stageClear = false;
		isWiner = false;
		glodUped = 0;
		expUped = 0;
		lvUped = 0;
		atkUped = 0;
		defUped = 0;
		hpUped = 0;
		getEquip = string.Empty;
	}
}
