using System;
using System.Globalization;
using UnityEngine;

public static class VectorExtensions
{
	public static Vector2 To2D(this Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}

	public static Vector3 To3D(this Vector2 v)
	{
		return new Vector3(v.x, v.y, 0f);
	}

	/// <summary>
	/// Equal within a small tolerance on each axis, so resting and unchanged values compare equal.
	/// </summary>
	public static bool EqualTo(this Vector2 a, Vector2 b)
	{
		return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y);
	}
}

public static class DateTimeExtensions
{
	/// <summary>
	/// The date as the analytics calls send it: ISO 8601 in UTC, e.g. 2026-12-14T05:30:00Z.
	/// </summary>
	public static string ToHaapiString(this DateTime date)
	{
		return date.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
	}
}
