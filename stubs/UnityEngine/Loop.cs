// A stand-in for the Unity engine: the scene, the frame loop with its messages, the physics step and
// level loading. The host's part registers the level builders, sets the axes, steps frames and quits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine {
	public static class Application {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroying = new List<Object>();
		static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		static int pendingLevel = -1;
		static bool inFrame;

		public static int loadedLevel { get; private set; }

		// The host's part: the code that builds a level, as a scene file would.
		public static void Register(int index, Action build) => levels[index] = build;

		// Inside a frame the load waits for the frame's end; the host's call loads at once.
		public static void LoadLevel(int index) {
			if (inFrame) pendingLevel = index;
			else Load(index);
		}

		static void Load(int index) {
			foreach (var o in objects.ToList()) Remove(o);
			Physics.touching.Clear();
			loadedLevel = index;
			levels[index]();
		}

		// The host's part: one frame.
		public static void Step() {
			inFrame = true;
			for (List<MonoBehaviour> fresh; (fresh = Live().Where(b => !b.started).ToList()).Count > 0;)
				foreach (var behaviour in fresh) {
					behaviour.started = true;
					Send(behaviour, "Start");
				}
			Call("FixedUpdate");
			Physics.Step();
			Call("Update");
			Call("LateUpdate");
			foreach (var obj in destroying) Remove(obj);
			destroying.Clear();
			inFrame = false;
			if (pendingLevel >= 0) Load(pendingLevel);
			pendingLevel = -1;
		}

		// The host's part: quitting.
		public static void Quit() => Call("OnApplicationQuit");

		static IEnumerable<MonoBehaviour> Live() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled);

		static void Call(string message) {
			foreach (var behaviour in Live().Where(b => b.started).ToList()) Send(behaviour, message);
		}

		// Reaches the script's own private method by name; what it throws is printed and the loop goes on.
		internal static void Send(MonoBehaviour target, string message, params object[] args) {
			if (target.destroyed || !target.gameObject.activeInHierarchy) return;
			try {
				target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
			}
			catch (TargetInvocationException e) {
				Console.WriteLine($"{target.GetType().Name}.{message}: {e.InnerException.GetType().Name}: {e.InnerException.Message}");
			}
		}

		static void Remove(Object obj) {
			obj.destroyed = true;
			if (obj is Component part) part.gameObject.components.Remove(part);
			if (obj is not GameObject gameObject) return;
			foreach (var child in gameObject.transform.children.ToList()) Remove(child);
			foreach (var component in gameObject.components) component.destroyed = true;
			objects.Remove(gameObject);
		}
	}

	public static class Physics {
		const float Gravity = 9.81f;
		internal static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

		public static Collider[] OverlapSphere(Vector3 position, float radius) =>
			Boxes().Where(box => box.Touches(position, radius)).ToArray();

		static IEnumerable<BoxCollider> Boxes() => Object.FindObjectsOfType<BoxCollider>().Where(box => box.enabled);

		internal static void Step() {
			foreach (var body in Object.FindObjectsOfType<Rigidbody>()) Fall(body);
			foreach (var agent in Object.FindObjectsOfType<NavMeshAgent>())
				if (agent.enabled && agent.destination is Vector3 target) Walk(agent.transform, target, agent.speed * Time.fixedDeltaTime);
			Touch();
		}

		// Gravity pulls the body; a solid box that its solid boxes pass down onto stops the fall.
		static void Fall(Rigidbody body) {
			float step = Time.fixedDeltaTime;
			body.velocity += new Vector3(0, -Gravity * step, 0);
			var feet = body.GetComponents<BoxCollider>().Where(box => box.enabled && !box.isTrigger).ToList();
			float before = feet.Count > 0 ? feet.Min(box => box.min.y) : body.transform.position.y;
			float after = before + body.velocity.y * step;
			body.transform.position += body.velocity * step;
			var floors = Boxes().Where(box => !box.isTrigger && box.gameObject != body.gameObject &&
				box.max.y <= before + BoxCollider.Slack && box.max.y >= after && feet.Any(foot => Across(foot, box))).ToList();
			if (floors.Count == 0) return;
			body.transform.position += new Vector3(0, floors.Max(box => box.max.y) - after, 0);
			body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
		}

		static bool Across(BoxCollider a, BoxCollider b) =>
			a.min.x < b.max.x && b.min.x < a.max.x && a.min.z < b.max.z && b.min.z < a.max.z;

		// Straight there over the ground, keeping the height.
		static void Walk(Transform walker, Vector3 target, float step) {
			var way = new Vector3(target.x - walker.position.x, 0, target.z - walker.position.z);
			float length = Vector3.Distance(way, Vector3.zero);
			walker.position += length <= step ? way : way * (step / length);
		}

		// Trigger messages while a trigger box touches another object's box; a collision when two solid
		// boxes start touching. Both sides are told.
		static void Touch() {
			var boxes = Boxes().ToList();
			var now = new HashSet<(BoxCollider, BoxCollider)>();
			for (int i = 0; i < boxes.Count; i++)
				for (int k = i + 1; k < boxes.Count; k++)
					if (boxes[i].gameObject != boxes[k].gameObject && boxes[i].Touches(boxes[k])) now.Add((boxes[i], boxes[k]));
			foreach (var (a, b) in now)
				if (a.isTrigger || b.isTrigger) Tell(a, b, touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", a, b);
				else if (!touching.Contains((a, b))) Tell(a, b, "OnCollisionEnter", new Collision(a.gameObject), new Collision(b.gameObject));
			foreach (var (a, b) in touching)
				if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger)) Tell(a, b, "OnTriggerExit", a, b);
			touching = now;
		}

		static void Tell(BoxCollider a, BoxCollider b, string message, object aboutA, object aboutB) {
			foreach (var behaviour in a.GetComponents<MonoBehaviour>()) Application.Send(behaviour, message, aboutB);
			foreach (var behaviour in b.GetComponents<MonoBehaviour>()) Application.Send(behaviour, message, aboutA);
		}
	}
}
