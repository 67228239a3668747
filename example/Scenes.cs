using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scenes and prefabs, as the engine's files would hold them.
/// </summary>
public static partial class Scenes
{
	public static void Register()
	{
		Host.RegisterScene("Main", Main);
		Host.RegisterScene("Credits", Credits);
		Host.RegisterScene("LevelSelect", LevelSelect);
		for (int level = 0; level <= 40; level++)
		{
			int number = level;
			Host.RegisterScene("level" + level, () => LevelScene(number, Waves(number), 1500, 90));
		}
		RegisterLevelPrefabs();
		// The project's collision matrix: pieces (and a dead player) touch only the map.
		foreach (string layer in new[] { "Default", "Mob", "Projectile", "Player", "Pieces", "TriggerBumper" })
		{
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Pieces"), LayerMask.NameToLayer(layer));
		}
		RegisterLevelSelectPrefabs();
		Host.RegisterPrefab("Prefabs/LoadingScreen", LoadingScreenPrefab);
		Host.RegisterPrefab("Prefabs/SoundManager", () => Build.Obj("SoundManager", null, 0, 0, typeof(SoundManager)));
	}

	private static Transform Canvas()
	{
		return Build.Ui("Canvas", null, 640, 360).transform;
	}

	private static void Main()
	{
		Build.Obj("KingTongueMain", null, 0, 0, typeof(KingTongueMain));
		Transform canvas = Canvas();
		var home = Build.Ui("Home", canvas, 0, 0, typeof(Home)).Get<Home>();
		home.achievementGoal.localPosition = new Vector3(0, 300, 0);
		SoundButton(canvas, "musicButton", global::SoundButton.ButtonType.Music, 560, 300);
		SoundButton(canvas, "sfxButton", global::SoundButton.ButtonType.Sfx, 500, 300);
	}

	private static void SoundButton(Transform parent, string name, SoundButton.ButtonType type, float x, float y)
	{
		Build.Ui(name, parent, x, y, typeof(Image), typeof(Button), typeof(SoundButton)).Get<SoundButton>().type = type;
	}

	private static void Credits()
	{
		Build.Obj("KingTongueMain", null, 0, 0, typeof(KingTongueMain));
		Build.Ui("Credits", Canvas(), 0, 0, typeof(Credits));
	}

	/// <summary>
	/// The persistent loader: three panels whose clips send Complete when shown and when hidden.
	/// </summary>
	private static UnityEngine.Object LoadingScreenPrefab()
	{
		GameObject root = Build.Ui("LoadingScreen", null, 640, 360, typeof(LoadingScreen));
		var loader = root.Get<LoadingScreen>();
		foreach (var panel in new[] { loader.ktLoadingScreen, loader.kbLoadingScreen, loader.levelLoadingScreen })
		{
			var clips = new AnimatorController("hidden").When("Display", "display").When("Hide", "hide");
			clips.State("display", 0.5f, "shown").On(0f, "PlayLoadingPannelClose").On(0.2f, "PlayLoadingPannelKings").On(0.5f, "Complete");
			clips.State("hide", 0.5f, "hidden").On(0f, "PlayLoadingPannelOpen").On(0.5f, "Complete");
			Build.Clips(panel.gameObject, clips, true);
		}
		return root;
	}

	private static readonly string[] mobTypes = { "Bananazooka", "Bananagrenade", "BananaDino", "Bananacopter", "Bananaballon", "Bananapichon", "Banazai", "Superbanana", "Bananabunker" };

	/// <summary>
	/// The waves of a level. Level 2 and the last level of each world are one mob; the tutorial
	/// has four waves of the first type;
	/// from level 3 on, three waves go through the types, so the 40 levels use every one; the
	/// endless level draws from one wave of each type.
	/// </summary>
	private static List<WaveData> Waves(int level)
	{
		var waves = new List<WaveData>();
		if (level == 2 || level % 10 == 0 && level > 0)
		{
			waves.Add(Wave(mobTypes[0], 1));
		}
		else if (level == 1)
		{
			for (int i = 1; i <= 4; i++)
			{
				waves.Add(Wave(mobTypes[0], i == 1 ? 1 : 2));
			}
		}
		else if (level == 0)
		{
			foreach (string type in mobTypes)
			{
				waves.Add(Wave(type, 1, mobTypes[0], 1));
			}
		}
		else
		{
			for (int i = 0; i < 3; i++)
			{
				waves.Add(Wave(mobTypes[(level + i) % mobTypes.Length], 1 + i % 2));
			}
		}
		return waves;
	}
}
