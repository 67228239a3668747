/*
 * A targeting mob that shoots level at a fixed 0-degree angle with a dynamic fire preview and has
 * an idle state. Its rotor loop starts only when ApparitionComplete runs, not at spawn, and
 * OnDestroy fades it out and releases it; the null check covers a copter destroyed before it
 * finished appearing.
 */
using UnityEngine;

public class Bananacopter : TargetingMob
{
	private FMOD.Studio.EventInstance helico;

	protected override float firingAngleMin
	{
		get
		{
			return 0f;
		}
	}

	protected override float firingAngleMax
	{
		get
		{
			return 0f;
		}
	}

	protected override Vector2 delta
	{
		get
		{
			return new Vector2(35f, 0f);
		}
	}

	protected override bool hasIdle
	{
		get
		{
			return true;
		}
	}

	protected override Rect los
	{
		get
		{
			// The line-of-sight box spans x 0 to 60 and y -15 to 15, so it reaches only toward
			// positive x.
			return new Rect(0f, -15f, 60f, 30f);
		}
	}

	protected override Sounds hitSnd
	{
		get
		{
			return Sounds.bananacopterHit;
		}
	}

	protected override Sounds deathSnd
	{
		get
		{
			return Sounds.bananacopterExplose;
		}
	}

	protected override Sounds voiShrtReacSnd
	{
		get
		{
			return Sounds.bananacopterVoShrtReac;
		}
	}

	protected override Sounds projectileSnd
	{
		get
		{
			return Sounds.bananacopterProj;
		}
	}

	protected override Sounds firePreSnd
	{
		get
		{
			return Sounds.bananacopterFirePre;
		}
	}

	protected override Sounds fireSnd
	{
		get
		{
			return Sounds.bananacopterFire;
		}
	}

	protected override FirePreview preview
	{
		get
		{
			return new DynamicFirePreview(0.84f);
		}
	}

	protected override int GetBananaType()
	{
		return 2;
	}

	protected override void ApparitionComplete()
	{
		base.ApparitionComplete();
		this.helico = FMODUtils.Play(Sounds.bananacopterMove, true, base.transform);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.helico != null)
		{
			this.helico.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			this.helico.release();
			this.helico = null;
		}
	}
}
