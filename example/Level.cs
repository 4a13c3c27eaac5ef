/*
 * Registers a builder for level 0 and loads it at once, so that every later load of level 0
 * rebuilds the whole scene from nothing. Build lays down a 200-by-200 ground and puts on it the
 * player with its sword, a camera, a breakable crate holding a gem, a loose coin, a door, four
 * citizens, grass, a coffin and a sign. The helpers share one pattern: Make names, tags and places
 * an object, and Box gives it a collider. Body, Sword and AddLoot are built on top of those two.
 * Prefab deactivates the objects that serve only as templates, so they take no part in frames.
 */
using System.IO;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The host's part for level 0: builds in code what the engine's scene would hold, with empty objects
/// in place of the art, and registers it so that Application.LoadLevel(0) builds it again.
/// </summary>
public static class Level {
	// Run files are run<N>.txt in the folder, which is created if missing.
	public static void Open(string folder) {
		// This does nothing when the folder already exists, so reopening the same folder keeps
		// earlier run files.
		Directory.CreateDirectory(folder);
		// The closure keeps the same path prefix, so each rebuild, including one after the player
		// dies, records into and replays from the same folder.
		Application.Register(0, () => Build(Path.Combine(folder, "run")));
		// Called from outside a frame, this builds the scene immediately rather than at a frame's
		// end.
		Application.LoadLevel(0);
	}

	static void Build(string copyPath) {
		// The ground is 1 high with its centre at y = -0.5, so its top face is y = 0 and it spans
		// x and z from -100 to 100. Anything pushed past 100 has nothing under it and falls.
		Box(Make("Ground", new Vector3(0, -0.5f, 0)), new Vector3(200, 1, 200), false);

		// One corpse template is shared by the ghost and all four citizens.
		GameObject corpse = Prefab(new GameObject("Corpse") { tag = "Dead" });
		// The ghost template stays inactive, so it neither runs nor collides; only copies made
		// from it act.
		GameObject ghost = Prefab(Body("Ghost", "PlayerCopy", Vector3.zero));
		// The sword is built under the ghost, so a copy of the ghost brings its own sword along.
		PlayerCopy copy = ghost.AddComponent<PlayerCopy>();
		copy.HP = 10;
		copy.Dead = corpse;
		copy.WeaponObject = Sword(ghost);

		// A y of 0.75 is half the default body height of 1.5, which puts the bottom of the box
		// exactly on the ground's top at 0.
		GameObject playerObject = Body("Player", "Player", new Vector3(0, 0.75f, 0));
		// The rigidbody is what makes the player fall; without it, jumping and falling off the
		// edge would have no gravity.
		playerObject.AddComponent<Rigidbody>();
		Player player = playerObject.AddComponent<Player>();
		player.HP = 100;
		player.MovementSpeed = 5;
		player.RotateSpeed = 5;
		player.JumpHeight = 5;
		player.WeaponObject = Sword(playerObject);
		player.CopyPrefab = ghost;
		player.CopyPath = copyPath;
		player.CopyType = ".txt";

		// The camera starts at the player's (0, 0.75, 0) plus the offset (0, 10, -8), that is (0,
		// 10.75, -8).
		Camera camera = Make("Camera", new Vector3(0, 10.75f, -8)).AddComponent<Camera>();
		camera.PlayerObject = playerObject;
		camera.CameraPosition = new Vector3(0, 10, -8);

		// The crate is 1 high with its centre at y = 0.5, so it also rests on y = 0.
		GameObject crate = Make("Crate", new Vector3(4.5f, 0.5f, 0), "CanDestroy");
		Box(crate, new Vector3(1, 1, 1), false);
		DestroyObject crateParts = crate.AddComponent<DestroyObject>();
		crateParts.HP = 10;
		crateParts.Particles = Prefab(new GameObject("Particles"));
		// The gem is created where the crate stands and handed to the crate as its loot.
		crateParts.Loot = AddLoot("gem", crate.transform.position);
		AddLoot("coin", new Vector3(-3, 0.5f, 0));

		GameObject door = Make("Door", new Vector3(-6, 1, 15), "Door");
		// The door's trigger spans x from -7.5 to -4.5 and z from 14.5 to 15.5, which is across
		// the Walker's route from z = 3 to z = 25 along x = -6.
		Box(door, new Vector3(3, 2, 1), true);
		door.AddComponent<Animator>();

		// Points are (x, z) pairs on the ground. The Walker starts on its first point.
		AddCitizen("Walker", "citizen", -6, 3, corpse, new Vector2(-6, 3), new Vector2(-6, 25));
		// With no points passed, the params array is empty.
		AddCitizen("Guard", "stay", 6, 12, corpse);
		AddCitizen("Brute", "agressive", 9, 5, corpse, new Vector2(9, 5), new Vector2(25, 5));
		AddCitizen("Police", "police", -9, -5, corpse, new Vector2(-9, -5), new Vector2(-25, -5));

		Grass grass = Make("Grass", new Vector3(0, 0, -20)).AddComponent<Grass>();
		// The two grass templates are inactive, like the other prefabs.
		grass.GrassPrefabs = new[] { Prefab(new GameObject("Tuft")), Prefab(new GameObject("Reed")) };
		grass.Count = 10;
		// Min and Max bound the scatter area in x and z: x runs from -20 to 20 and z from -30 to
		// -10.
		grass.Min = new Vector2(-20, -30);
		grass.Max = new Vector2(20, -10);

		GameObject coffin = Make("Coffin", new Vector3(-20, 0.5f, -25));
		coffin.AddComponent<Animator>();
		CoffinDance dance = coffin.AddComponent<CoffinDance>();
		dance.Speed = 1;
		dance.Dances = 3;

		Phrase phrase = Make("Sign", new Vector3(3, 1, -3)).AddComponent<Phrase>();
		phrase.text = "Welcome to town.";
		phrase.answers = new[] { "Thanks.", "Leave me alone." };
	}

