using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The tables and fighters more than one scene holds: the heroes' and the equipment
	/// databases, and the hero prefabs for the battle room and the map.
	/// </summary>
	public static class Tables
	{
		public static readonly string[] heroKeys = { "miller", "bonita", "mary" };

		/// <summary>The heroes' database: one Role per row of Heroes.json.</summary>
		public static RoleManager Heroes(GameObject parent)
		{
			GameObject go = Build.Go("roleMgr", parent);
			Build.Rows(go, Build.Data("Heroes"));
			return go.AddComponent<RoleManager>();
		}

		/// <summary>The equipment database: one Equipment per row of Equipment.json.</summary>
		public static EquipmentManager Equipment(GameObject parent)
		{
			GameObject go = Build.Go("equipmentMgr", parent);
			Build.Rows(go, Build.Data("Equipment"));
			return go.AddComponent<EquipmentManager>();
		}

		/// <summary>The heroes' battle-room prefabs, by role key.</summary>
		public static RolePrefabs HeroesInRoom(GameObject parent)
		{
			RolePrefabs rp = Build.Go("roleInRoom", parent).AddComponent<RolePrefabs>();
			foreach (string key in heroKeys)
			{
				rp.prefabs.Add(Fighter(key, true, 1, 2, 3));
			}
			return rp;
		}

		/// <summary>
		/// A fighter of the battle room (an asset): the model child carries RoleAnimInRoom and a
		/// skeleton whose "attack" raises one "combo" and whose skill i raises combosPerSkill[i];
		/// the children pos_hudtext and pos_movetarget are where hit texts show and where an
		/// attacker stops.
		/// </summary>
		public static GameObject Fighter(string key, bool moveForward, params int[] combosPerSkill)
		{
			return Engine.BuildAsset(() => {
				GameObject root = new GameObject(key);
				GameObject model = Build.Go("model", root);
				SkeletonAnimation sa = model.AddComponent<SkeletonAnimation>();
				sa.loop = true;
				sa.AnimationName = "idle";
				sa.animations.Add(Animation("attack", 1));
				RoleAnimInRoom anim = model.AddComponent<RoleAnimInRoom>();
				anim.moveForward = moveForward;
				List<RoleAnimInRoom.SkillAnim> skills = new List<RoleAnimInRoom.SkillAnim>();
				for (int i = 0; i < combosPerSkill.Length; i++)
				{
					sa.animations.Add(Animation("skill" + i, combosPerSkill[i]));
					skills.Add(new RoleAnimInRoom.SkillAnim { name = "skill" + i });
				}
				anim.all = skills.ToArray();
				Build.Go("pos_hudtext", root).transform.localPosition = new Vector3(0, 150, 0);
				Build.Go("pos_movetarget", root).transform.localPosition = new Vector3(-120, 0, 0);
				return root;
			});
		}

		static Spine.Animation Animation(string name, int combos)
		{
			Spine.Animation a = new Spine.Animation { name = name, duration = 0.2f * combos + 0.3f };
			for (int i = 0; i < combos; i++)
			{
				a.events.Add(new Spine.Event { time = 0.1f + 0.2f * i, data = { name = "combo" } });
			}
			return a;
		}

		/// <summary>The hero walking the map, made by UILoading for the current hero.</summary>
		[Prefab("RoleInMap_miller", "RoleInMap_bonita", "RoleInMap_mary")]
		static GameObject HeroInMap(string name)
		{
			GameObject root = new GameObject(name);
			Build.Go("model", root).AddComponent<SkeletonAnimation>();
			root.AddComponent<RoleAnimInMap>();
			return root;
		}
	}
}
