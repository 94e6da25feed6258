using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The role menu group, in any scene that has one: RoleMenu with SkillListMenu, SkillTip,
	/// EquipExtract, EquipIntensify and EquipIntensifySelect on one GameObject (they find each
	/// other with GetComponent), and its UIEquipmentTip, GenericTip and UIEquipInfos as children.
	/// Data: Resources/RoleMenu.json (hero prices, extract tiers, rate letters). The scene gives
	/// UserManager its roleMgr/equipMgr and GlobalManager its rolePrefabsInRoom (Tables), and
	/// holds the UITipInPanel and UITipInWindow singletons.
	/// </summary>
	public static class RoleMenuGroup
	{
		/// <summary>
		/// The group under parent. With tutorial, the role menu has its tutorial pages (the main
		/// menu's): the first is shown when the tutorial has reached the role menu
		/// (MtwyTutorialKey 2), so opening the menu then runs it; it has no labGlod, as the main
		/// menu's own labels show gold.
		/// </summary>
		public static RoleMenu Create(GameObject parent, bool tutorial = false)
		{
			JToken data = Build.Data("RoleMenu");
			GameObject go = Build.Go("RoleMenu", parent);

			RoleMenu rm = Menu<RoleMenu>(go, "role");
			rm.pnlEquipInBag = Build.Go("pnlEquipInBag", rm.rootGo);
			rm.uiEquipmentsTable = Build.Go("uiEquipmentsTable", rm.pnlEquipInBag).AddComponent<UITable>();
			rm.pnlItemInBag = Build.Go("pnlItemInBag", rm.rootGo);
			rm.tabItemInBag = Build.Go("tabItemInBag", rm.pnlItemInBag).AddComponent<UITable>();
			rm.uiHead = Slot("uiHead", rm.rootGo, null);
			rm.uiWeapon = Slot("uiWeapon", rm.rootGo, null);
			rm.uiCuirass = Slot("uiCuirass", rm.rootGo, null);
			rm.uiEquipmentPrefab = Engine.BuildAsset(() => Slot("equip", null, "equip").gameObject).GetComponent<UIEquipment>();
			rm.itemInBagPrefab = Engine.BuildAsset(() => {
				UIItemInBag item = Build.Add<UIItemInBag>(new GameObject("item"));
				item.gameObject.AddComponent<Cell>().prefix = "item";
				return item.gameObject;
			}).GetComponent<UIItemInBag>();
			for (int i = 0; tutorial && i <= 6; i++)
			{
				// The last page shows after the menu has closed, so it lies outside the menu's root.
				GameObject page = Build.Go("tutorial" + i, i < 6 ? rm.rootGo : go, i == 0 && PlayerPrefs.GetInt(Def.tutorialStateKey) == Def.OpenRoleMenu);
				typeof(RoleMenu).GetField(page.name).SetValue(rm, page);
				if (i > 0)
				{
					GameObject click = Build.Go("click" + i, page);
					Build.Label("text", click, "tutorial page " + i + ": click click" + i);
					typeof(RoleMenu).GetField(click.name).SetValue(rm, click);
				}
			}
			Finish(rm, data["RoleMenu"], tutorial ? "labGlod" : "", "tutorial0", "tutorial1", "tutorial2", "tutorial3", "tutorial4", "tutorial5", "tutorial6",
				"click1", "click2", "click3", "click4", "click5", "click6");

			SkillListMenu skills = go.AddComponent<SkillListMenu>();
			skills.pnlGo = Build.Go("skills", go, false);
			skills.sv = Build.Go("sv", skills.pnlGo).AddComponent<UIScrollView>();
			skills.grid = Build.Go("grid", skills.sv.gameObject).AddComponent<UIGrid>();
			skills.prefab = Engine.BuildAsset(() => {
				SkillListItem row = new GameObject("skill").AddComponent<SkillListItem>();
				row.maxGo = Build.Go("maxGo", row.gameObject, false);
				Build.Label("text", row.maxGo, "max level");
				Finish(row, null);
				Cell cell = row.gameObject.AddComponent<Cell>();
				cell.prefix = "skill";
				cell.icon = row.spIcon;
				cell.iconText = Build.Label("icon", row.gameObject);
				return row.gameObject;
			}).GetComponent<SkillListItem>();
			skills.buffPrefab = Engine.BuildAsset(() => new GameObject("buff"));
			Finish(skills, null);
			SkillTip tip = go.AddComponent<SkillTip>();
			tip.tipTrans = Build.Go("skillTip", go, false).transform;
			tip.spBackground = Build.Go("spBackground", tip.tipTrans.gameObject).AddComponent<UISprite>();
			tip.labInfo = Build.Label("labInfo", tip.tipTrans.gameObject);

			EquipExtract extract = Menu<EquipExtract>(go, "extract");
			Build.Fill(extract, data["EquipExtract"]);
			extract.fxRoot = Build.Go("fxRoot", extract.rootGo, false);
			extract.boxAnim = Build.Go("box", extract.fxRoot).AddComponent<SkeletonAnimation>();
			extract.coinFx = Build.Go("coinFx", extract.rootGo, false);
			Build.Label("text", extract.coinFx, "coins fly");
			for (int i = 0; i < extract.pay.Length; i++)
			{
				// The box opens half way through the animation of the tier.
				extract.boxAnim.animations.Add(new Spine.Animation { name = extract.anims[i], events = { new Spine.Event { time = 0.5f, data = { name = "open" } } } });
				extract.btns.Add(Caption(Build.Button("btnTier" + i, extract.rootGo), "btnTier" + i + ": " + extract.rates[i] + " box, " + extract.pay[i] + " " + extract.payTypes[i]));
			}
			Finish(extract, null);

			EquipIntensify intensify = Menu<EquipIntensify>(go, "intensify");
			intensify.btnSelect = Slot("btnSelect", intensify.rootGo, null).gameObject;
			intensify.btnSelect.AddComponent<BoxCollider>();
			intensify.spAnimFxIntensifyPrefab = Engine.BuildAsset(() => {
				GameObject fx = new GameObject("fxIntensify");
				fx.AddComponent<UISprite>();
				UISpriteAnimation anim = fx.AddComponent<UISpriteAnimation>();
				anim.loop = false;
				anim.framesPerSecond = 10;
				anim.frames.AddRange(new[] { "fx0", "fx1", "fx2" });
				return fx;
			});
			Finish(intensify, null);

			EquipIntensifySelect select = Menu<EquipIntensifySelect>(go, "select");
			select.uiPrefab = Engine.BuildAsset(() => Slot("pick", null, "pick").gameObject).GetComponent<UIEquipment>();
			Finish(select, null, "btnBack");

			Finish(Build.Add<UIEquipmentTip>(Build.Go("UIEquipmentTip", go)), data["UIEquipmentTip"]);
			Captions(Common.GenericTip(go));
			Finish(Build.Add<UIEquipInfos>(Build.Go("UIEquipInfos", go)), null);
			return rm;
		}

		/// <summary>A panel T on go whose rootGo is the child named root.</summary>
		public static T Menu<T>(GameObject go, string root) where T : UIBehaviour
		{
			T menu = go.AddComponent<T>();
			menu.rootGo = Build.Go(root, go);
			return menu;
		}

		/// <summary>
		/// Sets c's fields from data (if any), makes its plain UI fields still empty and captions
		/// its buttons.
		/// </summary>
		public static void Finish(Component c, JToken data, params string[] skip)
		{
			if (data != null)
			{
				Build.Fill(c, data);
			}
			Build.Wire(c, skip);
			Captions(c);
		}

		/// <summary>
		/// A label on each button field of c naming it, so that the screen as text shows what can
		/// be clicked.
		/// </summary>
		public static T Captions<T>(T c) where T : Component
		{
			foreach (FieldInfo f in c.GetType().GetFields())
			{
				GameObject btn = f.FieldType == typeof(GameObject) && f.Name.StartsWith("btn") ? (GameObject)f.GetValue(c) : null;
				if (btn != null && btn.transform.Find("caption") == null)
				{
					Caption(btn, f.Name);
				}
			}
			return c;
		}

		public static GameObject Caption(GameObject btn, string text)
		{
			Build.Label("caption", btn, text);
			return btn;
		}

		/// <summary>
		/// An equipment slot (UIEquipment): its icon, level and "equipped" mark; a grid cell when
		/// prefix is given.
		/// </summary>
		static UIEquipment Slot(string name, GameObject parent, string prefix)
		{
			GameObject go = Build.Go(name, parent);
			UIEquipment slot = go.AddComponent<UIEquipment>();
			slot.labEquiped = Build.Label("labEquiped", go, "equipped").gameObject;
			Build.Wire(slot);
			Cell cell = go.AddComponent<Cell>();
			cell.prefix = prefix;
			cell.icon = slot.spIcon;
			cell.iconText = Build.Label("icon", go);
			return slot;
		}
	}

	/// <summary>
	/// A reading aid on a cell of a grid made from a prefab, for a player whose screen is text:
	/// it names the cell prefix + its place among the cells beside it ("click equip3"), and
	/// shows the name of its icon sprite as a label.
	/// </summary>
	public class Cell : MonoBehaviour
	{
		public string prefix;
		public UISprite icon;
		public UILabel iconText;
		bool gone;

		void Start()
		{
			Renumber();
		}

		void OnDestroy()
		{
			gone = true;
			Renumber();
		}

		void Update()
		{
			if (icon != null)
			{
				iconText.text = icon.gameObject.activeSelf ? icon.spriteName : "";
			}
		}

		void Renumber()
		{
			if (prefix == null || transform.parent == null)
			{
				return;
			}
			int i = 0;
			foreach (Transform t in transform.parent)
			{
				Cell c = t.GetComponent<Cell>();
				if (c != null && !c.gone && c.prefix == prefix)
				{
					c.name = prefix + i++;
				}
			}
		}
	}
}
