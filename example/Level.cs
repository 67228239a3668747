/*
 * Registers the level prefabs with Host as factories under resource paths, and builds the level
 * scenes out of Build calls. The player, HUD and mob code loads some of these same paths with
 * Resources.Load, so RegisterLevelPrefabs, which ends by calling RegisterMobs, has to run before
 * those loads. Each animated part gets an AnimatorController clip table whose triggers, timed
 * states and events match what its script sends or waits for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level scenes and what they load: the HUD, the player, the camera, particles and mobs.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Every clip table starts in the named entry state; the When and State calls chained onto it
	/// add its triggers and its timed states with their events.
	/// </summary>
	private static AnimatorController Clips(string entry)
	{
		return new AnimatorController(entry);
	}

	private static void RegisterLevelPrefabs()
	{
		Host.RegisterPrefab("Prefabs/HUD", Hud);
		Host.RegisterPrefab("Prefabs/Feedback", () =>
		{
			GameObject feedback = Build.Obj("Feedback", null, 0, 0, typeof(Feedback));
			Build.Clips(feedback, Clips("idle").When("Trigger", "shown"));
			return feedback;
		});
		Host.RegisterPrefab("Prefabs/Camera2D", CameraPrefab);
		Host.RegisterPrefab("Prefabs/Tutorial", () =>
		{
			// Build.Ui has already given the Tutorial's unset object fields placeholder children,
			// so target, release and power exist here and only need their Image, Button and Text.
			var tutorial = Build.Ui("Tutorial", null, 0, 0, typeof(Tutorial)).Get<Tutorial>();
			tutorial.target.AddComponent<Image>();
			tutorial.target.AddComponent<Button>();
			tutorial.release.AddComponent<Text>().text = "Tap to let go";
			tutorial.power.AddComponent<Text>().text = "Use your power";
			return tutorial.gameObject;
		});
		Host.RegisterPrefab("Prefabs/Shoot", () =>
		{
			GameObject shoot = Build.Obj("Shoot", null, 0, 0, typeof(LineRenderer), typeof(Shoot));
			shoot.Get<Shoot>().shootSpeed = 200f;
			return shoot;
		});
		Host.RegisterPrefab("Prefabs/MobScore", () =>
		{
			var popup = Build.Ui("MobScore", null, 0, 0, typeof(Text), typeof(MobScore)).Get<MobScore>();
			// AnimationCurve.Linear takes start time, start value, end time and end value. Over
			// one unit of time the popup fades from 1 to 0 and travels from 0 to 1 at scale 1, so
			// at 0.5 its alpha is 0.5.
			popup.alphaTween = AnimationCurve.Linear(0, 1, 1, 0);
			popup.scaleTween = AnimationCurve.Linear(0, 1, 1, 1);
			popup.positionTween = AnimationCurve.Linear(0, 0, 1, 1);
			popup.directionY = 5f;
			popup.duration = 1f;
			return popup.gameObject;
		});
		Host.RegisterPrefab("Prefabs/Banana", () => Build.Ui("Banana", null, 0, 0, typeof(Image), typeof(Banana)));
		Host.RegisterPrefab("Prefabs/Medal", () =>
		{
			var medal = Build.Ui("Medal", null, 0, 0, typeof(Image), typeof(Medal)).Get<Medal>();
			medal.velocityCurve = AnimationCurve.Linear(0, 0, 1, 1);
			medal.scaleCurve = AnimationCurve.Linear(0, 1, 1, 1);
			medal.rotationCurve = AnimationCurve.Linear(0, 0, 1, 0);
			return medal.gameObject;
		});
		Host.RegisterPrefab("Prefabs/Pieces", PiecesPrefab);
		for (int id = 0; id < 4; id++)
		{
			// The lambda captures the variable, and a for loop shares one id across all its
			// iterations. Without this per-iteration copy, every factory would build player 4.
			int player = id;
			Host.RegisterPrefab("Prefabs/Player/KingTongue" + id, () => PlayerPrefab(player));
		}
		Particle("hitWall", typeof(HitWall));
		Particle("powerReady", typeof(PowerReady));
		Particle("finish", typeof(Finish));
		Particle("portal", null);
		Particle("love", typeof(Love));
		RegisterMobs();
	}

	private static void Particle(string name, Type effect)
	{
		// A null effect is kept out of the component list, so the portal particle is a bare
		// ParticleSystem.
		Host.RegisterPrefab("Particles/" + name, () => effect == null ? Build.Obj(name, null, 0, 0, typeof(ParticleSystem)) : Build.Obj(name, null, 0, 0, typeof(ParticleSystem), effect));
	}

	/// <summary>
	/// A level: the Level with its waves and medals, the scene camera and its bounds, the floor
	/// and walls, the hook point, the portals.
	/// </summary>
	private static void LevelScene(int number, List<WaveData> waves, int scoreMedal, int timeMedal)
	{
		// The game's set-up object comes from the menus; a run that starts in a level makes it here.
		if (UnityEngine.Object.FindObjectOfType<KingTongueMain>() == null)
		{
			Build.Obj("KingTongueMain", null, 0, 0, typeof(KingTongueMain));
		}
		var level = Build.Obj("Level", null, 0, 0, typeof(Level)).Get<Level>();
		level.waves = waves;
		level.scoreMedal = scoreMedal;
		level.timeMedal = timeMedal;
		level.music = "musicMenu";
		var camera = Build.Obj("SceneCamera", null, 0, 0, typeof(Camera), typeof(Camera2D));
		// The bounds run from x -100 to 100 and from y -24 to 70, and the walls below line their
		// inside. The floor at y -22, 4 high, covers -24 to -20, the ceiling covers 66 to 70, and
		// each side wall covers -24 to 70 at x ±96 to ±100.
		camera.Get<Camera2D>().bounds = new Rect(-100, -24, 200, 94);
		// The tag makes this the Camera.main that the Runner uses to turn a world object's
		// position into a tap point.
		camera.tag = "MainCamera";
		Wall("Floor", level.transform, 0, -22, 200, 4);
		Wall("Ceiling", level.transform, 0, 68, 200, 4);
		Wall("WallLeft", level.transform, -98, 23, 4, 94);
		Wall("WallRight", level.transform, 98, 23, 4, 94);
		Build.Obj("HookPoint", level.transform, 0, 40);
		Build.Obj("Background", level.transform, 0, 20, typeof(SpriteRenderer), typeof(Parallax)).Get<Parallax>().distance = 0.5f;
		// Level 0 also passes this test, since 0 % 5 is 0, so the endless level gets the bumper as
		// well as the spikes.
		if (number % 5 == 0)
		{
			// A platform in the middle that bounces what lands on it.
			GameObject bumper = Wall("Bumper", level.transform, 0, 5, 2, 12);
			// The 2 by 12 box, turned a quarter turn, lies flat at y 5: 12 wide and 2 high.
			bumper.transform.localRotation = Quaternion.Euler(0, 0, 90);
			bumper.AddComponent<Bumper>().intensity = 60f;
			Build.Clips(bumper, Clips("idle").When("bump", "bump"));
		}
		// Four ground portals stand at y -14, above the floor's top at -20, and three flying ones
		// hang in the air. Every portal starts with an empty unusedForWaves list.
		Portal(level.transform, -60, -14, false);
		Portal(level.transform, 60, -14, false);
		Portal(level.transform, -30, -14, false);
		Portal(level.transform, 30, -14, false);
		Portal(level.transform, -50, 0, true);
		Portal(level.transform, 50, 0, true);
		Portal(level.transform, 0, 45, true);
		if (number == 0)
		{
			for (int i = 0; i < 3; i++)
			{
				// For i = 0, 1 and 2 the spikes sit at x -60, 0 and 60 just above the floor, each
				// a 20-wide trigger. Each has its warning at the same x, higher up at y 0.
				GameObject spike = Build.Obj("InfiniteSpike", level.transform, -60 + 60 * i, -19, typeof(BoxCollider2D), typeof(InfiniteSpike));
				spike.Get<BoxCollider2D>().size = new Vector2(20, 2);
				spike.Get<BoxCollider2D>().isTrigger = true;
				var spikeClips = Clips("idle").When("Activate", "armed");
				spikeClips.State("armed").On(0.1f, "PlaySpikeSound");
				Build.Clips(spike, spikeClips);
				Build.Clips(Build.Obj("InfiniteWarning", level.transform, -60 + 60 * i, 0, typeof(InfiniteWarning)), Clips("idle").When("Warn", "warn"));
			}
		}
	}

	private static GameObject Wall(string name, Transform parent, float x, float y, float width, float height)
	{
		GameObject wall = Build.Obj(name, parent, x, y, typeof(BoxCollider2D));
		// Map is not among the layers Register makes pieces ignore, so pieces can still land on
		// these walls.
		wall.layer = LayerMask.NameToLayer("Map");
		wall.Get<BoxCollider2D>().size = new Vector2(width, height);
		return wall;
	}

	private static void Portal(Transform parent, float x, float y, bool flying)
	{
		var portal = Build.Obj(flying ? "FlyingPortal" : "GroundPortal", parent, x, y, typeof(MobPortal)).Get<MobPortal>();
		portal.flying = flying;
		portal.unusedForWaves = new List<int>();
	}

	private static WaveData Wave(params object[] mobsAndCounts)
	{
		var mobs = new List<WaveMobData>();
		// The arguments alternate a mob name and a boxed int count, so they must come in pairs.
		// Wave("Bananazooka", 1, "Bananagrenade", 2) makes two entries, loading Mobs/Bananazooka
		// and Mobs/Bananagrenade.
		for (int i = 0; i < mobsAndCounts.Length; i += 2)
		{
			mobs.Add(new WaveMobData { mob = Resources.Load<Mob>("Mobs/" + mobsAndCounts[i]), count = (int)mobsAndCounts[i + 1] });
		}
		return new WaveData { waveDatas = mobs.ToArray() };
	}

	private static UnityEngine.Object CameraPrefab()
	{
		GameObject camera = Build.Obj("Camera2D", null, 0, 0, typeof(Camera), typeof(Camera2D));
		camera.tag = "MainCamera";
		var camera2D = camera.Get<Camera2D>();
		camera2D.followMaxSmoothTime = 0.3f;
		camera2D.minZoom = 35f;
		camera2D.maxZoom = 50f;
		return camera;
	}

	/// <summary>
	/// A character: body, collider, sprite with its animator, container, trail, tongue and the
	/// effects of the powers.
	/// </summary>
	private static UnityEngine.Object PlayerPrefab(int id)
	{
		// The root is made directly rather than through Build, so it gets no placeholder pass. It
		// starts kinematic, on the Player layer, which pieces do not collide with.
		GameObject root = new GameObject("KingTongue" + id, typeof(Rigidbody2D), typeof(CircleCollider2D));
		root.layer = LayerMask.NameToLayer("Player");
		var body = root.Get<Rigidbody2D>();
		body.isKinematic = true;
		body.gravityScale = 4f;
		body.drag = 0.2f;
		body.fixedAngle = true;
		root.Get<CircleCollider2D>().radius = 2f;
		GameObject container = Build.Obj("container", root.transform);
		GameObject sprite = Build.Obj("sprite", container.transform, 0, 0, typeof(SpriteRenderer));
		// A wall is hit from idle and shoot only, so a punch always ends with its EndPunch.
		var clips = Clips("apparition").When("Shoot", "shoot").When("HitWall", "hitWall", "idle").When("HitWall", "hitWall", "shoot").When("Death", "death")
			.When("Punch", "punch").When("PunchKill", "punch");
		clips.State("apparition", 0.5f, "idle").On(0.5f, "ApparitionComplete");
		clips.State("shoot", 0.2f, "idle");
		clips.State("hitWall", 0.2f, "idle");
		// Flying fast rolls the player into a ball, and it unrolls when slow.
		clips.When("Speed", true, 80f, "ball", "idle").When("Speed", true, 80f, "ball", "shoot").When("Speed", false, 50f, "unroll", "ball");
		clips.State("ball").On(0f, "StartBall");
		clips.State("unroll", 0.1f, "idle").On(0f, "EndBall");
		clips.State("punch", 0.3f, "idle").On(0f, "StartPunch").On(0.3f, "EndPunch");
		foreach (string finish in new[] { "LastKick1", "LastKick2", "LastPunch1", "LastPunch2", "LastKeke1", "LastKeke2" })
		{
			clips.When(finish, "last");
		}
		// The finishing punch runs in slow motion: 0.05 of time scale, so 0.1 s of clip.
		clips.State("last", 0.1f, "idle").On(0.1f, "EndPunch");
		// The clip table goes on the root, which Build.Clips gives an Animator, before the Player
		// script is added.
		Build.Clips(root, clips);
		Build.Obj("trail", container.transform, 0, 0, typeof(TrailRenderer)).Get<TrailRenderer>().time = 0.3f;
		foreach (Type effect in new[] { typeof(Shockwave), typeof(Ninja), typeof(Flipper), typeof(FlipperStart), typeof(FlipperWarn) })
		{
			Build.Obj(effect.Name, container.transform, 0, 0, typeof(ParticleSystem), effect);
		}
		// Player is added directly, not through Build, so none of its fields are filled with
		// placeholders. The four set here are the only ones it is given.
		var player = root.AddComponent<Player>();
		player.id = id;
		player.container = container.transform;
		player.spriteRenderer = sprite.transform;
		// This loads the Shoot prefab registered above under the same path.
		player.shootPrefab = Resources.Load<Shoot>("Prefabs/Shoot");
		return root;
	}

	private static UnityEngine.Object PiecesPrefab()
	{
		GameObject root = Build.Obj("Pieces", null, 0, 0, typeof(Pieces));
		GameObject explosion = Build.Obj("explosion", root.transform, 0, 0, typeof(SpriteRenderer), typeof(Rigidbody2D));
		explosion.Get<Rigidbody2D>().gravityScale = 0f;
		root.Get<Pieces>().explosion = explosion.transform;
		for (int i = 0; i < 3; i++)
		{
			// The three pieces sit at x -1, 0 and 1 on the Pieces layer, which Register sets to
			// ignore the mob, player, projectile and the other layers it lists.
			GameObject piece = Build.Obj("piece" + i, root.transform, i - 1, 0, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D));
			piece.layer = LayerMask.NameToLayer("Pieces");
		}
		return root;
	}

	/// <summary>
	/// The HUD as its prefab holds it, each part with the clip events its script waits for.
	/// </summary>
	private static UnityEngine.Object Hud()
	{
		// 640, 360 is half of 1280 by 720, the size the level select gives its panels.
		GameObject hud = Build.Ui("HUD", null, 640, 360);
		Transform t = hud.transform;
		// Score is built by hand so that bananaPrefab can be set before Build.Fill. Fill only sets
		// references that are still null, so it leaves the prefab in place.
		var score = new GameObject("Score", typeof(RectTransform), typeof(Animator)).AddComponent<Score>();
		score.transform.SetParent(t, false);
		score.transform.localPosition = new Vector3(0, 320, 0);
		score.bananaPrefab = Resources.Load<Banana>("Prefabs/Banana");
		Build.Fill(score);
		score.total.gameObject.AddComponent<Animator>();
		score.comboMask.rectTransform.sizeDelta = new Vector2(100, 40);
		Build.Clips(Build.Ui("Timer", t, -500, 320, typeof(Timer)), Clips("idle"));
		// The pause menu slides in over the HUD: all but the pause button stand in its menu.
		var pause = Build.Ui("Pause", t, 0, 0, typeof(Pause));
		Transform menu = Build.Ui("menu", pause.transform).transform;
		// Build.Ui has already made the Pause script's placeholder children. Every one of them
		// except pauseButton and the new menu is moved into menu.
		foreach (Transform part in pause.transform)
		{
			if (part != menu && part.gameObject.name != "pauseButton")
			{
				part.SetParent(menu, false);
			}
		}
		// A single Pause trigger toggles the menu: from idle it goes to paused and from paused
		// back to idle. The idle state hides menu and the paused state shows it.
		var pauseClips = Clips("idle").When("Pause", "paused", "idle").When("Pause", "idle", "paused");
		pauseClips.State("idle").Shows("menu", false);
		pauseClips.State("paused").Shows("menu");
		// The true flag puts the animator in unscaled time, so these clips keep playing when the
		// time scale is lowered or zero.
		Build.Clips(pause, pauseClips, true);
		Build.Clips(Build.Ui("PowerFeedback", t, 500, -300, typeof(PowerFeedback)), Clips("idle").When("Available", "available").When("Activation", "idle"), true);
		var mobsLeft = Build.Ui("MobsLeft", t, 0, 0, typeof(MobsLeft)).Get<MobsLeft>();
		foreach (var arrow in new[] { mobsLeft.left, mobsLeft.right, mobsLeft.top, mobsLeft.bottom })
		{
			arrow.gameObject.AddComponent<MobsLeftArrow>();
			// Tween flips each arrow between hidden and shown, and entering shown fires
			// PlayArrowSound.
			arrow.controller = Clips("hidden").When("Tween", "shown", "hidden").When("Tween", "hidden", "shown", false);
			arrow.controller.State("shown").On(0f, "PlayArrowSound");
		}
		var wave = Clips("hidden").When("Display", "display");
		// The wave banner shows for 1.5 s, then sends Complete as it falls back to hidden.
		wave.State("display", 1.5f, "hidden").On(1.5f, "Complete");
		Build.Clips(Build.Ui("CurrentWave", t, 0, 0, typeof(CurrentWave)), wave);
		// As with Score, medalPrefab and curve are set before the fill so that it keeps them.
		var victory = new GameObject("Victory", typeof(RectTransform)).AddComponent<Victory>();
		victory.transform.SetParent(t, false);
		victory.medalPrefab = Resources.Load<Medal>("Prefabs/Medal");
		victory.curve = AnimationCurve.Linear(0, 0, 1, 1);
		Build.Fill(victory);
		foreach (var medal in new[] { victory.completedMedal, victory.scoreMedal, victory.timeMedal })
		{
			medal.gameObject.AddComponent<Shadow>().enabled = false;
		}
		var shown = Clips("shown");
		shown.State("shown", 1f, "idle").On(1f, "Complete");
		Build.Clips(victory.gameObject, shown, true);
		Build.Clips(victory.gift.gameObject, Clips("idle").When("bounce", "bounce"));
		var retry = Clips("flash");
		retry.State("flash", 0.5f, "idle").On(0.5f, "OnEnd");
		Build.Clips(Build.Ui("Retry", t, 0, 0, typeof(Retry)), retry);
		var reward = Build.Ui("NewReward", t, 0, 0, typeof(NewReward));
		Build.Clips(reward, Clips("idle").When("hide", "idle"), true);
		Build.Clips(reward.Get<NewReward>().gift.gameObject, Clips("idle").When("bounce", "bounce"), true);
		var flash = Clips("flash");
		flash.State("flash", 0.2f, "idle").On(0.2f, "End");
		Build.Clips(Build.Ui("ScreenFlash", t, 0, 0, typeof(Image), typeof(ScreenFlash)), flash, true);
		Build.Ui("Speedlines", t, 0, 0, typeof(Speedlines));
		Build.Clips(Build.Ui("BlackLines", t, 0, 0, typeof(BlackLines)), Clips("idle").When("Start", "shown").When("End", "idle"), true);
		var intro = Clips("idle").When("Start", "intro");
		// The 1.6 s intro fires StartShake at 0.3 s, StartWave at 1 s, and OnComplete as it
		// returns to idle.
		intro.State("intro", 1.6f, "idle").On(0.3f, "StartShake").On(1f, "StartWave").On(1.6f, "OnComplete");
		Build.Clips(Build.Ui("StartAnimation", t, 0, 0, typeof(StartAnimation)), intro);
		Build.Clips(Build.Ui("BigSpeedlines", t, 0, 0, typeof(BigSpeedlines)), Clips("idle").When("Display", "shown").When("Transition", "transition"), true);
		Build.Ui("EveryplayButton", t, 560, -300, typeof(Image), typeof(Button), typeof(EveryplayButton));
		return hud;
	}
}
