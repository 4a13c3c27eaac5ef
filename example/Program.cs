using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// The start: does the engine's part. Builds level 0 (run files go to the folder given first), then for
// each line of input, "N Axis=value ...", holds those axes for N frames, or sends a one-word line to
// every object as an animation event, and prints what a screen would show. End of input quits.
Level.Open(args.Length > 0 ? args[0] : ".");
string[] axes = { "Horizontal", "Vertical", "Jump", "Attack", "Pick" };
int frame = 0;
for (string line; (line = Console.ReadLine()) != null;) {
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0) continue;
	if (int.TryParse(words[0], out int frames)) {
		foreach (string axis in axes) Input.SetAxis(axis, 0);
		foreach (string[] pair in words.Skip(1).Select(word => word.Split('=')))
			Input.SetAxis(pair[0], float.Parse(pair[1], CultureInfo.InvariantCulture));
		for (; frames > 0; frames--, frame++) Application.Step();
	} else foreach (Transform each in Object.FindObjectsOfType<Transform>()) each.gameObject.SendMessage(words[0]);
	Console.WriteLine($"frame {frame}");
	foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(each => each.parent == null))
		Console.WriteLine(Describe(root.gameObject));
}
Application.Quit();

static string Describe(GameObject shown) {
	Vector3 at = shown.transform.position;
	float facing = shown.transform.rotation.eulerAngles.y;
	string text = FormattableString.Invariant($"{shown.name} ({at.x:0.00}, {at.y:0.00}, {at.z:0.00}) facing {facing:0}");
	if (shown.GetComponent<Player>() is Player player) text += $" HP {player.HP} Inventory \"{player.Inventory}\"";
	if (shown.GetComponent<PlayerCopy>() is PlayerCopy ghost) text += $" HP {ghost.HP}";
	if (shown.GetComponent<DestroyObject>() is DestroyObject prop) text += $" HP {prop.HP}";
	if (shown.GetComponent<Citizen>() is Citizen citizen)
		text += $" HP {citizen.HP} {citizen.BotType} following {(citizen.followObject == null ? "nobody" : citizen.followObject.name)}";
	if (shown.GetComponent<Loot>() is Loot loot) {
		if (loot.Marker.activeSelf) text += " marker";
		if (loot.transform.localScale.x < 1) text += $" scale {loot.transform.localScale.x:0.00}";
	}
	if (shown.GetComponent<Animator>() is Animator anim) {
		foreach (string flag in new[] { "IsWalk", "IsJump", "IsHit", "IsOpen" })
			if (anim.GetBool(flag)) text += " " + flag;
		if (shown.GetComponent<CoffinDance>() != null) text += $" Dance {anim.GetInteger("Dance")}";
	}
	if (shown.GetComponent<Grass>() != null)
		text += $" {Object.FindObjectsOfType<Transform>().Count(each => each.parent == shown.transform)} blades";
	return text;
}
