/*
 * Flying mob that never shoots at range and instead springs the player away on contact. Its empty
 * los keeps FlyingMob's vision check from passing, and after the first firing ends the cooldown
 * becomes infinite. Touching the player while neither a projectile nor frozen calls Fire, which
 * slows the mob and launches the player away from it.
 */
using UnityEngine;

public class Superbanana : FlyingMob
{
    #region VARIABLES
	public float bounceStrength = 100f;
    #endregion
	
	#region PROPERTIES
	protected override Sounds hitSnd { get { return Sounds.superbananaHit; } }
	protected override Sounds deathSnd { get { return Sounds.superbananaDeath; } }
	protected override Sounds voiShrtReacSnd { get { return Sounds.superbananaVoiShrtReac; } }
	protected override Sounds projectileSnd { get { return Sounds.superbananaProj; } }
	protected override Sounds fireSnd { get { return Sounds.superbananaTransform; } }
	protected override int GetBananaType() { return 5; }

	protected override Sounds firePreSnd { get { return Sounds.bananazookaFire; } }
	protected override Rect los { get { return new Rect(); } }
	protected override float firingAngleMin { get { return 0f; } }
	protected override float firingAngleMax { get { return 0f; } }
	protected override FirePreview preview { get { return null; } }
	#endregion

	#region UNITY
	protected override void Awake()
	{
		base.Awake();

		// base.Awake already copied the old cooldown, so the infinite value first applies when the
		// firing setter resets the cooldown.
		fireCooldown = Mathf.Infinity;
    }
    #endregion

    #region FIRING
    protected override void OnFiring(Vector3 playerDelta)
    {
        // Replaces the base checks, so nothing cancels firing before FireComplete.
        ChangeVelocity(Vector2.zero);
    }
    #endregion
    
	#region COLLISION
	protected override void HandleCollision(Transform hit, Rigidbody2D hitRigidbody, Vector2 impactForce)
    {
		if (hit == Player.instance.transform && !isProjectile && !isFreezed) {
			// The firing check stops repeated contacts from firing again before FireComplete.
			if (!firing) Fire();
		} else {
			base.HandleCollision(hit, hitRigidbody, impactForce);
		}
    }
    #endregion

	protected override void Fire() {
		base.Fire();
		firing = true;
		// Caps speed at half of breakSpeed, so 35 at the default 70, keeping the mob from becoming
		// a projectile.
		r2D.velocity = r2D.velocity.normalized * Mathf.Min(r2D.velocity.magnitude, breakSpeed * 0.5f);
		Player.instance.r2D.velocity = (Player.instance.transform.position - transform.position).To2D().normalized * bounceStrength;
		// The achievement unlocks when the count reaches 2.
		++Player.instance.flipperCount;
		if (Player.instance.flipperCount == 2) {
			Achievments.Add(Achievments.bananaFlipper);
		}
	}
}
