/*
 * A targeting mob that plays a looping move sound from the moment it wakes and fades out and
 * releases it in OnDestroy after the base cleanup. It fires straight down at a fixed -90 degrees
 * and has no idle state. Its line-of-sight box spans x -40 to 40 and y -55 to 5, so it mostly
 * covers the space below zero.
 */
using UnityEngine;

public class Bananaballon : TargetingMob
{
	private FMOD.Studio.EventInstance engine;

	protected override Vector2 delta
	{
		get
		{
			return new Vector2(0f, 40f);
		}
	}

	protected override bool hasIdle
	{
		get
		{
			return false;
		}
	}

	protected override Rect los
	{
		get
		{
			return new Rect(-40f, -55f, 80f, 60f);
		}
	}

	protected override float firingAngleMin
	{
		get
		{
			return -90f;
		}
	}

	protected override float firingAngleMax
	{
		get
		{
			return -90f;
		}
	}

	protected override Sounds hitSnd
	{
		get
		{
			return Sounds.bananaballonHit;
		}
	}

	protected override Sounds deathSnd
	{
		get
		{
			return Sounds.bananaballoExplose;
		}
	}

	protected override Sounds voiShrtReacSnd
	{
		get
		{
			return Sounds.bananaballonVoShrt;
		}
	}

	protected override Sounds projectileSnd
	{
		get
		{
			return Sounds.bananaballonProjectile;
		}
	}

	protected override Sounds firePreSnd
	{
		get
		{
			return Sounds.bananaballoFirePre;
		}
	}

	protected override Sounds fireSnd
	{
		get
		{
			return Sounds.bananaballonFire;
		}
	}

	protected override FirePreview preview
	{
		get
		{
			return new StaticFirePreview(0.5f);
		}
	}

	protected override int GetBananaType()
	{
		return 8;
	}

	protected override void Awake()
	{
		base.Awake();
		// Starts the cooldown timer at a quarter of fireCooldown, whatever base.Awake left there,
		// so a cooldown of 4 begins at 1.
		this.cooldownTimer = this.fireCooldown * 0.25f;
		this.engine = FMODUtils.Play(Sounds.bananaballonMove, true, base.transform);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.engine != null)
		{
			this.engine.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			this.engine.release();
			this.engine = null;
		}
	}
}