	static GameObject Make(string name, Vector3 position, string tag = "Untagged", Transform parent = null) {
		var made = new GameObject(name) { tag = tag };
		// The parent is set before the position, so that the position given is taken as a world
		// position under that parent.
		made.transform.parent = parent;
		made.transform.position = position;
		return made;
	}

	// A prefab is an object kept out of the loop; its copies are active.
	static GameObject Prefab(GameObject original) {
		original.SetActive(false);
		return original;
	}

	static void Box(GameObject owner, Vector3 size, bool trigger) {
		BoxCollider box = owner.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
	}

	// Citizens are 1 high: their underfoot sphere reaches only 0.6 below their middle.
	static GameObject Body(string name, string tag, Vector3 position, float height = 1.5f) {
		GameObject body = Make(name, position, tag);
		body.AddComponent<Animator>();
		// The box is centred on the object, so at y = 0.75 a height of 1.5 reaches from 0 to 1.5.
		Box(body, new Vector3(1, height, 1), false);
		return body;
	}

	// The weapon hangs four levels below its wielder, as Weapon expects, and reaches in front of it.
	static GameObject Sword(GameObject wielder) {
		Transform hand = wielder.transform;
		// Each part is made at the current hand and parented to it, which chains Shoulder, Arm and
		// Hand under the wielder.
		foreach (string part in new[] { "Shoulder", "Arm", "Hand" }) hand = Make(part, hand.position, "Untagged", hand).transform;
		// The sword starts 0.8 ahead along +z, the way a wielder that has not turned faces.
		GameObject sword = Make("Sword", hand.position + new Vector3(0, 0, 0.8f), "Untagged", hand);
		// The sword carries two trigger boxes, one cube and one tall and thin.
		Box(sword, new Vector3(0.8f, 0.8f, 0.8f), true);
		Box(sword, new Vector3(0.4f, 1.2f, 0.4f), true);
		Weapon weapon = sword.AddComponent<Weapon>();
		weapon.Damage = 5;
		weapon.AttackRate = 0.5f;
		return sword;
	}

	static GameObject AddLoot(string name, Vector3 position) {
		GameObject loot = Make(name, position, "Loot");
		Box(loot, new Vector3(1.5f, 1, 1.5f), true);
		Loot item = loot.AddComponent<Loot>();
		item.Name = name;
		item.DestroySpeed = 2;
		// The marker floats one unit above the loot and starts hidden.
		item.Marker = Make("Marker", position + new Vector3(0, 1, 0), "Untagged", loot.transform);
		item.Marker.SetActive(false);
		Make("Model", position, "Untagged", loot.transform).AddComponent<PickUpAnim>().AnimSpeed = 1;
		return loot;
	}

	static void AddCitizen(string name, string botType, float x, float z, GameObject corpse, params Vector2[] points) {
		// Height 1 at y = 0.5 puts a citizen's feet on the ground's top.
		GameObject body = Body(name, "Citizen", new Vector3(x, 0.5f, z), 1);
		body.AddComponent<Rigidbody>();
		body.AddComponent<NavMeshAgent>();
		Citizen citizen = body.AddComponent<Citizen>();
		citizen.HP = 10;
		citizen.BotType = botType;
		citizen.SeeDist = 20;
		citizen.RunTimer = 1;
		citizen.Points = points;
		citizen.Dead = corpse;
		citizen.WeaponObject = Sword(body);
	}
}
