/*
 * Tracks how many of each item the player owns in a list keyed by an integer hash ID. Counts are
 * created or changed only through UpdateItemNumber, which keeps each amount between 0 and a cap.
 * Item effects are selected by name and read or change health through the UserManager singleton.
 * The two award-rank methods return 2 or 1 depending on whether a fixed ID has an entry.
 */
using UnityEngine;

public class ItemManager : MonoBehaviour
{
    /// <summary>
    /// Holds at most one entry per hashId when changed only through UpdateItemNumber. This class
    /// never removes entries, so a reset leaves an entry with amount 0.
    /// </summary>
    public System.Collections.Generic.List<ItemData> itemOwn = new System.Collections.Generic.List<ItemData>();

    public ItemManager()
    {
    }

    /// <summary>
    /// Adding minus the current count clamps the amount to 0. The guard stops UpdateItemNumber from
    /// adding a new zero entry for an ID that has none.
    /// </summary>
    public void ResetItemNumber(int hashId)
    {
        int number = this.GetItemNumber(hashId);
        if (number > 0)
        {
            this.UpdateItemNumber(hashId, -number);
        }
    }

    public void ResetDoorKeyNumber()
    {
        this.ResetItemNumber(Def.HongYaoShi);
        this.ResetItemNumber(Def.LanYaoShi);
        this.ResetItemNumber(Def.HuangYaoShi);
    }

    public int UpdateItemNumber(int hashId, int numUp)
    {
        return this.UpdateItemNumber(hashId, numUp, 999);
    }

    /// <summary>
    /// Searches the list in order and clamps the first match. If there is no match, it appends a
    /// new entry clamped from 0. For example, amount 5 with numUp -8 gives 0, and a new ID with
    /// numUp 1200 and the default max of 999 gives 999.
    /// </summary>
    public int UpdateItemNumber(int hashId, int numUp, int max)
    {
        ItemData item = null;
        bool isHave = false;

        int i = 0, c = this.itemOwn.Count;
        while (i < c)
        {
            item = this.itemOwn[i];
            if (item.hashId == hashId)
            {
                item.amount = Mathf.Clamp(item.amount + numUp, 0, max);
                isHave = true;
                break;
            }
            i++;
        }

        if (!isHave)
        {
            item = new ItemData();
            item.hashId = hashId;
            item.amount = Mathf.Clamp(0 + numUp, 0, max);

            this.itemOwn.Add(item);
        }

        return item.amount;
    }

    /// <summary>
    /// Checks only that an entry exists, not its amount, so an item reset to 0 still counts.
    /// </summary>
    public bool HasItem(int hashId)
    {
        ItemData item = null;
        int i = 0, c = this.itemOwn.Count;
        while (i < c)
        {
            item = this.itemOwn[i];
            if (item.hashId == hashId)
            {
                return true;
            }
            i++;
        }

        return false;
    }

    public int GetItemNumber(int hashId)
    {
        ItemData item = null;
        int i = 0, c = this.itemOwn.Count;
        while (i < c)
        {
            item = this.itemOwn[i];
            if (item.hashId == hashId)
            {
                return item.amount;
            }
            i++;
        }
        return 0;
    }

    /// <summary>
    /// Checks health only, not how many of the item are owned. Any name not listed, and
    /// DoubleExpYaoShui, gives false.
    /// </summary>
    public bool CanUseItem(string itemName)
    {
        bool result = false;
        switch (itemName)
        {
            case "XiaoHongYaoShui":
            case "ZhongHongYaoShui":
            case "DaHongYaoShui":
                int curHP = MonoSingleton<UserManager>.Instance.GetHealth();
                int maxHP = MonoSingleton<UserManager>.Instance.GetMaxHealth();
                if (curHP < maxHP)
                {
                    result = true;
                }
                break;
            case "DoubleExpYaoShui":
                break;
            case "ChongShengShiZiJia":
                if (MonoSingleton<UserManager>.Instance.GetHealth() <= 0)
                {
                    result = true;
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// Does not call CanUseItem or lower the item count, so callers must do both. For example, with
    /// maxHP 37, 37 × 0.25 = 9.25, which rounds to a heal of 9.
    /// </summary>
    public void UseItem(string itemName)
    {
        switch (itemName)
        {
            case "XiaoHongYaoShui":
                {
                    int maxHP = MonoSingleton<UserManager>.Instance.GetMaxHealth();
                    int up = Mathf.RoundToInt(maxHP * 0.25f);
                    MonoSingleton<UserManager>.Instance.UpdateHealth(up);
                }
                break;
            case "ZhongHongYaoShui":
                {
                    int maxHP = MonoSingleton<UserManager>.Instance.GetMaxHealth();
                    int up = Mathf.RoundToInt(maxHP * 0.5f);
                    MonoSingleton<UserManager>.Instance.UpdateHealth(up);
                }

                break;
            case "DaHongYaoShui":
                {
                    MonoSingleton<UserManager>.Instance.UpdateHealth(MonoSingleton<UserManager>.Instance.GetMaxHealth());
                }
                break;
            case "DoubleExpYaoShui":
                break;
            case "ChongShengShiZiJia":
                {
                    MonoSingleton<UserManager>.Instance.UpdateHealth(MonoSingleton<UserManager>.Instance.GetMaxHealth());
                }
                break;
        }
    }

    /// <summary>
    /// The rank depends on whether an entry exists, even one with amount 0.
    /// </summary>
    public int GetExpAwardRank()
    {
        if (HasItem(1002))
        {
            return 2;
        }
        return 1;
    }

    public int GetGlodAwardRank()
    {
        if (HasItem(2004))
        {
            return 2;
        }
        return 1;
    }
}
