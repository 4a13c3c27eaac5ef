using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The level is static state, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a feature, then the rules they rest on: each starts from a fresh level 0
/// of the example, with a fresh folder for run files, and drives the stand-in's loop as a user would.
/// </summary>
public class GameTests : IDisposable {
	/// <summary>
	/// xUnit makes a new instance for each test, so every test gets its own empty folder.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory().FullName;

	public GameTests() => Level.Open(folder);

	public void Dispose() => Directory.Delete(folder, true);

	static void Frames(int count, string axis = null) {
		foreach (string name in new[] { "Horizontal", "Vertical", "Jump", "Attack", "Pick" }) Input.SetAxis(name, 0);
		if (axis != null) Input.SetAxis(axis, 1);
		for (int i = 0; i < count; i++) Application.Step();
	}

	/// <summary>
	/// When several objects share a name, such as corpse copies, the first in the scene's list is
	/// returned.
	/// </summary>
	static GameObject Find(string name) =>
		Object.FindObjectsOfType<Transform>().Select(each => each.gameObject).FirstOrDefault(each => each.name == name);

	static T Get<T>(string name) => Find(name).GetComponent<T>();

	static Player Hero() => Get<Player>("Player");

	/// <summary>
	/// A y of 0.75 keeps the player's feet on the ground's top, so placing the player causes no
	/// fall.
	/// </summary>
	static void Place(string name, float x, float z) => Find(name).transform.position = new Vector3(x, 0.75f, z);

	static bool WeaponOn(GameObject weapon) => weapon.GetComponents<BoxCollider>().All(box => box.enabled);

	string RunFile(int number) => Path.Combine(folder, "run" + number + ".txt");

	// The player swings at the "stay" citizen, Guard, from just south of it.
	static void KillGuard() {
		// Guard's box spans z from 11.5 to 12.5. With the player at z = 10.5, the sword sits at
		// 11.3 and its cube reaches from 10.9 to 11.7, so the two overlap.
		Place("Player", 6, 10.5f);
		Frames(1, "Attack");
		Frames(1);
	}

	[Fact]
	public void WalkingMovesAndTurnsThePlayer() {
		Frames(20, "Horizontal");
		// The expected x of 2 is 20 frames times 0.02 s times MovementSpeed 5.
		Assert.Equal(2, Hero().transform.position.x, 2);
		Assert.Equal(90, Hero().transform.rotation.eulerAngles.y, 1);
		Assert.True(Get<Animator>("Player").GetBool("IsWalk"));
	}

	[Fact]
	public void JumpingLiftsThePlayerOnceUntilItLands() {
		Frames(10, "Jump");
		Assert.InRange(Hero().transform.position.y, 1.2f, 2.1f);
		Assert.True(Get<Animator>("Player").GetBool("IsJump"));
		Frames(60);
		// After the jump the player is expected to rest on the ground again at 0.75.
		Assert.Equal(0.75f, Hero().transform.position.y, 2);
		Assert.False(Get<Animator>("Player").GetBool("IsJump"));
	}

	[Fact]
	public void ASwingHurtsWhatTheWeaponTouchesButNeverItsWielder() {
		Frames(1, "Attack");
		Assert.True(Get<Animator>("Player").GetBool("IsHit"));
		// EndAttack is sent by hand, the way an animation event would send it.
		Find("Player").SendMessage("EndAttack");
		Frames(20, "Attack");
		Assert.False(Get<Animator>("Player").GetBool("IsHit"));
		Frames(10);
		KillGuard();
		Assert.True(WeaponOn(Hero().WeaponObject));
		Assert.Null(Find("Guard"));
		// The corpse is expected to take Guard's z of 12.
		Assert.Equal(12, Find("Corpse").transform.position.z);
		Assert.Equal(100, Hero().HP);
		Frames(1, "Horizontal");
		Assert.False(Get<Animator>("Player").GetBool("IsHit"));
	}

	[Fact]
	public void BreakingTheCrateShowsItsLoot() {
		Frames(1);
		Assert.Null(Find("gem"));
		// The player is turned to face +x before being placed. The sword then sits at x = 3.8 and
		// its cube, from 3.4 to 4.2, reaches the crate's box, which spans 4 to 5.
		Hero().transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
		Place("Player", 3, 0);
		Frames(1, "Attack");
		Frames(1);
		Assert.Null(Find("Crate"));
		Assert.NotNull(Find("gem"));
		Assert.Equal(3, Object.FindObjectsOfType<Transform>().Count(each => each.gameObject.name == "Particles"));
	}

