using UnityEngine;

/// <summary>
/// One banana of a finished combo: it flies out along its direction, then to the score total,
/// where it adds its value.
/// </summary>
public class Banana : MonoBehaviour
{
	private const float OUT_DURATION = 0.3f;
	private const float OUT_SPEED = 300f;
	private const float SPEED = 1500f;

	private Vector2 direction;
	private int value;
	private float timer;

	public void Init(Vector2 direction, int value)
	{
		this.direction = direction;
		this.value = value;
		timer = 0f;
	}

	private void Update()
	{
		// Unscaled, so the bananas still reach the total during slow motion.
		timer += Time.unscaledDeltaTime;
		if (timer < OUT_DURATION)
		{
			transform.position += (direction * OUT_SPEED * Time.unscaledDeltaTime).To3D();
			return;
		}
		Vector3 total = Score.instance.total.transform.position;
		transform.position = Vector2.MoveTowards(transform.position.To2D(), total.To2D(), SPEED * Time.unscaledDeltaTime).To3D();
		if ((transform.position - total).To2D().magnitude < 1f)
		{
			Score.instance.Collect(value);
			Reset();
		}
	}

	public void Reset()
	{
		Destroy(gameObject);
	}
}
