using UnityEngine;

/// <summary>
/// A rectangle in world space with y pointing up: top is its largest y, so it spans x from left to
/// left + width and y from top - height to top. Example: new kRect(-240, 160, 480, 320) is the
/// whole field.
/// </summary>
public struct kRect
{
	public float left;
	public float top;
	public float width;
	public float height;

	public kRect(float left, float top, float width, float height)
	{
		this.left = left;
		this.top = top;
		this.width = width;
		this.height = height;
	}

	/// <summary>
	/// The middle point: left + width / 2, top - height / 2.
	/// </summary>
	public Vector2 center
	{
		get { return new Vector2(left + width / 2.0f, top - height / 2.0f); }
	}

	/// <summary>
	/// True when the point lies inside or on an edge.
	/// </summary>
	public bool Contains(Vector2 point)
	{
		return point.x >= left && point.x <= left + width
			&& point.y <= top && point.y >= top - height;
	}

	/// <summary>
	/// True when the two rectangles overlap; rectangles that only touch along an edge do not.
	/// </summary>
	public bool Intersects(kRect other)
	{
		return left < other.left + other.width && other.left < left + width
			&& top - height < other.top && other.top - other.height < top;
	}
}