	[Fact]
	public void PickingUpLootFillsTheInventoryAndTheLootShrinksAway() {
		Loot coin = Get<Loot>("coin");
		Place("Player", -3, 0);
		Frames(2);
		Assert.True(coin.Marker.activeSelf);
		Assert.NotEqual(Quaternion.identity.w, Find("Model").transform.rotation.w);
		Place("Player", 0, 0);
		Frames(1);
		Assert.False(coin.Marker.activeSelf);
		Place("Player", -3, 0);
		Frames(1);
		Frames(2, "Pick");
		Assert.Equal("coin", Hero().Inventory);
		Frames(30);
		Assert.Null(Find("coin"));
		// Quitting is what makes the run file get written before it is read.
		Application.Quit();
		Assert.Contains("Pick", File.ReadAllLines(RunFile(0)));
	}

	[Fact]
	public void DoorsOpenForThePlayerAndForCitizensInside() {
		Animator door = Get<Animator>("Door");
		Frames(165);
		Assert.True(door.GetBool("IsOpen"));
		Frames(30);
		Assert.False(door.GetBool("IsOpen"));
		Place("Player", -6, 15);
		Frames(1);
		Assert.True(door.GetBool("IsOpen"));
		Place("Player", 0, 0);
		Frames(1);
		Assert.False(door.GetBool("IsOpen"));
	}

	[Fact]
	public void EachLifeRecordsOneLineAStepInTheFirstFreeRunFile() {
		// Run file 0 is already taken, so this run is expected to be recorded in run file 1.
		File.WriteAllText(RunFile(0), "");
		Frames(20, "Horizontal");
		Application.Quit();
		string[] lines = File.ReadAllLines(RunFile(1));
		Assert.Equal(20, lines.Length);
		// The expected line is interpolated in the current culture, the same as the numbers that
		// the lines written for the ghost tests use.
		Assert.Equal($"{2f}|{0.75f}|{0}|{90f}|w", lines[19]);
		// A missing folder fails once; the player goes on unrecorded.
		Directory.Delete(folder, true);
		Application.LoadLevel(0);
		Frames(1, "Horizontal");
		Directory.CreateDirectory(folder);
		// The expected x of 0.1 is one frame's worth of movement, 5 times 0.02, so stepping goes
		// on despite the failed write.
		Assert.Equal(0.1, Hero().transform.position.x, 2);
	}

	[Fact]
	public void AnEarlierRunReplaysAsAGhostThatDiesWhenItsDataEnds() {
		Frames(20, "Horizontal");
		Application.Quit();
		Level.Open(folder);
		Frames(10);
		// After 10 of the 20 recorded steps, the ghost is expected at x = 1, halfway to 2.
		Assert.Equal(1, Find("Ghost").transform.position.x, 2);
		Assert.True(Get<Animator>("Ghost").GetBool("IsWalk"));
		// The 21st frame runs one step past the 20 recorded lines.
		Frames(11);
		Assert.Null(Find("Ghost"));
		Assert.Equal(2, Find("Corpse").transform.position.x, 2);
	}

	[Fact]
	public void AGhostFollowsItsLinesPicksAfterAPickLineAndDiesOnABadOne() {
		// The last line, "x|y", cannot be parsed as a step.
		File.WriteAllLines(RunFile(0), new[] { $"{-3}|{0.75f}|{0}|{0.5f}|j", "Pick", $"{-3}|{0.75f}|{0}|{0.5f}|wh", "x|y" });
		Frames(1);
		GameObject ghost = Find("Ghost");
		Assert.Equal(-3, ghost.transform.position.x);
		Assert.True(ghost.transform.rotation.y > 0);
		Animator state = ghost.GetComponent<Animator>();
		Assert.Equal((true, false, false), (state.GetBool("IsJump"), state.GetBool("IsWalk"), state.GetBool("IsHit")));
		Frames(1);
		Assert.True(Find("coin").transform.localScale.x < 1);
		Frames(1);
		Assert.Equal((false, true, true), (state.GetBool("IsJump"), state.GetBool("IsWalk"), state.GetBool("IsHit")));
		Assert.True(WeaponOn(ghost.GetComponent<PlayerCopy>().WeaponObject));
		Frames(1);
		Assert.Null(Find("Ghost"));
		Assert.NotNull(Find("Corpse"));
	}

	[Fact]
	public void CitizensWalkTheirPointsInTurnAndAStayCitizenStands() {
		Transform walker = Find("Walker").transform;
		float highest = 0;
		for (int i = 0; i < 300; i++) {
			Frames(1);
			highest = Math.Max(highest, walker.position.z);
		}
		// (-6, 25) counts as reached in its cell, from z = 20; then the route wraps to (-6, 3).
		Assert.InRange(highest, 20, 20.1f);
		Assert.InRange(walker.position.z, 15, 17);
		Assert.Equal(6, Find("Guard").transform.position.x);
	}

