// A stand-in for the Unity engine: vectors, rotations, random numbers, input axes and time, with the
// maths handed to System.Numerics.
using System;
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		/// <summary>
		/// The comparison here is exact, whereas Unity's Vector2 == counts vectors that are a tiny
		/// distance apart as equal.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public override bool Equals(object other) => other is Vector2 v && this == v;
		public override int GetHashCode() => (x, y).GetHashCode();
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);

		public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
		public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
		public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;
		public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a, b);

		public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
		public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
	}

	public struct Quaternion {
		public float x, y, z, w;
		const float Degrees = 180 / MathF.PI;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		// The engine turns about z, then x, then y: System.Numerics' roll, pitch and yaw.
		public static Quaternion Euler(Vector3 euler) =>
			N.Quaternion.CreateFromYawPitchRoll(euler.y / Degrees, euler.x / Degrees, euler.z / Degrees);

		public Vector3 eulerAngles => new Vector3(
			InDegrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
			InDegrees(MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
			InDegrees(MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));

		static float InDegrees(float radians) => (radians * Degrees % 360 + 360) % 360;

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
			float angle = 2 * MathF.Acos(Math.Min(Math.Abs(N.Quaternion.Dot(from, to)), 1)) * Degrees;
			return angle <= maxDegreesDelta ? to : N.Quaternion.Slerp(from, to, maxDegreesDelta / angle);
		}

		internal Quaternion inverse => N.Quaternion.Inverse(this);

		public static Quaternion operator *(Quaternion a, Quaternion b) => (N.Quaternion)a * (N.Quaternion)b;
		public static Vector3 operator *(Quaternion rotation, Vector3 point) => N.Vector3.Transform(point, rotation);

		public static implicit operator N.Quaternion(Quaternion q) => new N.Quaternion(q.x, q.y, q.z, q.w);
		public static implicit operator Quaternion(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
	}

	public static class Mathf {
		public const float PI = MathF.PI;

		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
	}

	public static class Random {
		static readonly System.Random random = new System.Random();

		public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
		/// <summary>
		/// NextDouble stays below 1, so the maximum is never returned; Unity's float Range can
		/// return it.
		/// </summary>
		public static float Range(float minInclusive, float maxInclusive) =>
			minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
	}

	public static class Input {
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>
		/// An axis that was never set gives 0 here; Unity throws for an axis that is not defined in
		/// its input settings.
		/// </summary>
		public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

		// The host's part: an axis holds its value until it is set again.
		public static void SetAxis(string axisName, float value) => axes[axisName] = value;
	}

	public static class Time {
		// One FixedUpdate a frame, so both steps are the fixed 0.02 s.
		public static float fixedDeltaTime => 0.02f;
		public static float deltaTime => fixedDeltaTime;
	}
}
