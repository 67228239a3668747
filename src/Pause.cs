/*
 * Runs the in-game pause menu. Two independent flags request a pause: visualPause is flipped by
 * the pause and back buttons and Escape through Toggle, and silencePause is flipped by
 * ToggleSilent with no menu animation. UpdatePause keeps the game paused while either flag is set.
 * Pausing stores the time scale and player interactivity, zeroes KingTongueMain.timeScale and
 * starts the pause mix snapshot, and unpausing writes them back and stops the snapshot. The level
 * name and medal objectives are filled on the first Toggle and again on Reset.
 */
using UnityEngine;
using System.Globalization;
using UnityEngine.UI;
using FMOD.Studio;

public class Pause : Resetable
{
	public static Pause instance { get; private set; }
	public bool paused { get; private set; }

	// set in editor
	public Button pauseButton;
	public Button backButton;
	public Button retryButton;
	public Button levelsButton;
	public Button gameCenterButton;
	public Text levelNameText;
	public Text levelNameText2;
	public GameObject objectives;
	public Text scoreText;
	public Text timeText;
	public Image scoreMedal;
	public Image timeMedal;

	bool silencePause = false;
	bool visualPause = false;
	float currentTimeScale;
	bool currentPlayerInteractivity;
	Animator animator;

	EventInstance mixPause;

	bool initialized = false;

	void Awake()
	{
		instance = this;
		animator = GetComponent<Animator>();

		// Apply mix for pause
		if (SoundManager.instance.pauseMixSnapshot != null)
		{
			mixPause = FMOD_StudioSystem.instance.GetEvent(SoundManager.instance.pauseMixSnapshot);
		}

		// The leaderboard button is kept only on Game Center or Google Play Games, and its
		// interactable state reflects authentication as it stood in Awake.
		if (Social.Active is UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform || Social.Active is GooglePlayGames.PlayGamesPlatform)
		{
			gameCenterButton.interactable = Social.localUser.authenticated;
			gameCenterButton.onClick.AddListener(OnGameCenter);
		}
		else
		{
			gameCenterButton.gameObject.SetActive(false);
		}

		levelsButton.onClick.AddListener(OnLevels);
		retryButton.onClick.AddListener(OnRetry);
		pauseButton.onClick.AddListener(OnPause);
		backButton.onClick.AddListener(OnBack);

		gameObject.SetActive(false);
	}

	public void Init()
	{
		gameObject.SetActive(true);
	}

	void OnPause()
	{
		FMODUtils.Play(Sounds.uiPlaceHolder, false, backButton.transform);

		Toggle();
	}

	void OnBack()
	{
		FMODUtils.Play(Sounds.uiBtnHome, false, backButton.transform);
		
		Toggle();
	}

	void OnRetry()
	{
		// Ignored while a scene load is in progress, as OnLevels is.
		if (LoadingScreen.instance.loading) return;

		FMODUtils.Play(Sounds.uiBtnRetry, false, retryButton.transform);

		GameState.instance.Restart(false, true);
	}

	void OnLevels()
	{
		if (LoadingScreen.instance.loading) return;

		FMODUtils.Play(Sounds.uiBtnLevel, false, levelsButton.transform);

		Ads.Trigger();

		LoadingScreen.instance.Load("LevelSelect");
	}

	void OnGameCenter()
	{
		FMODUtils.Play(Sounds.uiBtnGameCenter, false, gameCenterButton.transform);

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// Leaderboards are keyed by "score." plus the current level, so level 3 gives
			// "score.3".
			GameCenterManager.ShowLeaderboard("score." + GameState.instance.level, GK_TimeSpan.ALL_TIME);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(Leaderboards.GetByName("score." + GameState.instance.level),
				GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime,
				null);
		}
	}

	void Update()
	{
		// Escape toggles the visible pause, just as the pause and back buttons do.
		if (Input.GetKeyDown(KeyCode.Escape)) Toggle();
	}

	public void ToggleSilent()
	{
		silencePause = !silencePause;

		UpdatePause();
	}

	void Toggle()
	{
		// Texts are first filled here, on the first toggle, rather than in Awake.
		if (!initialized)
		{
			initialized = true;
			UpdateTexts();
		}

		animator.SetTrigger("Pause");
		visualPause = !visualPause;

		FMODUtils.Play(visualPause ? Sounds.uiPause : Sounds.uiUnpause);

		UpdatePause();
	}

	void UpdatePause()
	{
		bool shouldBePaused = silencePause || visualPause;

		// Returning when nothing changes keeps the stored time scale and interactivity from being
		// overwritten with paused values. For example, a silent pause followed by a visual pause
		// returns here on the second call, so the game resumes only when both flags are clear, and
		// it restores the values from before the first pause.
		if (paused == shouldBePaused) return;

		paused = shouldBePaused;

		if (paused)
		{
			// Time.timeScale is read here and written back into KingTongueMain.timeScale on
			// unpause.
			currentTimeScale = Time.timeScale;
			KingTongueMain.timeScale = 0;
			currentPlayerInteractivity = Player.instance.GetInteractivity();
			Player.instance.UpdateInteractivity(false);

			if (mixPause != null)
			{
				mixPause.start();
			}
		}
		else
		{
			KingTongueMain.timeScale = currentTimeScale;
			Player.instance.UpdateInteractivity(currentPlayerInteractivity);

			if (mixPause != null)
			{
				mixPause.stop(STOP_MODE.ALLOWFADEOUT);
			}
		}
	}

	void OnDestroy()
	{
		if (mixPause != null)
		{
			mixPause.stop(STOP_MODE.ALLOWFADEOUT);
			mixPause.release();
			mixPause = null;
		}

		// Resets the game time scale when the menu is destroyed, including while it is paused.
		KingTongueMain.ResetTimeScale();
	}

	void UpdateTexts()
	{
		levelNameText.text = GameState.instance.GetLevelName();
		levelNameText2.text = GameState.instance.GetLevelName();

		LevelData data = Save.instance.GetLevel(GameState.instance.level);
		// With a saved record for the level, the objectives panel showing score and time targets
		// and earned medals replaces the plain name text; without one, only the name is shown.
		if (data != null)
		{
			levelNameText.gameObject.SetActive(false);
			objectives.SetActive(true);
			scoreText.text = GameState.instance.scoreMedal.ToString(CultureInfo.InvariantCulture);
			timeText.text = Victory.GetString(GameState.instance.timeMedal);
			scoreMedal.gameObject.SetActive(data.hasScoreMedal);
			timeMedal.gameObject.SetActive(data.hasTimeMedal);
		}
		else
		{
			levelNameText.gameObject.SetActive(true);
			objectives.SetActive(false);
		}
	}

	public override void Reset()
	{
		UpdateTexts();
		paused = false;
		silencePause = false;
		visualPause = false;
		gameObject.SetActive(false);

		if (mixPause != null)
		{
			mixPause.stop(STOP_MODE.ALLOWFADEOUT);
		}
	}
}
