using System;
using UnityEngine;

/// <summary>
/// Angle and easing helpers. Angles are in degrees, counter-clockwise from the positive x axis.
/// </summary>
public static class Util
{
	public static Vector2 angleToDirection(float degrees)
	{
		double radians = degrees * Math.PI / 180.0;
		return new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
	}

	/// <summary>
	/// Direction of the line from one point to the other, in -180..180.
	/// </summary>
	public static float angleBetween(Vector2 from, Vector2 to)
	{
		return (float)(Math.Atan2(to.y - from.y, to.x - from.x) * 180.0 / Math.PI);
	}

	public static float clampAngle(float degrees)
	{
		degrees %= 360.0f;
		return degrees < 0 ? degrees + 360.0f : degrees;
	}

	/// <summary>
	/// Quadratic ease, slow at the start; t is clamped to 0..1.
	/// </summary>
	public static float easeIn(float from, float to, float t)
	{
		t = Math.Max(0.0f, Math.Min(1.0f, t));
		return from + (to - from) * t * t;
	}

	/// <summary>
	/// Quadratic ease, slow at the end; t is clamped to 0..1.
	/// </summary>
	public static float easeOut(float from, float to, float t)
	{
		t = Math.Max(0.0f, Math.Min(1.0f, t));
		return from + (to - from) * t * (2.0f - t);
	}
}
