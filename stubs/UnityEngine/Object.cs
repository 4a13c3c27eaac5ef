// A stand-in for the Unity engine: the scene's objects, their components and the copying of a tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;

		// A destroyed object equals null, as the engine's objects do.
		static bool Gone(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => base.Equals(other);
		public override int GetHashCode() => base.GetHashCode();

		// Copies the object with its children and components; references into the copied tree point at
		// the copies.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			var copies = new Dictionary<Object, Object>();
			GameObject copy = Copy(original, copies);
			foreach (var component in copies.Values.OfType<Component>())
				for (Type type = component.GetType(); type != null; type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object mapped))
							field.SetValue(component, mapped);
			copy.transform.parentTransform = null;
			copy.SetActive(true);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> copies) {
			var copy = new GameObject(original.name) { tag = original.tag };
			copy.SetActive(original.activeSelf);
			copies[original] = copy;
			copy.components.Clear();
			foreach (var component in original.components) {
				Component clone = component.Clone();
				if (clone is MonoBehaviour behaviour) behaviour.started = false;
				copy.components.Add(clone);
				copies[component] = clone;
			}
			copy.transform = (Transform)copies[original.transform];
			foreach (var child in original.transform.children.ToList()) Copy(child, copies);
			return copy;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) => Application.destroying.Add(obj);

		public static T[] FindObjectsOfType<T>() where T : Object =>
			Application.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
	}

	public class GameObject : Object {
		public string name;
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf { get; private set; } = true;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Application.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// This only sets the flag; Unity also sends OnEnable or OnDisable to the object's scripts.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new() {
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Application.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
		/// <summary>
		/// A tag that matches nothing gives null here, unlike Unity, which throws for a tag that is
		/// not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

		// Calls the method of that name on every script of the object, as an animation event does.
		public void SendMessage(string methodName) {
			// A method name that no script has is silently ignored here; Unity's default
			// SendMessage logs an error when nothing receives it.
			foreach (var behaviour in GetComponents<MonoBehaviour>()) Application.Send(behaviour, methodName);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();

		/// <summary>
		/// This is a shallow copy, so array and list fields stay shared between the original and
		/// the copy. Unity's Instantiate gives the copy its own serialized arrays.
		/// </summary>
		internal virtual Component Clone() => (Component)MemberwiseClone();
	}

	public enum Space { World, Self }

	// Position and rotation are kept relative to the parent, so children follow it.
	public class Transform : Component {
		internal Transform parentTransform;
		Vector3 localPosition;
		Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		// Setting the parent keeps the place in the world.
		public Transform parent {
			get => parentTransform;
			set {
				Vector3 oldPosition = position;
				Quaternion oldRotation = rotation;
				parentTransform = value;
				position = oldPosition;
				rotation = oldRotation;
			}
		}

		internal IEnumerable<GameObject> children => Application.objects.Where(o => o.transform.parent == this);

		public Vector3 position {
			// The parent's localScale is left out here; Unity scales the local position by it.
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position);
		}

		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = System.Numerics.Quaternion.Normalize(parent == null ? value : parent.rotation.inverse * value);
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
			position += relativeTo == Space.World ? translation : rotation * translation;

		public void Rotate(Vector3 eulers) => rotation = rotation * Quaternion.Euler(eulers);
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public static void print(object message) => Console.WriteLine(message);
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
	}

	// An axis-aligned box around the object's position.
	public class BoxCollider : Collider {
		internal const float Slack = 0.001f;
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		/// <summary>
		/// The box ignores the object's rotation and scale, which Unity's BoxCollider follows.
		/// </summary>
		internal Vector3 min => transform.position + center - size * 0.5f;
		internal Vector3 max => transform.position + center + size * 0.5f;

		internal bool Touches(BoxCollider other) => Below(min, other.max) && Below(other.min, max);
		static bool Below(Vector3 a, Vector3 b) => a.x <= b.x + Slack && a.y <= b.y + Slack && a.z <= b.z + Slack;

		internal bool Touches(Vector3 point, float radius) =>
			Vector3.Distance(System.Numerics.Vector3.Clamp(point, min, max), point) <= radius + Slack;
	}

	public class Collision {
		public GameObject gameObject { get; }

		internal Collision(GameObject gameObject) { this.gameObject = gameObject; }
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
	}

	// Stores its values and plays nothing; a bool is kept as 0 or 1.
	public class Animator : Behaviour {
		Dictionary<string, int> values = new Dictionary<string, int>();

		public void SetBool(string name, bool value) => values[name] = value ? 1 : 0;
		public bool GetBool(string name) => GetInteger(name) != 0;
		public void SetInteger(string name, int value) => values[name] = value;
		public int GetInteger(string name) => values.GetValueOrDefault(name);

		internal override Component Clone() {
			var copy = (Animator)base.Clone();
			copy.values = new Dictionary<string, int>(values);
			return copy;
		}
	}
}

namespace UnityEngine.AI {
	// Walks straight to its destination at its speed (see Physics).
	public class NavMeshAgent : Behaviour {
		public float speed = 3.5f;
		internal Vector3? destination;

		public void SetDestination(Vector3 target) => destination = target;
	}
}
