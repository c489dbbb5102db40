/*
 * Builds the menu and the level in code from the game's own components. Inactive and UI create
 * objects, and Add deactivates an object, adds a component, runs a wiring callback and then
 * restores the active flag, so Unity runs the component's Awake only once its fields are set.
 * Services creates the singletons that both builders share. BuildMenu makes the UI root before
 * calling Services so that Services reuses it instead of making a second one. Each builder returns
 * a Menu or a Level that holds the components it made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's scenes and prefabs hold, with the game's own classes, as Unity would
/// load them: each object is wired while inactive, then activated.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// References to the components BuildMenu creates, so callers can reach them without searching
	/// the scene.
	/// </summary>
	public class Menu
	{
		public Camera Camera;
		public PlayServices PlayServices;
		public GameObject Loader;
		public LoginManager Login;
		public ShopUI Shop;
		public AllGoodsLoader Goods;
		public ShopGoodsInfo GoodsInfo;
		public Leaderboard_Manager Leaderboard;
		public Dialogue Dialogue;
		public ScriptEditor Script;
		public MessageBox MessageBox;
		public VersionInfo Version;
	}

	/// <summary>
	/// The components BuildLevel creates; Zombies keeps build order, so index z is the z-th zombie
	/// placed by the spawn loop.
	/// </summary>
	public class Level
	{
		public Agent_Human Player;
		public WeaponRifle Rifle;
		public Weapon_Medkit Medkit;
		public List<AI_Agent_Enemy> Zombies = new List<AI_Agent_Enemy>();
		public AI_Agent_Neutral Neutral;
		public AI_Agent_Barricade Barricade;
		public LightProbeFromNavmesh Probes;
	}

	/// <summary>
	/// The object is deactivated before any component is added, so none of them wakes until the
	/// caller activates it; SetParent with false keeps the local transform as created, and a null
	/// parent leaves the object at the scene root.
	/// </summary>
	public static GameObject Inactive(string name, Transform parent = null, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.SetParent(parent, false);
		foreach (Type type in components) go.AddComponent(type);
		return go;
	}

	/// <summary>
	/// RectTransform is added through Inactive before the other components, so those wake with it
	/// already present; unlike Inactive, the object comes back active.
	/// </summary>
	public static GameObject UI(string name, Transform parent, params Type[] components)
	{
		GameObject go = Inactive(name, parent, typeof(RectTransform));
		foreach (Type type in components) go.AddComponent(type);
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// If the object was inactive it stays inactive after wiring, and the caller activates it
	/// later; if it was active, activation happens here, right after wire has run.
	/// </summary>
	public static T Add<T>(GameObject go, Action<T> wire) where T : Component
	{
		bool active = go.activeSelf;
		go.SetActive(false);
		T component = go.AddComponent<T>();
		wire(component);
		go.SetActive(active);
		return component;
	}

	/// <summary>
	/// The as cast yields null instead of throwing when the asset is missing or of another type.
	/// </summary>
	public static T Material<T>(string name) where T : UnityEngine.Object
	{
		return Resources.Load(name) as T;
	}

	/// <summary>
	/// A mono clip at 44100 Hz holds 44100 samples a second: 1 s gives 44100 samples, and the 120 s
	/// music gives 5,292,000.
	/// </summary>
	static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
	}

	/// <summary>The services both scenes share: Google Play with its loader, statistics, messages, effects.</summary>
	public static PlayServices Services(out GameObject loader)
	{
		// GameObject.Find only finds active objects; UI returns its object active, so a root made
		// by BuildMenu is found here.
		GameObject ui = GameObject.Find("UI") ?? UI("UI", null);
		GameObject box = UI("Loader", ui.transform, typeof(Text));
		// Add on this new, active object deactivates it, wires the loader into PlayServices and
		// reactivates it, so Awake already sees the loader fields.
		PlayServices services = Add<PlayServices>(new GameObject("PlayServices"), p =>
		{
			p.Loader = box;
			p.LoaderText = box.GetComponent<Text>();
		});
		// The loader box is hidden only after PlayServices has been wired with it; ShowLoader
		// turns it back on.
		box.SetActive(false);
		loader = box;
		new GameObject("StatisticsManager").AddComponent<StatisticsManager>();
		// Wired the same way as the loader: MessageBox gets the box and its Text, then the box is
		// hidden until ShowMessage activates it.
		GameObject message = UI("MessageBox", ui.transform, typeof(Text));
		Add<MessageBox>(new GameObject("MessageBoxManager"), m =>
		{
			m.Box = message;
			m.Message = message.GetComponent<Text>();
		});
		message.SetActive(false);
		new GameObject("Achievement_Unlocker").AddComponent<Achievement_Unlocker>();
		new GameObject("EffectManager").AddComponent<EffectManager>();
		return services;
	}

	public static AudioPlayer Sounds(GameObject go)
	{
		// AudioPlayer.PlaySound matches clips by exact name, so these names are the keys callers
		// must use.
		return Add<AudioPlayer>(go, a => a.Clips.AddRange(new[] { Clip("Bell", 1), Clip("Dialogue", 1), Clip("Medkit_use", 1) }));
	}

	/// <summary>A weapon prefab in Resources/Weapons: the weapon, its box, and a weapon and a hands mesh.</summary>
	public static T WeaponPrefab<T>(ShopManager.IAPid sku) where T : Weapon
	{
		// The object is named after the SKU and registered under Weapons/ plus the SKU, so it can
		// be looked up by its purchase id.
		GameObject go = new GameObject(sku.ToString());
		go.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 0.6f);
		// For each of the two bones, a mesh child gets a skinned renderer whose root bone is a
		// separate child object named after that bone.
		foreach (string bone in new[] { "weapon_bone", "hand_bone" })
		{
			GameObject mesh = new GameObject(bone + "_mesh");
			mesh.transform.SetParent(go.transform);
			mesh.AddComponent<SkinnedMeshRenderer>().rootBone = new GameObject(bone) { transform = { parent = go.transform } }.transform;
		}
		Resources.Add("Weapons/" + sku, go);
		T weapon = go.AddComponent<T>();
		weapon.GoogleIAPKey = sku;
		return weapon;
	}

	/// <summary>
	/// The UI root is created before Services runs so Services finds it by name rather than
	/// building its own.
	/// </summary>
	public static Menu BuildMenu()
	{
		Menu menu = new Menu();
		GameObject ui = UI("UI", null);
		menu.PlayServices = Services(out menu.Loader);
		Transform canvas = ui.transform;

		// The camera is tagged MainCamera and given its sounds while inactive, so everything is in
		// place when it wakes.
		GameObject camera = Inactive("Main Camera", null, typeof(Camera));
		camera.tag = "MainCamera";
		Sounds(camera);
		camera.SetActive(true);
		menu.Camera = camera.GetComponent<Camera>();

		new GameObject("ErrorLogger").AddComponent<ErrorLogger>();
		Add<BackgroundMusicPlayer>(new GameObject("Music"), m => m.Music = Clip("Music", 120));
		GameObject version = UI("Version", canvas, typeof(Text));
		menu.Version = Add<VersionInfo>(version, v => v.version = version.GetComponent<Text>());
		new GameObject("ShopManager").AddComponent<ShopManager>();

		// Sign-in panel.
		GameObject panel = UI("UserPanel", canvas, typeof(UpdatePanelSize));
		// Each row is a 60-high Text; UpdatePanelSize.SetTransform adds up the heights of the
		// active children, so with UserInfo and LoginTip visible the panel is 120 high.
		Func<string, GameObject> row = name =>
		{
			GameObject go = UI(name, panel.transform, typeof(Text));
			((RectTransform)go.transform).sizeDelta = new Vector2(400, 60);
			return go;
		};
		GameObject userInfo = row("UserInfo"), login = row("LoginTip"), logout = row("LogoutTip");
		GameObject achievements = row("Achievements"), arena = row("ArenaTop"), players = row("PlayersTop");
		// The signed-in rows wait for sign-in.
		foreach (GameObject signedIn in new[] { logout, achievements, arena, players }) signedIn.SetActive(false);
		GameObject rank = UI("Rank", userInfo.transform, typeof(RankIcon));
		// RankIcon.Value clamps into this array, so with three sprites a value of 5 shows Rank2,
		// and a negative value shows Rank0.
		rank.GetComponent<RankIcon>().Ranks = new[] { new Sprite { name = "Rank0" }, new Sprite { name = "Rank1" }, new Sprite { name = "Rank2" } };

		// Leaderboard: UI/GPGInfo/GPGInfo holds the table of rows.
		GameObject info = UI("GPGInfo", canvas);
		GameObject inner = UI("GPGInfo", info.transform);
		// The table stays inactive until its five rows and the Leaderboard_Manager are wired, then
		// it is activated.
		GameObject table = Inactive("Table", inner.transform, typeof(RectTransform));
		// Each row holds Position, Name and Score texts with SetUIColor, a rank icon and a GPGRow.
		for (int i = 0; i < 5; i++)
		{
			GameObject r = UI("Row" + i, table.transform);
			foreach (string cell in new[] { "Position", "Name", "Score" }) UI(cell, r.transform, typeof(Text), typeof(SetUIColor));
			UI("Rank", r.transform, typeof(RankIcon));
			r.AddComponent<GPGRow>();
		}
		Func<string, Button> button = name => UI(name, inner.transform, typeof(Button)).GetComponent<Button>();
		// The title objects and buttons are created inside the callback, under the inner GPGInfo,
		// while the table is still inactive.
		menu.Leaderboard = Add<Leaderboard_Manager>(table, l =>
		{
			l.TopPlayersTitle = UI("PlayersTitle", inner.transform);
			l.TopArenaTitle = UI("ArenaTitle", inner.transform);
			l.Today = button("Today");
			l.Week = button("Week");
			l.AllTime = button("AllTime");
			l.Friends = button("Friends");
			l.Global = button("Global");
		});
		table.SetActive(true);
		// The whole leaderboard starts hidden; it is handed to LoginManager as its Leaderboard.
		info.SetActive(false);

		// LoginManager receives every sign-in row, the leaderboard, the rank icon, the name text
		// and the panel's size updater.
		menu.Login = Add<LoginManager>(new GameObject("LoginManager"), l =>
		{
			l.AchievementsButton = achievements;
			l.ArenaTop = arena;
			l.PlayersTop = players;
			l.UserInfo = userInfo;
			l.Leaderboard = info;
			l.LoginTip = login;
			l.LogoutTip = logout;
			l.Icon = rank.GetComponent<RankIcon>();
			l.PlayerName = userInfo.GetComponent<Text>();
			l.SizeUpdater = panel.GetComponent<UpdatePanelSize>();
		});

		// Shop: the goods list with its item template, the chosen good's view and the shop screen.
		WeaponPrefab<WeaponRifle>(ShopManager.IAPid.defaultHeavyWeapon);
		WeaponPrefab<WeaponPistol>(ShopManager.IAPid.defaultLightWeapon);
		WeaponPrefab<WeaponSniperRifle>(ShopManager.IAPid.weapon_sr_l96a1);
		WeaponPrefab<WeaponSubMashineGun>(ShopManager.IAPid.weapon_smg_mp5);
		// The item template stays inactive; it only serves as the Template that AllGoodsLoader is
		// given.
		GameObject shopScreen = UI("Shop", canvas);
		GameObject template = Inactive("Item", shopScreen.transform, typeof(RectTransform), typeof(Image), typeof(Button), typeof(Item));
		foreach (string child in new[] { "Equip", "Buy", "Armed" }) UI(child, template.transform);
		UI("Name", template.transform, typeof(Text));
		// The goods list is wired while inactive, gets a separate WeaponRoot object, and is
		// activated once wiring is done.
		GameObject list = Inactive("Goods", shopScreen.transform, typeof(RectTransform));
		menu.Goods = Add<AllGoodsLoader>(list, g =>
		{
			g.Template = template;
			g.Scroll = (RectTransform)list.transform;
			g.WeaponRoot = new GameObject("WeaponRoot").transform;
		});
		list.SetActive(true);
		// The callback reads menu.Goods at wiring time, so the goods loader must be built before
		// this view.
		GameObject goodsInfo = UI("GoodsInfo", shopScreen.transform);
		menu.GoodsInfo = Add<ShopGoodsInfo>(goodsInfo, s =>
		{
			s.Loader = menu.Goods;
			s.Name = UI("Name", goodsInfo.transform, typeof(Text)).GetComponent<Text>();
			s.Price = UI("Price", goodsInfo.transform, typeof(Text)).GetComponent<Text>();
		});
		GameObject mainMenu = UI("MainMenu", canvas);
		// ShopUI shows the shop screen and hides the main menu; the shop screen itself is hidden
		// only after ShopUI is wired.
		menu.Shop = Add<ShopUI>(new GameObject("ShopUI"), s =>
		{
			s.OfflineMode = UI("OfflineMode", shopScreen.transform);
			s.ToShow = new[] { shopScreen };
			s.ToHide = new[] { mainMenu };
		});
		shopScreen.SetActive(false);

		// Dialogue with its actors; the script has no steps here, since a step pauses the game until OK.
		GameObject dialogue = UI("Dialogue", canvas);
		GameObject message = UI("Message", dialogue.transform, typeof(Text), typeof(I2.Loc.Localize));
		// Each of the three actors takes its display name and sprite name from its enum name.
		menu.Dialogue = Add<Dialogue>(new GameObject("DialogueManager"), d =>
		{
			d.DualogueObject = dialogue;
			d.ActorIamge = UI("Actor", dialogue.transform, typeof(Image)).GetComponent<Image>();
			d.ActorName = UI("ActorName", dialogue.transform, typeof(Text)).GetComponent<Text>();
			d.Message = message.GetComponent<Text>();
			foreach (Dialogue.Actors actor in new[] { Dialogue.Actors.SarahDirt, Dialogue.Actors.DrHiggs, Dialogue.Actors.KobyParker })
				d.ActorList.Add(new Dialogue.Actor { ActorID = actor, ActorName = actor.ToString(), ActorSprite = new Sprite { name = actor.ToString() } });
		});
		dialogue.SetActive(false);
		// With an empty Steps list, Start calls NextStep, Current goes from -1 to 0, 0 < 0 fails,
		// and no dialogue is shown.
		menu.Script = new GameObject("ScriptEditor").AddComponent<ScriptEditor>();
		// This returns the MessageBox that Services created, since its Awake has already stored it
		// as the instance.
		menu.MessageBox = MessageBox.GetInstance();
		return menu;
	}

	/// <summary>A zombie, built inactive and then activated like a prefab.</summary>
	public static AI_Agent_Enemy Zombie(Vector3 position, Vector3 lookAt)
	{
		// The root stays inactive while every body part is attached, and AI_Agent_Enemy is added
		// last, so all parts exist when it wakes.
		GameObject root = Inactive("Zombie", null, typeof(Animator), typeof(NavMeshAgent), typeof(SphereCollider), typeof(AudioPlayer));
		root.transform.position = position;
		// The root turns toward lookAt: Vector3.zero faces the origin, while lookAt = position * 2
		// makes the direction equal the position, pointing away from the origin.
		root.transform.rotation = Quaternion.LookRotation(lookAt - position);
		// Init makes the root collider solid with radius 0.5: it sits below the legs, so no part is behind it.
		root.GetComponent<SphereCollider>().center = new Vector3(0, -0.25f, 0);
		GameObject hips = new GameObject("Hips");
		hips.transform.SetParent(root.transform, false);
		GameObject body = new GameObject("Body");
		body.transform.SetParent(root.transform, false);
		body.AddComponent<SkinnedMeshRenderer>().rootBone = hips.transform;
		PhysicMaterial flesh = Material<PhysicMaterial>("PhysicsMaterials/Impact");
		// Creates a child at the given local position with a sphere collider of the given radius
		// and the flesh material, then returns the added part component for the caller to cast.
		Func<string, Vector3, float, Type, Component> part = (name, at, radius, type) =>
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(root.transform, false);
			go.transform.localPosition = at;
			SphereCollider c = go.AddComponent<SphereCollider>();
			c.radius = radius;
			c.sharedMaterial = flesh;
			return go.AddComponent(type);
		};
		PhysicMaterial gore = Material<PhysicMaterial>("PhysicsMaterials/Gore"), off = Material<PhysicMaterial>("PhysicsMaterials/ShootOff");
		Zombie_Head head = (Zombie_Head)part("Head", new Vector3(0, 1.7f, 0), 0.15f, typeof(Zombie_Head));
		head.HeadBlowEffect = Material<PhysicMaterial>("PhysicsMaterials/HeadBlow");
		head.ShootOffEffect = off;
		// Arms sit at x = ±0.3 and legs at half that, ±0.15.
		foreach (float side in new[] { -0.3f, 0.3f })
		{
			Zombie_Arm arm = (Zombie_Arm)part("Arm", new Vector3(side, 1.3f, 0), 0.1f, typeof(Zombie_Arm));
			arm.ShootOffEffect = off;
			arm.Blow = gore;
			Zombie_Leg leg = (Zombie_Leg)part("Leg", new Vector3(side / 2, 0.5f, 0), 0.12f, typeof(Zombie_Leg));
			leg.ShootOffEffect = off;
			leg.Blow = gore;
		}
		((Zombie_Body)part("Torso", new Vector3(0, 1.25f, 0), 0.25f, typeof(Zombie_Body))).Blow = gore;
		part("Pelvis", new Vector3(0, 0.9f, 0), 0.15f, typeof(Zombie_Pelvis));
		AI_Agent_Enemy enemy = root.AddComponent<AI_Agent_Enemy>();
		enemy.FireSparks = Material<PhysicMaterial>("PhysicsMaterials/FireSparks");
		root.SetActive(true);
		return enemy;
	}

	/// <summary>
	/// Services runs first, then NewAI and RespawnManager are created before any agent is built.
	/// </summary>
	public static Level BuildLevel(int zombies)
	{
		Level level = new Level();
		Services(out GameObject loader);
		new GameObject("NewAI").AddComponent<NewAI>();
		new GameObject("RespawnManager").AddComponent<RespawnManager>();

		// The player first: NewAI keeps index 0 for the human.
		GameObject camera = Inactive("Main Camera", null, typeof(Camera), typeof(SphereCollider));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 1.7f, 0);
		Sounds(camera);
		// The rifle is wired with its key, muzzle and flash before activation, so Weapon.Awake
		// reads the data row for that key.
		GameObject rifle = Inactive("Rifle", camera.transform);
		level.Rifle = Add<WeaponRifle>(rifle, w =>
		{
			w.GoogleIAPKey = ShopManager.IAPid.defaultHeavyWeapon;
			w.Muzzle = new GameObject("Muzzle") { transform = { parent = rifle.transform } }.transform;
			w.MuzzleFlash = Material<PhysicMaterial>("PhysicsMaterials/MuzzleFlash");
		});
		rifle.SetActive(true);
		GameObject medkit = Inactive("Medkit", camera.transform);
		level.Medkit = Add<Weapon_Medkit>(medkit, m => m.GoogleIAPKey = ShopManager.IAPid.defaultMedkit);
		medkit.SetActive(true);
		// Agent_Human is added to the still-inactive camera with the rifle as its current weapon,
		// and wakes when the camera is activated.
		level.Player = Add<Agent_Human>(camera, h => h.CurrentWeapon = level.Rifle);
		camera.SetActive(true);

		// Spawn points from a small baked NavMesh: two triangles of a 20 by 20 floor.
		NavMesh.Baked = new NavMeshTriangulation
		{
			vertices = new[] { new Vector3(-10, 0, -10), new Vector3(10, 0, -10), new Vector3(10, 0, 10), new Vector3(-10, 0, 10) },
			indices = new[] { 0, 1, 2, 0, 2, 3 }
		};
		GameObject probes = new GameObject("LightProbes");
		level.Probes = probes.AddComponent<LightProbeFromNavmesh>();
		probes.GetComponent<BoxCollider>().enabled = false;
		// Spawn points stand on the floor, not on the ceiling layer.
		level.Probes.GenerateCelling = false;
		// GenerateGO runs after GenerateCelling is cleared, so the flag already applies.
		level.Probes.GenerateGO();

		// Zombie i stands at angle 0.7·i radians and radius 8 + i: zombie 0 is at (0, 0, 8), and
		// zombie 1 at about (5.80, 0, 6.88). Even indexes face the origin.
		for (int i = 0; i < zombies; i++)
		{
			float angle = i * 0.7f;
			Vector3 at = new Vector3((float)Math.Sin(angle) * (8 + i), 0, (float)Math.Cos(angle) * (8 + i));
			// Every other zombie faces away, so it idles and wanders until it notices the player.
			level.Zombies.Add(Zombie(at, i % 2 == 0 ? Vector3.zero : at * 2));
		}

		// The neutral agent has a 2 m trigger sphere that starts disabled; its body's root bone is
		// the root itself.
		GameObject neutral = Inactive("Neutral", null, typeof(Animator), typeof(NavMeshAgent));
		neutral.transform.position = new Vector3(6, 0, -6);
		SphereCollider eat = neutral.AddComponent<SphereCollider>();
		eat.isTrigger = true;
		eat.radius = 2f;
		eat.enabled = false;
		GameObject neutralBody = new GameObject("Body");
		neutralBody.transform.SetParent(neutral.transform, false);
		neutralBody.AddComponent<SkinnedMeshRenderer>().rootBone = neutral.transform;
		level.Neutral = neutral.AddComponent<AI_Agent_Neutral>();
		neutral.SetActive(true);

		// The barricade already carries InteractionTarget_Barricade when AI_Agent_Barricade is
		// added, and both wake on activation.
		GameObject barricade = Inactive("Barricade", null, typeof(InteractionTarget_Barricade));
		barricade.transform.position = new Vector3(-4, 0, 4);
		level.Barricade = barricade.AddComponent<AI_Agent_Barricade>();
		barricade.SetActive(true);
		return level;
	}
}
