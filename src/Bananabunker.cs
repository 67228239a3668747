/*
 * A mob that does not fire but toggles a mine animation: while connected it is a mine, and after
 * more than 0.25 seconds disconnected it opens again with a sound. Collisions with the player end
 * the game only while the dangerous flag is set, and the base collision handling still runs
 * afterwards. A shockwave turns it into a light, drag-free projectile, and that change is not
 * undone here.
 */
using UnityEngine;

public class Bananabunker : Mob
{
	private bool dangerous;

	private float mineTimer;

	private const float mineDuration = 0.25f;

	private bool mine;

	protected override Sounds projectileSnd
	{
		get
		{
			return Sounds.bananapichonProj;
		}
	}

	protected override FirePreview preview
	{
		get
		{
			return null;
		}
	}

	protected override Sounds hitSnd
	{
		get
		{
			return Sounds.bananabunkerHit;
		}
	}

	protected override Sounds deathSnd
	{
		get
		{
			return Sounds.bananabunkerExplose;
		}
	}

	protected override Sounds voiShrtReacSnd
	{
		get
		{
			return Sounds.bananabunkerClose;
		}
	}

	protected override int GetBananaType()
	{
		return 6;
	}

	protected override void HandleCollision(Transform hit, Rigidbody2D hitRigidbody, Vector2 impactForce)
	{
		if (hit == Player.instance.transform && this.dangerous)
		{
			GameState.instance.GameOver(this.GetBananaType());
		}
		base.HandleCollision(hit, hitRigidbody, impactForce);
	}

	protected override bool SetProjectile()
	{
		return false;
	}

	public override void ApplyShockwave(Vector2 force)
	{
		this.r2D.drag = 0f;
		this.r2D.mass = 0.5f;
		this.isProjectile = true;
		base.ApplyShockwave(force);
	}

	private void Update()
	{
		if (this.r2D.isKinematic)
		{
			return;
		}
		// The timer is zeroed on every connected frame, so the bunker opens only after more than
		// 0.25 seconds of continuous disconnection and a shorter gap leaves the mine animation on.
		if (this.isConnected)
		{
			this.mineTimer = 0f;
			if (!this.mine)
			{
				this.mine = true;
				this.animator.SetBool("mine", true);
			}
		}
		else if (this.mine)
		{
			this.mineTimer += Time.deltaTime;
			if (this.mineTimer > mineDuration)
			{
				this.mine = false;
				this.animator.SetBool("mine", false);
				FMODUtils.Play(Sounds.bananabunkerOpen, false, base.transform);
			}
		}
	}

	public override bool Freeze()
	{
		// Unlike Update, freezing opens the mine at once without waiting for mineDuration, and it
		// reports true.
		base.Freeze();
		if (this.mine)
		{
			this.mine = false;
			this.animator.SetBool("mine", false);
			FMODUtils.Play(Sounds.bananabunkerOpen, false, base.transform);
		}
		return true;
	}

	private void SetDangerous()
	{
		this.dangerous = true;
	}

	private void SetUndangerous()
	{
		this.dangerous = false;
	}
}
