using System;

namespace Arkanoid
{
	/// <summary>
	/// A point or direction in the plane of the game field. A value type: an assignment copies it.
	/// </summary>
	public struct Vector2
	{
		public float x;
		public float y;

		/// <summary>
		/// Constructor
		/// </summary>
		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Unit vector in the direction of v; a zero vector stays zero.
		/// </summary>
		public static Vector2 Normalize(Vector2 v)
		{
			float length = (float)Math.Sqrt(v.x * v.x + v.y * v.y);
			if (length == 0)
				return v;
			return new Vector2(v.x / length, v.y / length);
		}

		/// <summary>
		/// Dot product
		/// </summary>
		public static float Dot(Vector2 a, Vector2 b)
		{
			return a.x * b.x + a.y * b.y;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator *(Vector2 v, double d)
		{
			return new Vector2((float)(v.x * d), (float)(v.y * d));
		}
	}
}
