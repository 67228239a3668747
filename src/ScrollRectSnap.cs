using UnityEngine;

/// <summary>
/// Scrolls the level select's content to one world screen at a time.
/// </summary>
public class ScrollRectSnap : MonoBehaviour
{
	public RectTransform content;
	public float smoothTime = 0.15f;

	private int screenCount = 1;
	private int? target;
	private float velocity;

	public void SetScreenCount(int count)
	{
		screenCount = Mathf.Max(1, count);
	}

	/// <summary>
	/// Starts a scroll to the screen with this index; screen 0 is the first world.
	/// </summary>
	public void SetTargetH(int index)
	{
		target = Mathf.Clamp(index, 0, screenCount - 1);
		velocity = 0f;
	}

	private void Update()
	{
		if (target == null)
		{
			return;
		}
		float screenWidth = content.sizeDelta.x / screenCount;
		// Screen n is centred when the content sits at -(n + 0.5) screen widths.
		float goal = -screenWidth * (target.Value + 0.5f);
		Vector3 position = content.transform.localPosition;
		position.x = Mathf.SmoothDamp(position.x, goal, ref velocity, smoothTime);
		if (Mathf.Abs(position.x - goal) < 0.5f)
		{
			position.x = goal;
			target = null;
		}
		content.transform.localPosition = position;
	}
}
