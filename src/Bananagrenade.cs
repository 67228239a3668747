/*
 * A walking mob with a slow rotation lerp of 1, firing angles of 85 and 30 degrees, a static fire
 * preview and its own hit, death, voice, projectile and firing sounds. Its type code 4 is the same
 * code the Grenade projectile reports as its owner.
 */
using UnityEngine;

public class Bananagrenade : WalkingMob
{
	protected override float rotationLerpSpeed
	{
		get
		{
			return 1f;
		}
	}

	protected override float firingAngleMin
	{
		get
		{
			return 85f;
		}
	}

	protected override float firingAngleMax
	{
		get
		{
			return 30f;
		}
	}

	protected override FirePreview preview
	{
		get
		{
			return new StaticFirePreview(0.6f);
		}
	}

	protected override Rect los
	{
		get
		{
			return new Rect(-4f, -4f, 60f, 25f);
		}
	}

	protected override Sounds hitSnd
	{
		get
		{
			return Sounds.bananagrenadeHit;
		}
	}

	protected override Sounds deathSnd
	{
		get
		{
			return Sounds.bananagrenadeExplose;
		}
	}

	protected override Sounds voiShrtReacSnd
	{
		get
		{
			return Sounds.bananagrenadeVoiShrtReac;
		}
	}

	protected override Sounds projectileSnd
	{
		get
		{
			return Sounds.bananagrenadeProj;
		}
	}

	protected override Sounds firePreSnd
	{
		get
		{
			return Sounds.bananagrenadeFirePre;
		}
	}

	protected override Sounds fireSnd
	{
		get
		{
			return Sounds.bananagrenadeFire;
		}
	}

	protected override int GetBananaType()
	{
		return 4;
	}
}