	[Fact]
	public void AWitnessSendsThePoliceWhileItsRunTimerLastsThenFlees() {
		Citizen walker = Get<Citizen>("Walker");
		walker.RunTimer = 0;
		KillGuard();
		Frames(1);
		Assert.Same(Find("Player"), Get<Citizen>("Police").followObject);
		Assert.Null(walker.followObject);
		Frames(1);
		// The private MovePoint field is read through reflection.
		var flee = (Vector2)typeof(Citizen).GetField("MovePoint", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(walker);
		// The flee point is expected to lie 25 units away in x and in z from the kill spot at (6,
		// 10.5).
		Assert.Contains(flee.x, new[] { 6 - 25f, 6 + 25f });
		Assert.Contains(flee.y, new[] { 10.5f - 25, 10.5f + 25 });
	}

	[Fact]
	public void AnAggressiveWitnessFollowsAndSwingsUntilItHasNoOneToFollow() {
		KillGuard();
		Frames(2);
		Citizen brute = Get<Citizen>("Brute");
		Assert.Same(Find("Player"), brute.followObject);
		Assert.True(Get<Animator>("Brute").GetBool("IsHit"));
		Assert.True(WeaponOn(brute.WeaponObject));
		Frames(100);
		// 10 HP lost to the Brute's weapon, which does 5 damage a hit, means two hits.
		Assert.Equal(90, Hero().HP);
		Find("Player").SendMessage("EndAttack");
		brute.followObject = null;
		Frames(1);
		Assert.False(Get<Animator>("Brute").GetBool("IsHit"));
	}

	[Fact]
	public void ThePoliceKillTheOneTheyFollowOnTouch() {
		Frames(1);
		Player first = Hero();
		Place("Player", -9, -5);
		Frames(1);
		Assert.Equal(100, first.HP);
		Place("Player", -6, -5);
		Get<Citizen>("Police").followObject = first.gameObject;
		Frames(60);
		// This relies on Object's == overload, which treats a destroyed object as null;
		// Assert.Null would check only the reference.
		Assert.True(first == null);
		Assert.NotNull(Hero());
	}

	[Fact]
	public void APlayerWhoDiesReloadsTheLevelWithTheRunsSoFarAsGhosts() {
		// The earlier run holds 200 identical steps at (7, 7), so its ghost keeps standing there.
		File.WriteAllLines(RunFile(0), Enumerable.Repeat($"{7}|{0.75f}|{7}|{0}|i", 200));
		Frames(1);
		Player first = Hero();
		// At x = 150 the player is past the ground's edge at 100, so it falls.
		Place("Player", 150, 0);
		Frames(80);
		Assert.True(first == null);
		// Run 0 is taken by the file written above, so run 1 holds the first life and run 2 the
		// life after the reload.
		Assert.True(File.Exists(RunFile(2)));
		Assert.True(float.Parse(File.ReadLines(RunFile(1)).Last().Split('|')[1]) < -10);
		Assert.Contains(Object.FindObjectsOfType<PlayerCopy>(), ghost => ghost.transform.position.x == 7);
	}

	[Fact]
	public void TheCameraFollowsThePlayerLeaningWithTheInput() {
		Frames(20, "Horizontal");
		Vector3 camera = Find("Camera").transform.position;
		// The camera is expected at x = 3 while the player is at x = 2, so it leans ahead with the
		// held input.
		Assert.Equal(3, camera.x, 2);
		Assert.Equal(10.75, camera.y, 2);
		Assert.Equal(-8, camera.z, 2);
	}

	[Fact]
	public void GrassIsScatteredOverItsArea() {
		Frames(1);
		Transform[] blades = Object.FindObjectsOfType<Transform>().Where(each => each.parent == Find("Grass").transform).ToArray();
		Assert.Equal(10, blades.Length);
		Assert.All(blades, blade => Assert.InRange(blade.position.z, -30, -10));
	}

	[Fact]
	public void TheCoffinDanceMovesAheadAndPicksADance() {
		Frames(50);
		// With Speed 1 the coffin is expected to move 1 unit in 50 frames of 0.02 s, from z = -25
		// to -24.
		Assert.Equal(-24, Find("Coffin").transform.position.z, 2);
		var dances = Enumerable.Range(0, 50).Select(_ => {
			Find("Coffin").SendMessage("NewAnim");
			return Get<Animator>("Coffin").GetInteger("Dance");
		});
		// 50 draws are expected to produce each of the three dances at least once.
		Assert.Equal(new[] { 0, 1, 2 }, dances.Distinct().OrderBy(dance => dance));
	}
}
