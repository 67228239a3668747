/*
 * Runs a scene change as a coroutine: it shows the panel, waits for Complete, saves event data,
 * loads the level, unloads unused assets and shows ads, then hides the panel and waits for
 * Complete again.
 */
using UnityEngine;
using System.Collections;

public class SingleLoadingScreen : MonoBehaviour
{
	Animator animator;
	bool running;

	void Awake()
	{
		animator = GetComponent<Animator>();
		gameObject.SetActive(false);
	}

	public IEnumerator LoadCoroutine(string levelName)
	{
		gameObject.SetActive(true);
		// Only Complete clears running, so the coroutine holds here until it is called.
		running = true;
		animator.SetTrigger("Display");

		while (running) yield return null;

		// Save haapi event data
		Haapi.LazySerialize();

		yield return Application.LoadLevelAsync(levelName);
		yield return Resources.UnloadUnusedAssets();
        
        // Video ads
		yield return StartCoroutine(Ads.Show());

		running = true;
		animator.SetTrigger("Hide");

		while (running) yield return null;
		gameObject.SetActive(false);
	}

	void Complete()
	{
		running = false;
	}

	void PlayLoadingPannelKings()
	{
		FMODUtils.Play(Sounds.uiPannelKings);
	}

	void PlayLoadingPannelClose()
	{
		FMODUtils.Play(Sounds.uiPannelClose);
	}

	void PlayLoadingPannelOpen()
	{
		FMODUtils.Play(Sounds.uiPannelOpen);
	}
}
