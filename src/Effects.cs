using UnityEngine;

/// <summary>
/// A particle effect that plays on Burst and stops on Stop, clearing what is left when asked.
/// </summary>
public class ParticleEffect : MonoBehaviour
{
	private ParticleSystem particles;

	protected virtual void Awake()
	{
		particles = GetComponentInChildren<ParticleSystem>();
	}

	public void Burst()
	{
		particles.Play();
	}

	public void Stop(bool clear = false)
	{
		particles.Stop();
		if (clear)
		{
			particles.Clear();
		}
	}
}

/// <summary>
/// A particle effect the game reaches through its one instance.
/// </summary>
public class ParticleEffect<T> : ParticleEffect where T : ParticleEffect<T>
{
	public static T instance { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		instance = (T)this;
	}
}

public class Finish : ParticleEffect<Finish> { }

public class PowerReady : ParticleEffect<PowerReady> { }

public class HitWall : ParticleEffect<HitWall> { }

public class Shockwave : ParticleEffect<Shockwave> { }

public class Ninja : ParticleEffect<Ninja> { }

public class Flipper : ParticleEffect<Flipper> { }

public class FlipperStart : ParticleEffect<FlipperStart> { }

public class FlipperWarn : ParticleEffect<FlipperWarn> { }

/// <summary>
/// The hearts on a mob frozen by the love power, from the Particles/love prefab.
/// </summary>
public class Love : ParticleEffect { }

/// <summary>
/// The marker shown where the player taps to fire the tongue.
/// </summary>
public class Feedback : MonoBehaviour
{
	public static Feedback instance { get; private set; }

	private Animator animator;

	private void Awake()
	{
		instance = this;
		animator = GetComponent<Animator>();
	}

	public void Trigger(Vector2 point)
	{
		transform.position = point.To3D();
		animator.SetTrigger("Trigger");
	}
}

/// <summary>
/// The speed lines behind the reward screen: shown, switched to their transition, then hidden.
/// </summary>
public class BigSpeedlines : MonoBehaviour
{
	public static BigSpeedlines instance { get; private set; }

	private Animator animator;

	private void Awake()
	{
		instance = this;
		animator = GetComponent<Animator>();
		gameObject.SetActive(false);
	}

	public void Display()
	{
		gameObject.SetActive(true);
		animator.SetTrigger("Display");
	}

	public void Transition()
	{
		animator.SetTrigger("Transition");
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
