/*
 * A lazily created singleton that persists across scenes and runs one scene load at a time. It
 * picks which SingleLoadingScreen shows the transition and clears the loading flag only after that
 * screen's coroutine has finished.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class LoadingScreen : MonoBehaviour
{
	private static LoadingScreen _instance;
	public SingleLoadingScreen ktLoadingScreen;
	public SingleLoadingScreen kbLoadingScreen;
	public SingleLoadingScreen levelLoadingScreen;

	public static LoadingScreen instance
	{
		get
		{ 
			// Unity's null check is also true for a destroyed instance, so a new one is created
			// from the prefab. It takes the prefab's name in place of the "(Clone)" suffix.
			if (_instance == null)
			{
				var obj = Resources.Load("Prefabs/LoadingScreen");
				var newObj = (GameObject) Instantiate(obj);
				newObj.name = obj.name;
				_instance = newObj.GetComponent<LoadingScreen>();
			}
			return _instance;
		}
	}

	public bool loading { get; private set; }

	private void Awake()
	{
		// Surviving scene loads lets the coroutine keep running while the target scene replaces
		// the current one.
		DontDestroyOnLoad(gameObject);
	}

	public bool Load(string levelName)
	{
		// A call made during a load is refused, and callers use the false result to skip their
		// effects.
		if (loading)
		{
			return false;
		}

		loading = true;
		StartCoroutine(LoadCoroutine(levelName));
		return true;
	}

	private IEnumerator LoadCoroutine(string levelName)
	{
		// Names containing "level" stop the music, clear the retry flag and use the level screen.
		// Any other name picks one of the two screens at random, since Random.Range(0, 2) returns
		// 0 or 1.
		if (levelName.Contains("level"))
		{
			KingTongueMain.StopMusic();

			GameState.retry = false;

			yield return StartCoroutine(levelLoadingScreen.LoadCoroutine(levelName));
		}
		else
		{
			SingleLoadingScreen loadingScreen = Random.Range(0, 2) == 1 ? ktLoadingScreen : kbLoadingScreen;

			yield return StartCoroutine(loadingScreen.LoadCoroutine(levelName));
		}

		// Cleared only after the inner coroutine ends, so clicks during the whole transition are
		// refused.
		loading = false;
	}
}
