/*
 * Drives the player character: each frame it turns a mouse click into firing or releasing the
 * tongue shot, steers and mirrors the sprite toward the shot point or the travel direction, and
 * FixedUpdate caps the speed. Collisions with the map give screen shake and a sound scaled by the
 * change in velocity. ActivatePower picks one of four powers by id, and Punch, Kick and Keke
 * either fire an animator trigger or, on the wave's last enemy, run the slow-motion LastPunch
 * sequence. The powers and LastPunch change shared state such as time scale, camera settings,
 * layer collisions and sprite colours, and restore it when they end. Awake records the starting
 * values that DoNinja and Reset put back, and Reset also stops every coroutine and cycles the
 * object off and on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using UnityEngine;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Not serialized, so the initializer value applies whatever a scene or prefab holds.
	/// </summary>
	[NonSerialized]
	public float powerCooldown = 10f;

	/// <summary>
	/// FixedUpdate clamps velocity to this. DoNinja raises it for its dash and sets it back from
	/// initialMaxSpeed, and wall hits divide by it to size the impact.
	/// </summary>
	public float maxSpeed = 100f;

	public float punchIntensity = 100f;

	public float punchShakeIntensity = 1f;

	public float punchShakeDuration = 0.5f;

	public bool punchShakeSmooth = true;

	public float hitWallShakeIntensity = 1f;

	public float hitWallShakeDuration = 0.15f;

	public bool hitWallShakeSmooth = true;

	/// <summary>
	/// Pinball and shockwave force falls off linearly with distance and is zero at or beyond the
	/// range.
	/// </summary>
	private const float PINBALL_RANGE = 70f;

	private const float PINBALL_STRENGTH = 1000f;

	private const float SHOCKWAVE_RANGE = 50f;

	private const float SHOCKWAVE_STRENGTH = 150f;

	public Shoot shootPrefab;

	public int id;

	public bool invincible;

	public Transform spriteRenderer;

	public Transform container;

	/// <summary>
	/// Update does nothing until StartMove sets this; Reset clears it again.
	/// </summary>
	private bool move;

	/// <summary>
	/// Set when a collision leaves the body almost still. Update then keeps the current facing
	/// until the speed exceeds 1 horizontally or 5 vertically.
	/// </summary>
	private bool dontTurn;

	/// <summary>
	/// Clicks are ignored while false. The ninja power and LastPunch clear it while they run.
	/// </summary>
	private bool interactivity;

	private Animator animator;

	private SpriteRenderer sprite;

	private bool dead;

	private Quaternion initialRotation;

	private Quaternion currentRotation;

	/// <summary>
	/// Either 0 or 180, the side the punch faces, taken from the sign of the hit angle's cosine.
	/// </summary>
	private float punchAngle;

	private bool allowLastPunch;

	/// <summary>
	/// Lets StartBall play its transform sound only once until EndBall clears it.
	/// </summary>
	private bool ball;

	private float initialDrag;

	/// <summary>
	/// The initial values below are captured in Awake and restored by DoNinja and Reset.
	/// </summary>
	private Vector3 initialContainerPosition;

	private float initialTrailTime;

	private float initialAngularDrag;

	private float initialMaxSpeed;

	/// <summary>
	/// Kept so the love intro sound can be stopped with a fade-out when the power ends.
	/// </summary>
	private EventInstance lovePower;

	/// <summary>
	/// Recorded in LateUpdate, so the collision handler can compare the velocity before the impact
	/// with the one after.
	/// </summary>
	private Vector2 previousVelocity = Vector2.zero;

	public Shoot shoot { get; private set; }

	public bool endWaveInvincible { get; set; }

	public bool powerInvincible { get; set; }

	public bool powerRunning { get; private set; }

	public bool powerUsed { get; private set; }

	public int flipperCount { get; set; }

	public bool punching { get; private set; }

	public static Player instance { get; private set; }

	public TrailRenderer trailRenderer { get; private set; }

	public Rigidbody2D r2D { get; private set; }

	public Collider2D col2D { get; private set; }

	/// <summary>
	/// True while animator layer 0 is in the state named "ball".
	/// </summary>
	public bool isInSonicMode => animator.GetCurrentAnimatorStateInfo(0).IsName("ball");

	public bool isInvincible => invincible || endWaveInvincible || powerInvincible;

	public bool GetInteractivity()
	{
		return interactivity;
	}

	public bool IsDead()
	{
		return dead;
	}

	public void StartMove()
	{
		move = true;
	}

	public void UpdateInteractivity(bool value)
	{
		interactivity = value;
	}

	/// <summary>
	/// Shockwave clears powerRunning before returning. The three coroutine powers clear it only
	/// when they finish, so it stays true for their whole duration.
	/// </summary>
	public void ActivatePower()
	{
		powerRunning = true;
		powerUsed = true;
		// Releases any attached tongue before the power begins.
		StopHook(checkUnhooked: true);
		ScreenFlash.instance.Flash();
		switch (id)
		{
		case 0:
			DoShockwave();
			break;
		case 1:
			StartCoroutine(Paintball());
			break;
		case 2:
			StartCoroutine(DoNinja());
			break;
		case 3:
			StartCoroutine(Love());
			break;
		}
	}

	/// <summary>
	/// Pushes every current mob and fire away from the player in one step, with a camera shake and
	/// a sound.
	/// </summary>
	private void DoShockwave()
	{
		Shockwave.instance.Burst();
		foreach (Mob mob in GameState.instance.currentMobs)
		{
			ApplyShockwave(mob);
		}
		foreach (Fire fire in GameState.instance.currentFires)
		{
			ApplyShockwave(fire);
		}
		Camera2D.instance.Shake(0.5f, 5f);
		FMODUtils.Play(Sounds.ktPowerShockwave, update3DAttributes: false, base.transform);
		powerRunning = false;
	}

	/// <summary>
	/// Dims the level, slows game time, then teleports the hidden sprite container through random
	/// screen points and every visible mob. It then puts the body back, explodes those mobs along
	/// the dash directions and eases time back to normal.
	/// </summary>
	private IEnumerator DoNinja()
	{
		// The speed is kept so the final velocity can have its old magnitude along the new
		// direction.
		float currentSpeed = r2D.velocity.magnitude;
		Color darkColor = new Color(0.03f, 0.03f, 0.03f, 1f);
		foreach (SpriteRenderer render in Level.instance.sprites)
		{
			render.material.SetColor("_Color", darkColor);
		}
		Ninja.instance.Burst();
		FMODUtils.Play(Sounds.ktPowerNinja, update3DAttributes: true, base.transform);
		SoundManager.instance.SetPowerNinjaMix(true);
		allowLastPunch = false;
		interactivity = false;
		powerInvincible = true;
		float currentSizeSmoothTime = Camera2D.instance.sizeSmoothTime;
		Camera2D.instance.sizeSmoothTime = 0f;
		// Mobs and projectiles pass through the player until both pairs are re-enabled after the
		// dash.
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Mob"), LayerMask.NameToLayer("Player"), ignore: true);
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Projectile"), LayerMask.NameToLayer("Player"), ignore: true);
		KingTongueMain.timeScale = 0.05f;
		yield return new WaitForSeconds(0.005f);
		Camera2D.instance.sizeSmoothTime = currentSizeSmoothTime;
		Camera2D.instance.UpdateOverride(true, 0.2f);
		FMODUtils.Play(Sounds.ktPowerNinjaLines, update3DAttributes: false, base.transform);
		yield return new WaitForSeconds(0.02f);
		// The visible mobs are copied to an array, so changes to the live list during the waits do
		// not affect the dash or the explosion indices.
		Mob[] mobs = (from mob in GameState.instance.currentMobs
			where mob.visible
			select mob).ToArray();
		List<Vector2> extraPositions = new List<Vector2>();
		Vector2? lastPosition = null;
		// Adds 7 minus the mob count random stops. With 3 visible mobs that is 4 stops (i = 3..6),
		// and with 7 or more it adds none.
		for (int i = mobs.Length; i <= 6; i++)
		{
			lastPosition = RandomPosition(lastPosition);
			extraPositions.Add(lastPosition.Value);
		}
		List<Vector2> deltas = new List<Vector2>();
		Vector2 currentDirection = r2D.velocity.normalized;
		// With the collider off and the body kinematic, the moving container neither collides nor
		// is pushed by physics.
		col2D.enabled = false;
		r2D.isKinematic = true;
		r2D.drag = 70f;
		maxSpeed = 1000f;
		// Scaled to zero, the sprite stays invisible while it jumps between points.
		container.transform.localScale = Vector3.zero;
		foreach (Vector2 extraPosition in extraPositions)
		{
			container.transform.position = extraPosition;
			yield return new WaitForSeconds(0.004f);
			FMODUtils.Play(Sounds.ktPowerNinjaUp, update3DAttributes: false, base.transform);
		}
		foreach (Mob mob in mobs)
		{
			// Direction from the previous stop to this mob, scaled to 200. It is stored at the
			// same index as the mob and used as the explosion push.
			deltas.Add(((mob.transform.position - container.transform.position).normalized * 200f).To2D());
			container.transform.position = mob.transform.position;
			yield return new WaitForSeconds(0.004f);
			FMODUtils.Play(Sounds.ktPowerNinjaUp, update3DAttributes: false, base.transform);
		}
		container.transform.localPosition = initialContainerPosition;
		col2D.enabled = true;
		r2D.isKinematic = false;
		r2D.velocity = currentDirection * maxSpeed;
		container.transform.localScale = Vector3.one;
		yield return new WaitForSeconds(0.05f);
		SoundManager.instance.SetPowerNinjaMix(false);
		FMODUtils.Play(Sounds.ktPowerNinjaEnd, update3DAttributes: false, base.transform);
		for (int i = 0; i < mobs.Length; i++)
		{
			// A mob destroyed during the waits compares equal to null under Unity's object
			// equality, so it is skipped.
			if (mobs[i] != null)
			{
				mobs[i].Explode(Mob.DestroyedBy.NINJA, deltas[i]);
			}
		}
		Camera2D.instance.Shake(0.05f, 30f);
		ScreenFlash.instance.Flash();
		Ninja.instance.Stop();
		// Fires explode only if the dash cleared every mob.
		if (GameState.instance.currentMobs.Count == 0)
		{
			GameState.instance.ExplodeFires();
		}
		Camera2D.instance.UpdateOverride(false);
		maxSpeed = initialMaxSpeed;
		r2D.drag = initialDrag;
		r2D.velocity = r2D.velocity.normalized * currentSpeed;
		foreach (SpriteRenderer render in Level.instance.sprites)
		{
			render.material.SetColor("_Color", Color.white);
		}
		interactivity = true;
		allowLastPunch = true;
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Mob"), LayerMask.NameToLayer("Player"), ignore: false);
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Projectile"), LayerMask.NameToLayer("Player"), ignore: false);
		// Game time rises 3 units per unpaused real second. ResetTimeScale then sets the exact
		// value that the last step may have overshot.
		while (KingTongueMain.timeScale < KingTongueMain.defaultTimeScale)
		{
			yield return null;
			if (!Pause.instance.paused)
			{
				KingTongueMain.timeScale += Time.unscaledDeltaTime * 3f;
			}
		}
		KingTongueMain.ResetTimeScale();
		powerInvincible = false;
		powerRunning = false;
	}

	/// <summary>
	/// Picks a random point inside the central 95% of the camera's visible rectangle.
	/// </summary>
	private static Vector2 RandomPosition(Vector2? awayFrom)
	{
		Camera cam = Camera2D.instance.cam;
		float halfWidth = cam.aspect * cam.orthographicSize * 0.95f;
		float halfHeight = cam.orthographicSize * 0.95f;
		// Each new point must be at least 1.6 orthographic sizes from the previous one so
		// consecutive dash stops jump visibly across the screen; the loop retries until that holds
		// and stops at once when there is no previous point. When the larger half extent is shorter,
		// as on a 4:3 or portrait screen, it is used instead: every point of the area has points
		// farther than that, so the loop always ends.
		float minDistance = Mathf.Min(cam.orthographicSize * 1.6f, Mathf.Max(halfWidth, halfHeight));
		Vector2 position;
		do
		{
			position = new Vector2(cam.transform.position.x + UnityEngine.Random.Range(-halfWidth, halfWidth), cam.transform.position.y + UnityEngine.Random.Range(-halfHeight, halfHeight));
		}
		while (awayFrom.HasValue && Vector2.Distance(position, awayFrom.Value) < minDistance);
		return position;
	}

	/// <summary>
	/// For 7.5 seconds the player is invincible and each frame pushes nearby mobs outward. The
	/// flipper effect is swapped for a warning effect after 6 seconds.
	/// </summary>
	private IEnumerator Paintball()
	{
		FMODUtils.Play(Sounds.ktPowerPaintball, update3DAttributes: false, base.transform);
		SoundManager.instance.SetPowerPaintballMix(true);
		FlipperStart.instance.Burst();
		powerInvincible = true;
		Flipper.instance.Burst();
		bool warn = false;
		for (float timer = 0f; timer < 7.5f; timer += Time.deltaTime)
		{
			if (!warn && timer > 6f)
			{
				warn = true;
				Flipper.instance.Stop();
				FlipperWarn.instance.Burst();
			}
			foreach (Mob mob in GameState.instance.currentMobs)
			{
				Vector2 distance = (mob.transform.position - base.transform.position).To2D();
				// Force factor runs from 1 at the player down to 0.5 at the range edge. At 35
				// units, ratio is 0.5 and the force is 0.75 × 1000 = 750.
				float ratio = 1f - distance.magnitude / PINBALL_RANGE;
				if (ratio > 0f)
				{
					mob.r2D.AddForce(distance.normalized * (0.5f + 0.5f * ratio) * PINBALL_STRENGTH);
				}
			}
			yield return null;
		}
		FlipperWarn.instance.Stop();
		powerInvincible = false;
		powerRunning = false;
		SoundManager.instance.SetPowerPaintballMix(false);
	}

	/// <summary>
	/// At 25 units, ratio 0.5 gives (0.7 + 0.15) × 150 = 127.5. An element exactly at the player's
	/// position gets a zero vector, because normalizing zero gives zero.
	/// </summary>
	private void ApplyShockwave(Element element)
	{
		Vector2 direction = (element.transform.position - base.transform.position).To2D();
		float ratio = 1f - direction.magnitude / SHOCKWAVE_RANGE;
		if (ratio > 0f)
		{
			element.ApplyShockwave(direction.normalized * (0.7f + 0.3f * ratio) * SHOCKWAVE_STRENGTH);
		}
	}

	/// <summary>
	/// For 10 seconds it freezes each mob once its appearance has finished, attaching a love
	/// particle the first time. At the end it unfreezes the frozen mobs and stops their particles.
	/// </summary>
	private IEnumerator Love()
	{
		powerInvincible = true;
		SoundManager.instance.SetPowerLoveMix(true);
		lovePower = FMODUtils.Play(Sounds.qtPowerLoveIn, update3DAttributes: true, base.transform);
		UnityEngine.Object loveParticle = Resources.Load("Particles/love");
		float timer = 0f;
		while (timer < 10f)
		{
			foreach (Mob mob in GameState.instance.currentMobs)
			{
				// Mobs already frozen are skipped, and the particle plays only when Freeze reports
				// success.
				if (mob.apparitionCompleted && !mob.isFreezed && mob.Freeze())
				{
					Love love = mob.GetComponentInChildren<Love>();
					if (love == null)
					{
						// Created at the origin, then parented without keeping its world position,
						// so it sits at the mob's local origin.
						GameObject particle = UnityEngine.Object.Instantiate(loveParticle, default(Vector3), Quaternion.identity) as GameObject;
						particle.name = loveParticle.name;
						particle.transform.SetParent(mob.transform, worldPositionStays: false);
						love = particle.GetComponent<Love>();
					}
					love.Burst();
				}
			}
			yield return null;
			// The timer grows after the yield, so the loop runs at least one full frame before
			// counting.
			timer += Time.deltaTime;
		}
		ScreenFlash.instance.Flash();
		lovePower.stop(STOP_MODE.ALLOWFADEOUT);
		FMODUtils.Play(Sounds.qtPowerLoveOut, update3DAttributes: false, base.transform);
		SoundManager.instance.SetPowerLoveMix(false);
		foreach (Mob mob in GameState.instance.currentMobs)
		{
			if (mob.apparitionCompleted && mob.isFreezed)
			{
				mob.Unfreeze();
				Love love = mob.GetComponentInChildren<Love>();
				if (love != null)
				{
					love.Stop();
				}
			}
		}
		powerInvincible = false;
		powerRunning = false;
	}

	/// <summary>
	/// Moves the body to the "Pieces" layer and spins it with a random 20–30 impulse torque in
	/// either direction. It then plays the character's death sound and starts the slow-motion death
	/// effect.
	/// </summary>
	public void Kill()
	{
		shoot.Stop();
		base.gameObject.layer = LayerMask.NameToLayer("Pieces");
		animator.SetTrigger("Death");
		r2D.angularDrag = 1f;
		r2D.AddTorque(UnityEngine.Random.Range(20f, 30f) * ((UnityEngine.Random.value > 0.5f) ? 1 : (-1)), ForceMode2D.Impulse);
		dead = true;
		punching = false;
		Handheld.Vibrate();
		ScreenFlash.instance.Flash();
		switch (id)
		{
		case 0:
			FMODUtils.Play(Sounds.ktDeath, update3DAttributes: true, base.transform);
			break;
		case 1:
			FMODUtils.Play(Sounds.htDeath, update3DAttributes: true, base.transform);
			break;
		case 2:
			FMODUtils.Play(Sounds.dtDeath, update3DAttributes: true, base.transform);
			break;
		case 3:
			FMODUtils.Play(Sounds.qtDeath, update3DAttributes: true, base.transform);
			break;
		}
		PowerReady.instance.Stop();
		StartCoroutine(SlowMotion());
	}

	/// <summary>
	/// Dims the level sprites and, after 0.05 s, freezes game time for one real second. Paused time
	/// does not count toward that second.
	/// </summary>
	private IEnumerator SlowMotion()
	{
		Color darkColor = new Color(0.03f, 0.03f, 0.03f, 1f);
		foreach (SpriteRenderer render in Level.instance.sprites)
		{
			render.material.SetColor("_Color", darkColor);
		}
		yield return new WaitForSeconds(0.05f);
		KingTongueMain.timeScale = 0f;
		float duration = 1f;
		while (duration > 0f)
		{
			yield return null;
			if (!Pause.instance.paused)
			{
				duration -= Time.unscaledDeltaTime;
			}
		}
		KingTongueMain.ResetTimeScale();
		foreach (SpriteRenderer render in Level.instance.sprites)
		{
			render.material.SetColor("_Color", Color.white);
		}
	}

	/// <summary>
	/// The shake happens on every kick, and the punch reaction only while allowLastPunch is set.
	/// For example, an angle of 120° has cosine -0.5, so the punch faces 180.
	/// </summary>
	public void Kick(float angle, bool isProjectile)
	{
		Camera2D.instance.Shake(punchShakeDuration, punchShakeIntensity, punchShakeSmooth, base.transform.position);
		if (allowLastPunch)
		{
			punchAngle = ((Mathf.Cos(angle * Mathf.Deg2Rad) > 0f) ? 0f : 180f);
			// Only projectile kicks can start the final-blow sequence.
			if (GameState.instance.LastOne() && isProjectile)
			{
				StartCoroutine(LastPunch(LastType.Kick));
			}
			else
			{
				animator.SetTrigger("Punch");
			}
		}
	}

	public void Punch(float angle)
	{
		if (allowLastPunch)
		{
			punchAngle = ((Mathf.Cos(angle * Mathf.Deg2Rad) > 0f) ? 0f : 180f);
			if (GameState.instance.LastOne())
			{
				StartCoroutine(LastPunch(LastType.Punch));
			}
			else
			{
				animator.SetTrigger("PunchKill");
			}
		}
	}

	/// <summary>
	/// Outside the last-enemy case a keke plays no animation.
	/// </summary>
	public void Keke(float angle)
	{
		if (allowLastPunch)
		{
			punchAngle = ((Mathf.Cos(angle * Mathf.Deg2Rad) > 0f) ? 0f : 180f);
			if (GameState.instance.LastOne())
			{
				StartCoroutine(LastPunch(LastType.Keke));
			}
		}
	}

	/// <summary>
	/// When the angle points left (negative cosine), the sprite is mirrored on x and drawn rotated
	/// by a further 180 so it is not upside down. For example, z = 150 is drawn as 330 with x scale
	/// -1.
	/// </summary>
	private void UpdateRotation()
	{
		float z = currentRotation.eulerAngles.z;
		if (Mathf.Cos(z * Mathf.Deg2Rad) < 0f)
		{
			spriteRenderer.localRotation = Quaternion.Euler(0f, 0f, z + 180f);
			spriteRenderer.localScale = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			spriteRenderer.localRotation = currentRotation;
			spriteRenderer.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Final blow on the wave's last enemy: picks an illustration trigger, locks the camera to zoom
	/// 15 with no follow smoothing, and slows time to 0.05. It then slowly spins the sprite until
	/// punching is cleared and restores the saved camera settings. endWaveInvincible is left set.
	/// </summary>
	private IEnumerator LastPunch(LastType lastType)
	{
		switch (id)
		{
		case 0:
			FMODUtils.Play(Sounds.ktLastPunch, update3DAttributes: true);
			break;
		case 1:
			FMODUtils.Play(Sounds.htLastPunch, update3DAttributes: true);
			break;
		case 2:
			FMODUtils.Play(Sounds.dtLastPunch, update3DAttributes: true);
			break;
		case 3:
			FMODUtils.Play(Sounds.qtLastPunch, update3DAttributes: true);
			break;
		}
		SoundManager.instance.SetLastPunchMix(true);
		endWaveInvincible = true;
		allowLastPunch = false;
		shoot.Stop();
		string trigger = "Last";
		switch (lastType)
		{
		case LastType.Kick:
			trigger += "Kick";
			break;
		case LastType.Punch:
			trigger += "Punch";
			break;
		case LastType.Keke:
			trigger += "Keke";
			break;
		}
		// The "2" variant is used only when the save has it unlocked for this character and move,
		// and then only on a 50% roll.
		bool extraIllustration = Save.instance.HasExtraIllustration(id, lastType) && UnityEngine.Random.value > 0.5f;
		// For example, a punch without the extra illustration gives the trigger "LastPunch1".
		trigger = trigger + (extraIllustration ? "2" : "1");
		animator.SetTrigger(trigger);
		interactivity = false;
		punching = true;
		currentRotation = Quaternion.Euler(0f, 0f, punchAngle);
		UpdateRotation();
		float currentMinZoom = Camera2D.instance.minZoom;
		float currentMaxZoom = Camera2D.instance.maxZoom;
		float currentSizeSmoothTime = Camera2D.instance.sizeSmoothTime;
		float currentFollowMinSmoothTime = Camera2D.instance.followMinSmoothTime;
		float currentFollowMaxSmoothTime = Camera2D.instance.followMaxSmoothTime;
		float currentFollowChangeSpeed = Camera2D.instance.followChangeSpeed;
		Camera2D.instance.minZoom = 15f;
		Camera2D.instance.maxZoom = 15f;
		Camera2D.instance.sizeSmoothTime = 0.008f;
		Camera2D.instance.followMinSmoothTime = 0f;
		Camera2D.instance.followMaxSmoothTime = 0f;
		Camera2D.instance.followChangeSpeed = 1000f;
		KingTongueMain.timeScale = 0.05f;
		Speedlines.instance.gameObject.SetActive(value: true);
		BlackLines.instance.Begin();
		GameState.instance.ExplodeFires();
		// Spin rate in degrees per second for each character and move. Unlisted combinations,
		// including every case for id 3, stay at 0 and do not spin.
		float baseDelta = 0f;
		switch (id)
		{
		case 0:
			switch (lastType)
			{
			case LastType.Kick:
				baseDelta = (extraIllustration ? 80f : 40f);
				break;
			case LastType.Punch:
				baseDelta = (extraIllustration ? 0f : 40f);
				break;
			}
			break;
		case 1:
			if (lastType == LastType.Punch)
			{
				baseDelta = (extraIllustration ? 0f : (-80f));
			}
			break;
		case 2:
			switch (lastType)
			{
			case LastType.Punch:
				baseDelta = -80f;
				break;
			case LastType.Keke:
				baseDelta = (extraIllustration ? 0f : 40f);
				break;
			case LastType.Kick:
				baseDelta = (extraIllustration ? 80f : 0f);
				break;
			}
			break;
		}
		do
		{
			// Yields before the check, so at least one frame passes. The loop ends when EndPunch,
			// StartHook or Reset clears punching.
			yield return null;
			float deltaAngle = baseDelta * Time.deltaTime;
			// When mirrored, the step is subtracted and the drawn rotation keeps the 180 offset
			// used by UpdateRotation.
			if (spriteRenderer.transform.localScale.x < 0f)
			{
				float newAngle = currentRotation.eulerAngles.z - deltaAngle;
				currentRotation = Quaternion.Euler(0f, 0f, newAngle);
				spriteRenderer.localRotation = Quaternion.Euler(0f, 0f, newAngle + 180f);
			}
			else
			{
				currentRotation = Quaternion.Euler(0f, 0f, currentRotation.eulerAngles.z + deltaAngle);
				spriteRenderer.localRotation = currentRotation;
			}
		}
		while (punching);
		Camera2D.instance.minZoom = currentMinZoom;
		Camera2D.instance.maxZoom = currentMaxZoom;
		Camera2D.instance.sizeSmoothTime = currentSizeSmoothTime;
		Camera2D.instance.followMinSmoothTime = currentFollowMinSmoothTime;
		Camera2D.instance.followMaxSmoothTime = currentFollowMaxSmoothTime;
		Camera2D.instance.followChangeSpeed = currentFollowChangeSpeed;
		Speedlines.instance.gameObject.SetActive(value: false);
		BlackLines.instance.End();
		interactivity = true;
		KingTongueMain.ResetTimeScale();
	}

	/// <summary>
	/// Sets the static instance, caches components and records starting values. The trail time is
	/// set to zero so no trail shows until ApparitionComplete restores it.
	/// </summary>
	private void Awake()
	{
		instance = this;
		animator = base.gameObject.GetComponentInChildren<Animator>();
		sprite = spriteRenderer.GetComponent<SpriteRenderer>();
		trailRenderer = base.gameObject.GetComponentInChildren<TrailRenderer>();
		r2D = GetComponent<Rigidbody2D>();
		col2D = GetComponent<Collider2D>();
		flipperCount = 0;
		initialRotation = spriteRenderer.localRotation;
		currentRotation = initialRotation;
		initialContainerPosition = container.transform.localPosition;
		initialDrag = r2D.drag;
		initialAngularDrag = r2D.angularDrag;
		initialTrailTime = trailRenderer.time;
		initialMaxSpeed = maxSpeed;
		trailRenderer.time = 0f;
		// Each player owns its own shot instance. A connection sets the animator's "Connected"
		// flag, and StopHook clears it.
		shoot = UnityEngine.Object.Instantiate(shootPrefab);
		shoot.name = shootPrefab.name;
		shoot.Init(base.gameObject);
		shoot.OnConnected += delegate
		{
			animator.SetBool("Connected", true);
		};
	}

	/// <summary>
	/// For example, velocity (300, 400) has magnitude 500; with maxSpeed 100 it becomes (60, 80).
	/// </summary>
	private void FixedUpdate()
	{
		if (r2D.velocity.magnitude > maxSpeed)
		{
			r2D.velocity = r2D.velocity.normalized * maxSpeed;
		}
	}

	private void Update()
	{
		if (dead || !move)
		{
			return;
		}
		bool moving = r2D.velocity.magnitude > 0.1f || shoot.gameObject.activeSelf;
		// A click counts only when no IMGUI control or UI element holds it and interactivity is
		// on. It releases an active tongue, otherwise fires it at the clicked world point.
		if (Input.GetMouseButtonDown(0) && GUIUtility.hotControl == 0 && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null && interactivity)
		{
			if (shoot.gameObject.activeSelf)
			{
				StopHook(checkUnhooked: true);
			}
			else
			{
				StartHook(Camera.main.ScreenToWorldPoint(Input.mousePosition).To2D());
			}
		}
		// Counter-rotates the container against the body's rotation, so physics spin does not turn
		// the sprite.
		container.localRotation = Quaternion.Inverse(base.transform.localRotation);
		// During a punch, the punch code owns the rotation and animator parameters.
		if (punching)
		{
			return;
		}
		Vector2 direction;
		// Facing target, in order: toward the tongue's last point, the current facing when still,
		// or the velocity unless dontTurn holds.
		if (shoot.gameObject.activeSelf)
		{
			direction = (shoot.LastPoint() - base.transform.position).To2D().normalized;
		}
		else if (r2D.velocity.EqualTo(Vector2.zero))
		{
			direction = ((spriteRenderer.localScale.x > 0f) ? Vector2.right : new Vector2(-1f, 0f));
		}
		else
		{
			dontTurn = dontTurn && Mathf.Abs(r2D.velocity.x) < 1f && Mathf.Abs(r2D.velocity.y) < 5f;
			direction = ((!dontTurn) ? r2D.velocity.normalized : ((spriteRenderer.localScale.x > 0f) ? Vector2.right : new Vector2(-1f, 0f)));
		}
		Quaternion targetRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
		float currentAngle = currentRotation.eulerAngles.z;
		float targetAngle = targetRotation.eulerAngles.z;
		float currentCos = Mathf.Cos(currentAngle * Mathf.Deg2Rad);
		float targetCos = Mathf.Cos(targetAngle * Mathf.Deg2Rad);
		// When current and target are on opposite sides, current is mirrored across the vertical
		// axis before the slerp. For example, current 170 and target 10 make current 10, so the
		// sprite flips instead of swinging over the top.
		if (currentCos < 0f && targetCos > 0f)
		{
			currentRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(Mathf.Sin(currentAngle * Mathf.Deg2Rad), -currentCos) * Mathf.Rad2Deg);
		}
		else if (currentCos > 0f && targetCos < 0f)
		{
			currentRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(Mathf.Sin(currentAngle * Mathf.Deg2Rad), -currentCos) * Mathf.Rad2Deg);
		}
		// Moves 10 × deltaTime of the remaining angle each frame, about 16% at 60 fps.
		currentRotation = Quaternion.Slerp(currentRotation, targetRotation, Time.deltaTime * 10f);
		UpdateRotation();
		animator.SetBool("Moving", moving);
		animator.SetFloat("Speed", r2D.velocity.magnitude);
	}

	public void StopHook(bool checkUnhooked = false)
	{
		if (shoot.gameObject.activeSelf)
		{
			shoot.Stop(checkUnhooked);
			animator.SetBool("Connected", false);
		}
	}

	/// <summary>
	/// Firing the tongue also cancels any punch pose.
	/// </summary>
	public void StartHook(Vector2 point)
	{
		Feedback.instance.Trigger(point);
		shoot.Grap(point);
		animator.SetTrigger("Shoot");
		punching = false;
		FMODUtils.Play(Sounds.ktTongue, update3DAttributes: true, base.transform);
	}

	/// <summary>
	/// Faces the punch side at once. punching halts Update's steering and keeps LastPunch's spin
	/// loop running until EndPunch.
	/// </summary>
	public void StartPunch()
	{
		punching = true;
		currentRotation = Quaternion.Euler(0f, 0f, punchAngle);
		UpdateRotation();
	}

	public void EndPunch()
	{
		punching = false;
	}

	private void LateUpdate()
	{
		// Triggers not used by the animator this frame are cleared, so they cannot fire on a later
		// frame.
		animator.ResetTrigger("Shoot");
		animator.ResetTrigger("HitWall");
		animator.ResetTrigger("Punch");
		animator.ResetTrigger("PunchKill");
		previousVelocity = r2D.velocity;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		bool hitMap = collision.gameObject.layer == LayerMask.NameToLayer("Map");
		if (hitMap)
		{
			flipperCount = 0;
			// Impact size is the velocity change over maxSpeed. Going from (100, 0) to (-40, 0)
			// with maxSpeed 100 gives 1.4: shake scaled by 1.4, the sound parameter clamped to 1,
			// and a burst because it exceeds 0.5.
			float value = (previousVelocity - r2D.velocity).magnitude / maxSpeed;
			if (!Mathf.Approximately(0f, value))
			{
				Camera2D.instance.Shake(value * hitWallShakeDuration, value * hitWallShakeIntensity, hitWallShakeSmooth);
			}
			FMODUtils.Play(Sounds.ktHitWall, update3DAttributes: false, "velocity", Mathf.Clamp01(value), base.transform);
			if (value > 0.5f)
			{
				HitWall.instance.Burst();
			}
		}
		if (!dead)
		{
			if (hitMap)
			{
				animator.SetTrigger("HitWall");
			}
			// Any collision, not only with the map, can set dontTurn.
			if (Mathf.Abs(r2D.velocity.x) < 1f && Mathf.Abs(r2D.velocity.y) < 5f)
			{
				dontTurn = true;
			}
		}
	}

	/// <summary>
	/// Yields until ApparitionComplete makes the body non-kinematic.
	/// </summary>
	public IEnumerator Spawn()
	{
		while (r2D.isKinematic)
		{
			yield return null;
		}
	}

	public void ApparitionComplete()
	{
		trailRenderer.time = initialTrailTime;
		r2D.isKinematic = false;
	}

	public void AllowLastPunch()
	{
		allowLastPunch = true;
	}

	public void StartBall()
	{
		if (!ball)
		{
			FMODUtils.Play(Sounds.ktTransform, update3DAttributes: true, base.transform);
			ball = true;
		}
	}

	public void EndBall()
	{
		ball = false;
	}

	public void FootStep()
	{
		FMODUtils.Play(Sounds.ktHitWall, update3DAttributes: false, base.transform);
	}

	/// <summary>
	/// Returns every field, physics setting, layer rule and colour changed by powers, punches or
	/// death to its starting state. It then stops all coroutines, which skips their own cleanup,
	/// and turns the object off and on.
	/// </summary>
	public void Reset()
	{
		base.enabled = true;
		shoot.Stop();
		move = false;
		dontTurn = false;
		interactivity = false;
		dead = false;
		currentRotation = initialRotation;
		UpdateRotation();
		base.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		container.localRotation = Quaternion.Euler(0f, 0f, 0f);
		punching = false;
		previousVelocity = Vector2.zero;
		maxSpeed = initialMaxSpeed;
		allowLastPunch = false;
		powerRunning = false;
		ball = false;
		endWaveInvincible = false;
		powerInvincible = false;
		powerUsed = false;
		r2D.isKinematic = true;
		r2D.drag = initialDrag;
		r2D.angularDrag = initialAngularDrag;
		col2D.enabled = true;
		container.transform.localScale = Vector3.one;
		container.transform.localPosition = initialContainerPosition;
		PhysicsMaterial2D sharedMaterial = col2D.sharedMaterial;
		col2D.sharedMaterial = sharedMaterial;
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Mob"), LayerMask.NameToLayer("Player"), ignore: false);
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Projectile"), LayerMask.NameToLayer("Player"), ignore: false);
		base.gameObject.layer = LayerMask.NameToLayer("Player");
		sprite.enabled = true;
		sprite.color = Color.white;
		foreach (SpriteRenderer render in Level.instance.sprites)
		{
			render.material.SetColor("_Color", Color.white);
		}
		StopAllCoroutines();
		trailRenderer.time = 0f;
		flipperCount = 0;
		base.gameObject.SetActive(value: false);
		base.gameObject.SetActive(value: true);
	}
}
