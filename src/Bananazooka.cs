/*
 * A walking mob with rotation lerp 2.5, a fixed 35-degree firing angle, a static fire preview, a
 * line-of-sight box spanning x -3 to 57 and y -3 to 22, and its own sounds. Its type code 1
 * matches the owner code reported by ParableFire.
 */
using UnityEngine;

public class Bananazooka : WalkingMob
{
	protected override float rotationLerpSpeed
	{
		get
		{
			return 2.5f;
		}
	}

	protected override float firingAngleMin
	{
		get
		{
			return 35f;
		}
	}

	protected override float firingAngleMax
	{
		get
		{
			return 35f;
		}
	}

	protected override FirePreview preview
	{
		get
		{
			return new StaticFirePreview(1.2f);
		}
	}

	protected override Rect los
	{
		get
		{
			return new Rect(-3f, -3f, 60f, 25f);
		}
	}

	protected override Sounds hitSnd
	{
		get
		{
			return Sounds.bananazookaHit;
		}
	}

	protected override Sounds deathSnd
	{
		get
		{
			return Sounds.bananazookaExplose;
		}
	}

	protected override Sounds voiShrtReacSnd
	{
		get
		{
			return Sounds.bananazookaVoiShrtReac;
		}
	}

	protected override Sounds projectileSnd
	{
		get
		{
			return Sounds.bananazookaProj;
		}
	}

	protected override Sounds firePreSnd
	{
		get
		{
			return Sounds.bananazookaFirePre;
		}
	}

	protected override Sounds fireSnd
	{
		get
		{
			return Sounds.bananazookaFire;
		}
	}

	protected override int GetBananaType()
	{
		return 1;
	}
}
