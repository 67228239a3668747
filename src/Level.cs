/*
 * Builds a playable level when its scene starts. It loads the HUD, feedback, player and camera
 * prefabs, finds the level number and player character, and lifts the start point onto the ground
 * below the scene's own camera. It then passes everything to GameState.instance.Init. The Camera2D
 * already in the scene is read for its position and bounds, then replaced by a new prefab copy.
 * OnDestroy tears down the game state, and the wave classes are serializable mob-and-count lists
 * handed to GameState unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class Level : MonoBehaviour {

	public static Level instance { get; private set; }

	public string music;
	public List<WaveData> waves;
	public int scoreMedal;
	public int timeMedal;

	public SpriteRenderer[] sprites { get; private set; }

	private void Awake() {
		instance = this;

		sprites = GetComponentsInChildren<SpriteRenderer>();
	}
	
	private void Start() {
		Haapi.Pause();

		//Prefabs
		GameObject hud = Instantiate("Prefabs/HUD", false);

		// Scene names are read as "level" followed by a number, so "level12" gives 12 via
		// Substring(5). In the editor, a scene whose name doesn't start with "level" gets level 2.
		// Level 1 is the tutorial.
		int levelNum = Application.isEditor && !Application.loadedLevelName.StartsWith("level") ? 2 : int.Parse(Application.loadedLevelName.Substring(5), CultureInfo.InvariantCulture);

		bool isTutorial = levelNum == 1;
		if (isTutorial) {
			GameObject tutorialHUD = Instantiate("Prefabs/Tutorial", false);
			tutorialHUD.transform.SetParent(hud.transform, false);
			tutorialHUD.transform.SetAsLastSibling();
		}

		Instantiate("Prefabs/Feedback");

		Camera2D camera = FindObjectOfType<Camera2D>();
		Vector3 cameraPosition = camera.transform.position;
		Rect bounds = camera.bounds;

		Destroy(camera.gameObject);

		int player = isTutorial ? 0 : Save.instance.GetPreferredPlayer();

		Vector2 camPosition = cameraPosition.To2D();
		GameObject playerObj = Instantiate("Prefabs/Player/KingTongue" + player);

		RaycastHit2D hit = Physics2D.Raycast(camPosition, Vector2.down, Mathf.Infinity, 1 << LayerMask.NameToLayer("Map"));
		if (hit.transform != null) {
			BoxCollider2D mapCollider = hit.transform.GetComponent<BoxCollider2D>();
			// Puts the start point on the top edge of the hit collider plus the player's radius. A
			// collider at y 0 with offset 0 and height 4, and a radius of 1, gives y = 0 + 0 + 2 +
			// 1 = 3.
			camPosition.y = mapCollider.transform.position.y + mapCollider.offset.y + mapCollider.size.y * 0.5f + playerObj.GetComponent<CircleCollider2D>().radius;
			cameraPosition.x = camPosition.x;
			cameraPosition.y = camPosition.y;
		}

		GameObject cameraObj = Instantiate("Prefabs/Camera2D");
		cameraObj.GetComponent<Camera2D>().bounds = bounds;
		cameraObj.transform.SetAsFirstSibling();
		Shoot.instance.transform.SetParent(transform);

		//Particles
		AddParticle("hitWall");
		AddParticle("powerReady");
		AddParticle("finish");
		AddParticle("portal");

		GameState.instance.Init(levelNum, player, scoreMedal, timeMedal, waves, Resources.Load<MobScore>("Prefabs/MobScore"), (Sounds)Enum.Parse(typeof(Sounds), music), cameraPosition);
	}

	private void AddParticle(string path) {
		GameObject particle = Instantiate("Particles/" + path, false);
		particle.transform.SetParent(Player.instance.container);
	}

	private GameObject Instantiate(string prefabPath, bool changeParent) {
		return Instantiate(prefabPath, Vector3.zero, changeParent);
	}

	/// <summary>
	/// Loads the prefab from Resources and names the copy after the prefab, without the clone
	/// suffix. It parents the copy to this level unless changeParent is false, and forces it
	/// active.
	/// </summary>
	private GameObject Instantiate(string prefabPath, Vector3 position = default(Vector3), bool changeParent = true) {
		UnityEngine.Object prefab = Resources.Load(prefabPath);
		GameObject go = (GameObject)Instantiate(prefab, position, Quaternion.identity);

		go.name = prefab.name;
		if (changeParent) {
			go.transform.SetParent(transform);
		}
		go.SetActive(true);
		return go;
	}

	private void OnDestroy() {
		GameState.instance.Destroy();
	}


}

[System.Serializable]
public class WaveData
{
	public WaveMobData[] waveDatas;
}

[System.Serializable]
public class WaveMobData
{
	public Mob mob;
	public int count;
}
