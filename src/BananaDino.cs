/*
 * A walking mob set up through overridden properties: a fixed 45-degree firing angle, a square
 * line-of-sight box, its own sounds and a static fire preview with custom parameters. Firing
 * lowers the stored angle by one radian before the base firing runs. Fire1 and Fire2 each spawn a
 * fire prefab at the placeholder, tag it through OverrideOwner so a game over it causes reports
 * this mob's type code instead of the prefab's own, and play the fire sound.
 */
using System;
using UnityEngine;

public class BananaDino : WalkingMob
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
			return 45f;
		}
	}

	protected override float firingAngleMax
	{
		get
		{
			return 45f;
		}
	}

	protected override FirePreview preview
	{
		get
		{
			return new StaticFirePreview(0f, 30f, 0f, 0.52f, FirePreview.DEFAULT_START_COLOR_FROM, FirePreview.DEFAULT_START_COLOR_TO, FirePreview.DEFAULT_END_COLOR_FROM, FirePreview.DEFAULT_END_COLOR_TO, FirePreview.DEFAULT_WIDTH_CURVE, FirePreview.DEFAULT_COLOR_CURVE, 25f);
		}
	}

	protected override Rect los
	{
		get
		{
			return new Rect(-3f, -3f, 70f, 70f);
		}
	}

	protected override Sounds hitSnd
	{
		get
		{
			return Sounds.bananadinoHit;
		}
	}

	protected override Sounds deathSnd
	{
		get
		{
			return Sounds.bananadinoExplose;
		}
	}

	protected override Sounds voiShrtReacSnd
	{
		get
		{
			return Sounds.bananadinoVoiShrt;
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
			return Sounds.bananadinoFirePre;
		}
	}

	protected override Sounds fireSnd
	{
		get
		{
			return Sounds.bananadinoFire;
		}
	}

	protected override int GetBananaType()
	{
		return 9;
	}

	protected override bool SetProjectile()
	{
		return false;
	}

	/// <summary>
	/// Spawns one radian above the current fireAngle, so with fireAngle 0.5 this shot leaves at 1.5
	/// rad (about 86 degrees) while Fire2 leaves at 0.5 rad (about 29 degrees).
	/// </summary>
	private void Fire1()
	{
		((Fire)UnityEngine.Object.Instantiate(this.fire, this.firePlaceHolder.transform.position, Quaternion.Euler(0f, 0f, (this.fireAngle + 1f) * Mathf.Rad2Deg))).OverrideOwner(this.GetBananaType());
		FMODUtils.Play(this.fireSnd, false, base.transform);
	}

	private void Fire2()
	{
		((Fire)UnityEngine.Object.Instantiate(this.fire, this.firePlaceHolder.transform.position, Quaternion.Euler(0f, 0f, this.fireAngle * Mathf.Rad2Deg))).OverrideOwner(this.GetBananaType());
		FMODUtils.Play(this.fireSnd, false, base.transform);
	}

	protected override void Fire()
	{
		this.fireAngle -= 1f;
		base.Fire();
	}

	public void FootStep()
	{
		FMODUtils.Play(Sounds.bananadinoFsp, true, base.transform);
	}
}
