/*
 * Builds the main menu scene and the shop and mission screens that Host registers as prefabs. The
 * scene first ensures the persistent managers exist, then adds the tips, labels and menus under a
 * fresh UI root, the role menu group with its tutorial, the stage menu from MainMenu.json,
 * settings, help, download, gift and gift packs. Each menu is made with RoleMenuGroup.Menu and
 * then, once its own fields are set, finished (filled, wired and captioned). The order matters
 * because Wire only creates objects for fields still empty. The screen builders receive their
 * prefab name. pnlitemshop also reads item profiles from GlobalManager, so it needs the managers
 * made here.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The main menu scene (the first scene) and the bundle screens that it and the map HUD load
	/// by name. Data: Resources/MainMenu.json (stage buttons, shop goods, gold shop), RoleMenu.json.
	/// </summary>
	public static class MainMenuScene
	{
		[Scene("MainMenu")]
		static void Make()
		{
			// Managers returns at once when GlobalManager.Instance already exists, so reloading
			// this scene makes no second set.
			Common.Managers();
			JToken data = Build.Data("MainMenu");
			GameObject ui = Common.UiRoot();
			// The quit dialog comes first, so it is the tip GenericTip.Instance finds.
			RoleMenuGroup.Captions(Common.GenericTip(ui));
			Common.TipInPanel(ui);
			RoleMenuGroup.Captions(Common.TipInWindow(ui));
			RoleMenuGroup.Finish(Build.Add<UIGoldAndDiamondLabel>(Build.Go("UIGoldAndDiamondLabel", ui)), null);
			Build.Label("text", Build.Add<UIHolding>(Build.Go("UIHolding", ui)).rootGo, "loading...");
			Build.Label("text", RoleMenuGroup.Captions(Build.Add<UIComment>(Build.Go("UIComment", ui))).rootGo, "Do you like the game? Rate it!");
			RoleMenuGroup.Finish(Build.Add<UIForceResetStoryMode>(Build.Go("UIForceResetStoryMode", ui)), null);

			MainMenu main = RoleMenuGroup.Menu<MainMenu>(Build.Go("MainMenu", ui), "main");
			main.equipmentMgr = Tables.Equipment(main.gameObject);
			main.roleMgr = Tables.Heroes(main.gameObject);
			main.roleInRoom = Tables.HeroesInRoom(main.gameObject);
			main.panelMissionRoot = Build.Go("panelMissionRoot", ui);
			main.enterStageTip = Build.Go("enterStageTip", main.rootGo, false);
			Build.Label("text", main.enterStageTip, "Enter the first stage: click btnXuzhang");
			main.openRoleMenuTip = Build.Go("openRoleMenuTip", main.rootGo, false);
			Build.Label("text", main.openRoleMenuTip, "Open your heroes: click btnCharacter");
			// btnBack is skipped, so Wire makes no back button and the field is left unset.
			RoleMenuGroup.Finish(main, null, "btnBack");
			// btnGM was created by the Finish call above, because it was an empty plain field, and
			// is hidden here.
			main.btnGM.SetActive(false);
			// The badge polls from outside the menu's root, which hides while another menu is open.
			FinishedMissionToken token = Build.Go("FinishedMissionToken", main.gameObject).AddComponent<FinishedMissionToken>();
			// The badge starts inactive, as a child of the mission button.
			token.token = Build.Go("token", main.btnMission, false);
			Build.Label("text", token.token, "a mission is finished");

			RoleMenuGroup.Create(ui, true);

			StageMenu stages = RoleMenuGroup.Menu<StageMenu>(Build.Go("StageMenu", ui), "stages");
			// Objects that Fill creates for btnInfos become children of the StageMenu GameObject,
			// not of its root. The loop therefore moves each button under rootGo so it hides along
			// with the menu.
			RoleMenuGroup.Finish(stages, data["StageMenu"]);
			foreach (StageMenu.BtnInfo info in stages.btnInfos)
			{
				info.btn.transform.SetParent(stages.rootGo.transform, false);
				RoleMenuGroup.Caption(info.btn.gameObject, info.title);
				info.shade = Build.Go("shade", info.btn.gameObject);
				Build.Label("text", info.shade, "locked");
			}
			RoleMenuGroup.Captions(Common.GenericTip(stages.gameObject));

			// SettingMenu takes its tip from its own GameObject.
			GenericTip settingTip = RoleMenuGroup.Captions(Common.GenericTip(ui));
			settingTip.name = "SettingMenu";
			RoleMenuGroup.Finish(RoleMenuGroup.Menu<SettingMenu>(settingTip.gameObject, "settings"), null);

			Build.Label("text", Screen<HelpMenu>(ui, "help").rootGo, "Climb the tower: find keys, open doors, beat the monsters.");
			Build.Label("text", Screen<DownloadMenu>(ui, "download").rootGo, "Get the full edition (btnAccept)");
			Build.Label("text", Screen<GiftMenu>(ui, "gift").rootGo, "A gift: 60 diamonds and 35000 gold (btnBack takes it)");
			GiftPackShop packs = RoleMenuGroup.Menu<GiftPackShop>(Build.Go("GiftPackShop", ui), "giftpacks");
			// This loop makes three buttons, btnPack1 to btnPack3, each captioned with its pack
			// number.
			for (int i = 1; i <= 3; i++)
			{
				packs.goodsBtnList.Add(RoleMenuGroup.Caption(Build.Button("btnPack" + i, packs.rootGo), "btnPack" + i + ": gift pack " + i));
			}
			Tips(packs, packs.rootGo);
		}

		static T Screen<T>(GameObject parent, string root) where T : UIMenu
		{
			// The GameObject takes the type's name, for example "HelpMenu", and the menu is
			// finished with no data.
			T menu = RoleMenuGroup.Menu<T>(Build.Go(typeof(T).Name, parent), root);
			RoleMenuGroup.Finish(menu, null);
			return menu;
		}

		/// <summary>The free edition's hint that any purchase removes the ads.</summary>
		static void Tips(Component menu, GameObject root)
		{
			GameObject tips = Build.Go("tips", root);
			Build.Label("text", tips, "Any purchase removes the ads");
			// Each menu passed here needs a public field named tips. Otherwise GetField returns
			// null and the call throws.
			menu.GetType().GetField("tips").SetValue(menu, tips);
			// Finish comes after tips is set, so Wire sees the field as filled and makes no second
			// tips object.
			RoleMenuGroup.Finish(menu, null);
		}

		/// <summary>The item shop: goods for gold or diamonds, combat-machine uses, the x2 goods.</summary>
		[Prefab("pnlitemshop")]
		static GameObject ItemShopScreen(string name)
		{
			JToken data = Build.Data("MainMenu");
			// The screen has no parent and is named by its prefab name, for example "pnlitemshop".
			ShopMenu shop = RoleMenuGroup.Menu<ShopMenu>(new GameObject(name), "shop");
			// Fill runs first because amountCM and diamondCM, used below, come from the data.
			Build.Fill(shop, data["ShopMenu"]);
			foreach (GameObject row in Build.Rows(shop.rootGo, data["Goods"]))
			{
				Goods goods = row.GetComponent<Goods>();
				RoleMenuGroup.Finish(goods, null);
				ItemProfile item;
				// Each hashId must match a profile loaded into itemMgr from Items.json. Otherwise
				// item stays null and the next line throws.
				GlobalManager.Instance.itemMgr.GetProfile(goods.hashId, out item);
				goods.title.text = Localization.Get(item.GetComponent<ItemDesc>().title);
				// For example, payPrice 500 with payGlod true reads "500 gold".
				goods.price.text = goods.payPrice + (goods.payGlod ? " gold" : " diamonds");
				shop.goodsList.Add(goods);
			}
			// diamondCM sets the count, so amountCM needs at least as many entries.
			for (int i = 0; i < shop.diamondCM.Count; i++)
			{
				shop.goodsCM.Add(RoleMenuGroup.Caption(Build.Button("btnCM" + i, shop.rootGo), "btnCM" + i + ": combat machine x" + shop.amountCM[i] + ", " + shop.diamondCM[i] + " diamonds"));
			}
			shop.goodsCoinx2 = RoleMenuGroup.Caption(Build.Button("goodsCoinx2", shop.rootGo), "goodsCoinx2: double gold");
			shop.goodsExpx2 = RoleMenuGroup.Caption(Build.Button("goodsExpx2", shop.rootGo), "goodsExpx2: double exp");
			Tips(shop, shop.rootGo);
			return shop.gameObject;
		}

		/// <summary>Gold for diamonds.</summary>
		[Prefab("pnlgoldshop")]
		static GameObject GoldShopScreen(string name)
		{
			GlodShop shop = RoleMenuGroup.Menu<GlodShop>(new GameObject(name), "goldshop");
			Build.Fill(shop, Build.Data("MainMenu")["GlodShop"]);
			// amounts sets the count, and keys and pays are read at the same index.
			for (int i = 0; i < shop.amounts.Count; i++)
			{
				shop.btns.Add(RoleMenuGroup.Caption(Build.Button("btnGold" + i, shop.rootGo), "btnGold" + i + ": " + shop.keys[i] + " for " + shop.pays[i] + " diamonds"));
			}
			RoleMenuGroup.Finish(shop, null);
			return shop.gameObject;
		}

		/// <summary>Diamonds for money (billing); the buttons in the order of DiamondShop's SKUs.</summary>
		[Prefab("pnldiamondshop")]
		static GameObject DiamondShopScreen(string name)
		{
			DiamondShop shop = RoleMenuGroup.Menu<DiamondShop>(new GameObject(name), "diamondshop");
			// Each amount gets a button named after it, for example "btn60".
			foreach (int n in new[] { 60, 150, 230, 500, 800, 3500, 12000 })
			{
				shop.btns.Add(RoleMenuGroup.Caption(Build.Button("btn" + n, shop.rootGo), "btn" + n + ": " + n + " diamonds"));
			}
			Tips(shop, shop.rootGo);
			return shop.gameObject;
		}

		/// <summary>The mission list with its award panel.</summary>
		[Prefab("pnlmenumission")]
		static GameObject MissionScreen(string name)
		{
			MissionMenu menu = RoleMenuGroup.Menu<MissionMenu>(new GameObject(name), "missions");
			// The mission row prefab carries its own collider so each row can be clicked.
			menu.itemPrefab = Engine.BuildAsset(() => {
				MissionItem row = Build.Add<MissionItem>(new GameObject("mission"));
				row.gameObject.AddComponent<BoxCollider>();
				Build.Label("text", row.iconLocked, "locked");
				return row.gameObject;
			}).GetComponent<MissionItem>();
			RoleMenuGroup.Finish(menu, null);
			// The award panel sits on the menu's GameObject, outside rootGo.
			UIGetAward award = Build.Add<UIGetAward>(Build.Go("UIGetAward", menu.gameObject));
			for (int i = 0; i < 3; i++)
			{
				// Each of the three reward slots holds an empty label child.
				UITexture slot = Build.Go("slot" + i, award.rootGo).AddComponent<UITexture>();
				Build.Label("text", slot.gameObject);
				award.slots.Add(slot);
			}
			RoleMenuGroup.Captions(award);
			return menu.gameObject;
		}
	}
}
