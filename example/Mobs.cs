using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The mob and fire prefabs: a body, a collider, an animator with the clip events of its script,
/// the fire prefab and fire point, and the pieces it explodes into.
/// </summary>
public static partial class Scenes
{
	private static void RegisterMobs()
	{
		Mob(typeof(Bananazooka), false, "ParableFire");
		Mob(typeof(Bananagrenade), false, "Grenade");
		Mob(typeof(BananaDino), false, "ParableFire");
		Mob(typeof(Bananacopter), true, "HomingFire");
		Mob(typeof(Bananaballon), true, "Mine");
		Mob(typeof(Bananapichon), true, "Sun");
		Mob(typeof(Banazai), true, "ParableFire");
		Mob(typeof(Superbanana), true, null);
		Mob(typeof(Bananabunker), false, null);
		Fire(typeof(ParableFire), 3f, 24f);
		Fire(typeof(HomingFire), 0f, 30f);
		Fire(typeof(Sun), 0f, 30f);
		// A grenade bounces until it explodes; a mine's blast reaches past its radar.
		Fire(typeof(Grenade), 3f, 32f, 4f, false);
		Fire(typeof(Mine), 0f, 10f, 4f);
	}

	private static void Mob(Type type, bool flying, string fire)
	{
		Host.RegisterPrefab("Mobs/" + type.Name, () => MobPrefab(type, flying, fire));
	}

	private static UnityEngine.Object MobPrefab(Type type, bool flying, string fire)
	{
		var root = new GameObject(type.Name, typeof(Rigidbody2D), typeof(CircleCollider2D));
		root.layer = LayerMask.NameToLayer("Mob");
		var body = root.Get<Rigidbody2D>();
		body.isKinematic = true;
		body.gravityScale = flying ? 0f : 4f;
		body.fixedAngle = true;
		var collider = root.Get<CircleCollider2D>();
		collider.radius = 2.5f;
		collider.enabled = false;
		Build.Obj("sprite", root.transform, 0, 0, typeof(SpriteRenderer));
		Build.Obj("preview", root.transform, 0, 0, typeof(LineRenderer));
		// The balloon drops its mines; the others fire ahead of them.
		GameObject firePoint = type == typeof(Bananaballon) ? Build.Obj("firePlaceHolder", root.transform, 0f, -8f) : Build.Obj("firePlaceHolder", root.transform, 4f, 1f);

		var clips = Clips("apparition")
			.When("Run", "run", "idle").When("Run", "idle", "run", false)
			.When("Fire", "fire", "idle").When("Fire", "fire", "run").When("Fire", "idle", "fire", false)
			.When("Projectile", "projectile")
			.When("mine", "closed", "idle").When("mine", "opening", "closed", false);
		clips.State("apparition", 0.6f, "idle").On(0.6f, "ApparitionComplete");
		var firing = clips.State("fire", 1.2f, "idle");
		if (type == typeof(BananaDino))
		{
			firing.On(0.6f, "Fire1").On(0.8f, "Fire2");
		}
		else if (type != typeof(Superbanana))
		{
			// The superbanana fires nothing: its Fire is the bounce, on contact.
			firing.On(0.6f, "Fire");
		}
		firing.On(1.2f, "FireComplete");
		clips.State("run", 0.5f, "run").On(0.25f, "FootStep");
		// The bunker is dangerous from the middle of its closing to the middle of its opening.
		clips.State("closed").On(0.1f, "SetDangerous");
		clips.State("opening", 0.2f, "idle").On(0.1f, "SetUndangerous");
		Build.Clips(root, clips);

		var mob = (Mob)root.AddComponent(type);
		mob.flying = flying;
		mob.bananaCount = 3;
		mob.pieces = Resources.Load<Pieces>("Prefabs/Pieces");
		Set(mob, "fire", fire == null ? null : Resources.Load<Fire>("Fires/" + fire));
		Set(mob, "firePlaceHolder", firePoint.transform);
		Set(mob, "fireCooldown", 2f);
		return root;
	}

	private static void Set(object target, string field, object value)
	{
		FieldInfo f = target.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
		if (f != null)
		{
			f.SetValue(target, value);
		}
	}

	private static void Fire(Type type, float gravity, float speed, float radius = 1f, bool trigger = true)
	{
		Host.RegisterPrefab("Fires/" + type.Name, () =>
		{
			var root = new GameObject(type.Name, typeof(Rigidbody2D), typeof(CircleCollider2D));
			root.layer = LayerMask.NameToLayer("Projectile");
			root.Get<Rigidbody2D>().gravityScale = gravity;
			var collider = root.Get<CircleCollider2D>();
			collider.radius = radius;
			collider.isTrigger = trigger;
			var clips = Clips("flying").When("Boom", "boom").When("warning", "warning", "flying");
			clips.State("boom", 0.5f).On(0.5f, "Kill");
			Build.Clips(root, clips);
			var fire = (Fire)root.AddComponent(type);
			fire.speed = speed * 1.25f;
			fire.startSpeed = speed;
			if (fire is Mine mine)
			{
				mine.radarSize = 6f;
			}
			return root;
		});
	}
}
