/*
 * Shows an edge arrow toward the nearest mob once every current mob has been off screen for longer
 * than TIMEOUT seconds. Update counts the invisible mobs, finds the closest one by 2D distance to
 * the player and sets the bool on one of four Animators. LateUpdate clears all four bools each
 * frame, so an arrow's bool is raised only in frames where the condition holds. Reset restarts the
 * object and the timer.
 */
using UnityEngine;

public class MobsLeft : Resetable
{
	public static MobsLeft instance { get; private set; }

	private const string TRIGGER = "Tween";
	private const float TIMEOUT = 1;

	public Animator left;
	public Animator right;
	public Animator top;
	public Animator bottom;

	private float timer = 0;

	private void Awake()
	{
		instance = this;
	}

	private void Update()
	{
		int unvisibleCount = 0;
		var mobs = GameState.instance.currentMobs;
		Player player = Player.instance;
		Mob nearestUnvisible = null;
		float nearestUnvisibleDistance = float.PositiveInfinity;
		foreach (Mob mob in mobs)
		{
			if (!mob.visible)
			{
				unvisibleCount++;

				float distMob = (player.transform.position - mob.transform.position).To2D().magnitude;
				if (distMob < nearestUnvisibleDistance)
				{
					nearestUnvisibleDistance = distMob;
					nearestUnvisible = mob;
				}
			}
		}

		// everyone's gone!
		if (unvisibleCount > 0 && unvisibleCount == mobs.Count)
		{
			// There must be at least one mob and all must be invisible; an empty mob list resets
			// the timer.
			timer += Time.deltaTime;
			if (timer > TIMEOUT)
			{
				// Viewport values between 0 and 1 are on screen. Shifting values above 0 by 1 and
				// clamping yields a signed overshoot: x = 1.3 gives 0.3 (right), x = -0.2 stays
				// -0.2 (left), and x = 0.5 gives 0.
				Vector2 pos = Camera2D.instance.cam.WorldToViewportPoint(nearestUnvisible.transform.position).To2D();
				if (pos.x > 0)
				{
					pos.x = Mathf.Max(0, pos.x - 1);
				}
				if (pos.y > 0)
				{
					pos.y = Mathf.Max(0, pos.y - 1);
				}

				// The axis with the larger overshoot picks the arrow, and ties go to the vertical
				// arrows.
				if (Mathf.Abs(pos.x) > Mathf.Abs(pos.y))
				{
					if (pos.x < 0)
					{
						left.SetBool(TRIGGER, true);
					}
					else
					{
						right.SetBool(TRIGGER, true);
					}
				}
				else
				{
					if (pos.y < 0)
					{
						bottom.SetBool(TRIGGER, true);
					}
					else
					{
						top.SetBool(TRIGGER, true);
					}
				}
			}
		}
		else
		{
			timer = 0;
		}
	}

	private void LateUpdate()
	{
		left.SetBool(TRIGGER, false);
		right.SetBool(TRIGGER, false);
		top.SetBool(TRIGGER, false);
		bottom.SetBool(TRIGGER, false);
	}

	public override void Reset()
	{
		// Disabling and re-enabling the object re-enables its Animators, which returns them to
		// their default state.
		gameObject.SetActive(false);
		gameObject.SetActive(true);

		timer = 0;
	}
}
