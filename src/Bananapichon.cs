/*
 * A flying mob that fires level at a fixed 0-degree angle with a static preview and a
 * line-of-sight box spanning x 0 to 80 and y -20 to 20. Its engine loop starts when
 * ApparitionComplete runs and is faded out and released in OnDestroy, after the base cleanup. Its
 * type code 7 matches the owner code reported by the Sun projectile.
 */
using UnityEngine;

public class Bananapichon : FlyingMob
{
	private FMOD.Studio.EventInstance engine;

	protected override Sounds hitSnd
	{
		get
		{
			return Sounds.bananapichonHit;
		}
	}

	protected override Sounds deathSnd
	{
		get
		{
			return Sounds.bananapichonExplose;
		}
	}

	protected override Sounds voiShrtReacSnd
	{
		get
		{
			return Sounds.bananapichonVoiShrtReac;
		}
	}

	protected override Sounds projectileSnd
	{
		get
		{
			return Sounds.bananapichonProj;
		}
	}

	protected override Sounds firePreSnd
	{
		get
		{
			return Sounds.bananapichonFirePre;
		}
	}

	protected override Sounds fireSnd
	{
		get
		{
			return Sounds.bananapichonFire;
		}
	}

	protected override Rect los
	{
		get
		{
			return new Rect(0f, -20f, 80f, 40f);
		}
	}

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

	protected override FirePreview preview
	{
		get
		{
			return new StaticFirePreview(0.8f);
		}
	}

	protected override int GetBananaType()
	{
		return 7;
	}

	protected override void ApparitionComplete()
	{
		base.ApparitionComplete();
		this.engine = FMODUtils.Play(Sounds.bananapichonMove, true, base.transform);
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
