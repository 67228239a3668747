/*
 * Builds the level select scene: a canvas holding the Levels panel, whose unset references
 * Build.Fill turns into placeholder children. It then adds the world sprites, forty level tiles
 * spread over the first four worlds, and the endless panel in the fifth world, whose button loads
 * level0. The kt images are registered separately as prefabs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level select scene: the worlds and their tiles, the character picker, the endless panel.
/// </summary>
public static partial class Scenes
{
	private static readonly Color[] worldColors = { new Color(1f, 0.8f, 0.2f), new Color(0.4f, 0.8f, 1f), new Color(0.6f, 1f, 0.4f), new Color(1f, 0.4f, 0.6f) };

	private static void LevelSelect()
	{
		Build.Obj("KingTongueMain", null, 0, 0, typeof(KingTongueMain));
		Transform canvas = Canvas();
		var levels = new GameObject("Levels", typeof(RectTransform)).AddComponent<Levels>();
		levels.transform.SetParent(canvas, false);
		Build.Fill(levels);
		levels.scrollRectSnap.content = levels.content;
		foreach (var decor in new[] { levels.decor1, levels.decor2, levels.decor3, levels.decor4, levels.decor5 })
		{
			decor.sizeDelta = new Vector2(1280, 720);
		}
		levels.content.sizeDelta = new Vector2(1280, 720);
		Build.Ui("kt", levels.ktPlaceHolder);
		Build.Clips(levels.pouf.gameObject, Clips("idle").When("pouf", "pouf"));
		var worlds = new[] { levels.world1, levels.world2, levels.world3, levels.world4, levels.world5 };
		for (int world = 1; world <= 5; world++)
		{
			Build.Ui("worldSprite" + world, worlds[world - 1], 0, 300, typeof(Image), typeof(LevelAvailableSpriteSwitch)).Get<LevelAvailableSpriteSwitch>().world = world;
		}
		for (int level = 1; level <= 40; level++)
		{
			// Level 17 goes to world (17-1)/10 = 1, the second world, at x = (16 % 5 - 2) * 150 =
			// -150. Since 16 % 10 = 6 is not below 5, its y is -100. Each world holds two rows of
			// five tiles, from x -300 to 300.
			var tile = Build.Ui("level" + level, worlds[(level - 1) / 10], ((level - 1) % 5 - 2) * 150, (level - 1) % 10 < 5 ? 100 : -100, typeof(Image), typeof(Button), typeof(LevelButton)).Get<LevelButton>();
			tile.level = level;
			tile.levelColors = worldColors;
			tile.completeLevelSprites = new[] { Sprite.Blank("complete1"), Sprite.Blank("complete2"), Sprite.Blank("complete3") };
			tile.giftImage.gameObject.SetActive(false);
		}
		Build.Ui("InfiniteScreen", levels.world5, 0, 0, typeof(InfiniteScreen));
		var select = Build.Ui("LevelSelect", levels.world5, 0, -200, typeof(LevelSelect)).Get<LevelSelect>();
		Build.Button("endlessButton", select.transform).onClick.AddListener(() => select.LoadLevel("level0"));
	}

	private static void RegisterLevelSelectPrefabs()
	{
		for (int kt = 0; kt < 4; kt++)
		{
			// name is declared inside the loop, so each factory keeps its own value, kt0 to kt3.
			string name = "kt" + kt;
			Host.RegisterPrefab("Prefabs/LevelSelect/" + name, () => Build.Ui(name, null, 0, 0, typeof(Image)));
		}
	}
}
