using System;

namespace Arkanoid
{
	/// <summary>
	/// A point or direction in 3D space. A value type: an assignment copies it.
	/// </summary>
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		/// <summary>
		/// Constructor
		/// </summary>
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// Euclidean length
		/// </summary>
		public float Length
		{
			get
			{
				return (float)Math.Sqrt(x * x + y * y + z * z);
			}
		}

		/// <summary>
		/// Unit vector in the direction of v; a zero vector stays zero.
		/// </summary>
		public static Vector3 Normalize(Vector3 v)
		{
			float length = v.Length;
			if (length == 0)
				return v;
			return new Vector3(v.x / length, v.y / length, v.z / length);
		}

		/// <summary>
		/// Dot product
		/// </summary>
		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		/// <summary>
		/// Returns v rotated by the unit quaternion q (q * v * q^-1). The first parameter stands for
		/// the destination of the rotation and is only overwritten by the caller's assignment.
		/// </summary>
		public static Vector3 rotate(Vector3 dest, quat q, Vector3 v)
		{
			// t = 2 * cross(q.xyz, v); v' = v + s * t + cross(q.xyz, t)
			float tx = 2 * (q.y * v.z - q.z * v.y);
			float ty = 2 * (q.z * v.x - q.x * v.z);
			float tz = 2 * (q.x * v.y - q.y * v.x);
			return new Vector3(v.x + q.s * tx + (q.y * tz - q.z * ty),
				v.y + q.s * ty + (q.z * tx - q.x * tz),
				v.z + q.s * tz + (q.x * ty - q.y * tx));
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 v, float f)
		{
			return new Vector3(v.x * f, v.y * f, v.z * f);
		}

		public static Vector3 operator *(Vector3 v, double d)
		{
			return v * (float)d;
		}
	}
}
