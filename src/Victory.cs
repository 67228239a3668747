/*
 * Shows the end-of-level results panel and animates it. Init (regular level) or InitInfinite
 * (endless mode) copies the results into fields, toggles which labels and containers are visible,
 * activates the panel and starts DisplayScoreCoroutine or DisplayInfiniteScoreCoroutine. Each
 * coroutine counts the score up while scrambling the time or wave digits, highlights beaten
 * records and ends with Haapi.Unpause. The regular one also flies earned medals into the counter
 * and presents rewards before re-enabling the buttons. The coroutines and OnDisable share three
 * FMOD loop instances, and Reset aborts everything and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Globalization;
using System.Text;

public class Victory : Resetable
{
	/// <summary>
	/// Shape of the crown blink, sampled by DoBlink over normalized time from 0 to 1.
	/// </summary>
	public AnimationCurve curve;

	/// <summary>
	/// Set in Awake, so other code reaches whichever panel awoke most recently.
	/// </summary>
	public static Victory instance;

	public Text levelText;
	public Text levelInfiniteText;
	public Text highscoreText;
	public Text bestTimeText;
	public Text highscoreInfiniteText;
	public Text highestWaveText;
	public Text scoreText;
	public Text timeOrWaveText;
	public Text timeOrWaveTitleText;
	public Image completedMedal;
	public Image scoreMedal;
	public Image timeMedal;
	public Text completedMedalText;
	public Text scoreMedalText;
	public Text timeMedalText;
	public Medal medalPrefab;
	public Image medalIcon;
	public Image giftSprite;
	public Image allMedalsSprite;
	public Text medalText;
	public Sprite medalSprite;
	public Button nextButton;
	public Button retryButton;
	public Button levelsButton;
	public Button gameCenterButton;
	public GlobalAlpha topCrowns;
	public GlobalAlpha bottomCrowns;
	public RectTransform rewardContainer;
	public RectTransform leftContainer;
	public RectTransform rightContainer;
	public RectTransform leftInfiniteContainer;
	public RectTransform rightInfiniteContainer;
	public Gift gift;

	int score;
	/// <summary>
	/// Elapsed time in whole seconds; it is formatted through GetString.
	/// </summary>
	int time;
	int wave;
	int bestTime;
	int highscore;
	int highestWave;

	/// <summary>
	/// SetMedalCount shows these as medalCount/medalCountUntilNextReward. AddMedal raises the
	/// first, and DisplayNextReward swaps the target for medalCountForNextReward once a reward has
	/// been presented.
	/// </summary>
	int medalCount;
	int medalCountUntilNextReward;
	int medalCountForNextReward;

	/// <summary>
	/// The got flags say a medal is held at all, and the justGot flags say this run earned it. Init
	/// draws a medal held before this run as filled, while one just earned stays empty until
	/// DisplayMedal animates it.
	/// </summary>
	bool gotTimeMedal;
	bool gotScoreMedal;
	bool justGotTimeMedal;
	bool justGotScoreMedal;
	bool justGotCompletedMedal;
	bool firstInfinite;
	/// <summary>
	/// A non-empty value makes Init lock the buttons and makes DisplayScoreCoroutine present the
	/// reward or world before unlocking them.
	/// </summary>
	string justGotReward;
	string justUnlockedNewWorld;
	bool infinite;

	/// <summary>
	/// Anchored positions of the retry and next buttons as laid out in the scene, captured in Awake
	/// before InitInfinite moves buttons into these slots.
	/// </summary>
	Vector3 retryPosition;
	Vector3 nextPosition;
	/// <summary>
	/// Looping sounds for the counting animations. When its animation ends, each is stopped with
	/// fade-out, released and nulled, and OnDisable does the same for any still set, so each is
	/// released at most once.
	/// </summary>
	FMOD.Studio.EventInstance sndScoreLp;
	FMOD.Studio.EventInstance sndTimeLp;
	FMOD.Studio.EventInstance sndRewardLp;

	/// <summary>
	/// Write-only switch: true disables every button and false re-enables them, with the
	/// leaderboard button also requiring an authenticated social user.
	/// </summary>
	bool preventInputs
	{
		set
		{
			levelsButton.interactable = !value;
			retryButton.interactable = !value;
			nextButton.interactable = !value;
			gameCenterButton.interactable = UnityEngine.Social.localUser.authenticated && !value;
		}
	}

	/// <summary>
	/// Registers the instance and hides the panel at once, so it only appears through Init or
	/// InitInfinite, which reactivate it.
	/// </summary>
	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);

		// The leaderboard button is wired only for the Game Center and Google Play Games
		// platforms; on any other social platform it is hidden.
		if(Social.Active is UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform || Social.Active is GooglePlayGames.PlayGamesPlatform)
		{
			gameCenterButton.onClick.AddListener(OnGameCenter);
			gameCenterButton.interactable = UnityEngine.Social.localUser.authenticated;
		}
		else
		{
			gameCenterButton.gameObject.SetActive(false);
		}

		// Captured here, before InitInfinite can overwrite these positions.
		retryPosition = retryButton.GetComponent<RectTransform>().anchoredPosition;
		nextPosition = nextButton.GetComponent<RectTransform>().anchoredPosition;

		levelsButton.onClick.AddListener(OnLevels);
		retryButton.onClick.AddListener(OnRetry);
		nextButton.onClick.AddListener(OnNext);
	}

	/// <summary>
	/// Ignores clicks while a scene is loading. If this run unlocked a world, the preferred player
	/// is set to the index of the last available world, e.g. 3 worlds give index 2. After the final
	/// level (TOTAL_LEVEL) it returns to level select; otherwise it loads the next scene by name,
	/// e.g. level 4 leads to "level5".
	/// </summary>
	private void OnNext()
	{
		if(LoadingScreen.instance.loading)
		{
			return;
		}

		FMODUtils.Play(Sounds.uiBtnValidation, false, nextButton.transform);
		if(!string.IsNullOrEmpty(justUnlockedNewWorld))
		{
			Save.instance.SetPreferredPlayer(Save.instance.GetAvailableWorldCount() - 1);
		}
		Ads.Trigger();
		if(GameState.instance.level == Save.TOTAL_LEVEL)
		{
			LoadingScreen.instance.Load("LevelSelect");
		}
		else
		{
			LoadingScreen.instance.Load("level" + (GameState.instance.level + 1));
		}
	}

	/// <summary>
	/// Passes the current infinite flag so the restart stays in the same mode that produced this
	/// panel.
	/// </summary>
	private void OnRetry()
	{
		if(LoadingScreen.instance.loading)
		{
			return;
		}

		FMODUtils.Play(Sounds.uiBtnRetry, false, retryButton.transform);
		GameState.instance.Restart(false, infinite, false);
	}

	private void OnLevels()
	{
		if(LoadingScreen.instance.loading)
		{
			return;
		}

		FMODUtils.Play(Sounds.uiBtnHome, false, levelsButton.transform);
		Ads.Trigger();
		LoadingScreen.instance.Load("LevelSelect");
	}

	/// <summary>
	/// Opens the all-time leaderboard for the current level, whose id is "score." plus the level
	/// number; on Android that name is first mapped through Leaderboards.GetByName.
	/// </summary>
	private void OnGameCenter()
	{
		FMODUtils.Play(Sounds.uiBtnGameCenter, false, gameCenterButton.transform);
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			GameCenterManager.ShowLeaderboard("score." + GameState.instance.level, GK_TimeSpan.ALL_TIME);
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(Leaderboards.GetByName("score." + GameState.instance.level), GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime, null);
		}
	}

	/// <summary>
	/// Prepares the panel for a finished regular level. When the completed medal was just earned,
	/// the previous highscore and best time lines are hidden and DisplayScoreCoroutine skips its
	/// record checks.
	/// </summary>
	public void Init(
		int score,
		int time,
		int highscore,
		int bestTime,
		int objectiveScore,
		int objectiveTime,
		int medalCount,
		int medalCountUntilNextReward,
		int medalCountForNextReward,
		bool gotTimeMedal,
		bool justGotTimeMedal,
		bool gotScoreMedal,
		bool justGotScoreMedal,
		bool justGotCompletedMedal,
		string justGotReward,
		string justUnlockedNewWorld)
	{
		infinite = false;
		this.score = score;
		this.time = time;
		this.highscore = highscore;
		this.bestTime = bestTime;
		this.gotTimeMedal = gotTimeMedal;
		this.gotScoreMedal = gotScoreMedal;
		this.justGotTimeMedal = justGotTimeMedal;
		this.justGotScoreMedal = justGotScoreMedal;
		this.justGotCompletedMedal = justGotCompletedMedal;
		this.justGotReward = justGotReward;
		this.justUnlockedNewWorld = justUnlockedNewWorld;
		this.medalCount = medalCount;
		this.medalCountUntilNextReward = medalCountUntilNextReward;
		this.medalCountForNextReward = medalCountForNextReward;

		// The buttons stay locked until DisplayScoreCoroutine has finished presenting the reward
		// or new world; a Reset also unlocks them.
		preventInputs = !string.IsNullOrEmpty(justGotReward) || !string.IsNullOrEmpty(justUnlockedNewWorld);

		if(gotTimeMedal && !justGotTimeMedal)
		{
			SetMedalSprite(timeMedal);
		}
		if(gotScoreMedal && !justGotScoreMedal)
		{
			SetMedalSprite(scoreMedal);
		}
		if(!justGotCompletedMedal)
		{
			SetMedalSprite(completedMedal);

			highscoreText.gameObject.SetActive(true);
			bestTimeText.gameObject.SetActive(true);
			DisplayBestTime(bestTime);
			DisplayHighscore(highscore);
		}
		else
		{
			highscoreText.gameObject.SetActive(false);
			bestTimeText.gameObject.SetActive(false);
		}
		highscoreInfiniteText.gameObject.SetActive(false);
		highestWaveText.gameObject.SetActive(false);

		leftContainer.gameObject.SetActive(true);
		rightContainer.gameObject.SetActive(true);
		leftInfiniteContainer.gameObject.SetActive(false);
		rightInfiniteContainer.gameObject.SetActive(false);

		levelText.text = GameState.instance.GetLevelName();
		levelText.gameObject.SetActive(true);
		levelInfiniteText.gameObject.SetActive(false);

		// The score and time medal texts show the objective values, the time one in the same MM:SS
		// form as the counted time.
		scoreMedalText.text = objectiveScore.ToString(CultureInfo.InvariantCulture);
		timeMedalText.text = GetString(objectiveTime);

		timeOrWaveTitleText.text = "Time :";

		// Draws the medal counter with its starting values before any medal is added.
		SetMedalCount();

		// Activated before StartCoroutine because Unity cannot start a coroutine on an inactive
		// GameObject.
		gameObject.SetActive(true);
		StartCoroutine(DisplayScoreCoroutine());
	}

	/// <summary>
	/// Prepares the panel for an endless run. On the first endless run the highscore and highest
	/// wave lines are hidden and the coroutine skips its record checks.
	/// </summary>
	public void InitInfinite(
		int score,
		int wave,
		int highscore,
		int highestWave,
		bool firstInfinite)
	{
		infinite = true;
		this.score = score;
		this.wave = wave;
		this.highscore = highscore;
		this.highestWave = highestWave;
		this.firstInfinite = firstInfinite;

		if(!firstInfinite)
		{
			highscoreInfiniteText.gameObject.SetActive(true);
			highestWaveText.gameObject.SetActive(true);
			DisplayHighscore(highscore);
			DisplayHighestWave(highestWave);
		}
		else
		{
			highscoreInfiniteText.gameObject.SetActive(false);
			highestWaveText.gameObject.SetActive(false);
		}

		// The next button is hidden in this mode, so levels takes retry's slot and retry takes
		// next's.
		levelsButton.GetComponent<RectTransform>().anchoredPosition = retryPosition;
		retryButton.GetComponent<RectTransform>().anchoredPosition = nextPosition;

		highscoreText.gameObject.SetActive(false);
		bestTimeText.gameObject.SetActive(false);
		nextButton.gameObject.SetActive(false);
		rewardContainer.gameObject.SetActive(false);
		leftContainer.gameObject.SetActive(false);
		rightContainer.gameObject.SetActive(false);
		leftInfiniteContainer.gameObject.SetActive(true);
		rightInfiniteContainer.gameObject.SetActive(true);

		levelText.gameObject.SetActive(false);
		levelInfiniteText.gameObject.SetActive(true);

		gameObject.SetActive(true);

		timeOrWaveTitleText.text = "Wave :";
		StartCoroutine(DisplayInfiniteScoreCoroutine());
	}

	/// <summary>
	/// Runs in 0.03-second steps. The score counts from 0 to its value while i runs to 1, but the
	/// wave is scaled by i/1.75, so when the score count ends the wave reads about 57% of its
	/// value, e.g. wave 20 shows 11. A new highscore inserts a 0.2 highlight during which the wave
	/// keeps rolling, and the last loop starts at 1 plus that amount so the wave still ends at
	/// 1.75.
	/// </summary>
	IEnumerator DisplayInfiniteScoreCoroutine()
	{
		FMODUtils.Play(Sounds.uiVictoryPannelClose, false);

		float highlightHighScoreDuration = 0;
		string expectedWave = wave.ToString(CultureInfo.InvariantCulture);

		sndScoreLp = FMODUtils.Play(Sounds.uiVictoryScore, false);

		for(float i = 0; i < 1f; i += 0.03f)
		{
			// A score of 0 would stay at 0 while counting, so random digits flicker instead.
			if(score == 0)
			{
				scoreText.text = Random.Range(0, 10).ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				scoreText.text = ((int)((i / 1f) * score)).ToString(CultureInfo.InvariantCulture);
			}
			// The counted wave never exceeds the target, so its text is never longer than
			// expected, which GetRandomString indexes by the current length.
			timeOrWaveText.text = GetRandomString(((int)((i / 1.75f) * wave)).ToString(CultureInfo.InvariantCulture), expectedWave);
			yield return new WaitForSeconds(0.03f);
		}

		scoreText.text = score.ToString(CultureInfo.InvariantCulture);
		// The in-game score, power, timer and pause displays are hidden once the score has
		// settled.
		Score.instance.gameObject.SetActive(false);
		PowerFeedback.instance.gameObject.SetActive(false);
		Timer.instance.gameObject.SetActive(false);
		Pause.instance.gameObject.SetActive(false);

		if(sndScoreLp != null)
		{
			sndScoreLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			sndScoreLp.release();
			sndScoreLp = null;
		}

		FMODUtils.Play(Sounds.uiVictoryScoreEnd, false);

		// Only a strictly higher score counts as a record, and never on the first endless run.
		if(!firstInfinite && score > highscore)
		{
			FMODUtils.Play(Sounds.uiVictoryNewRecord, false);

			DisplayHighscore(score);
			Bounce.Do(this, highscoreInfiniteText, 0.1f, 0.2f);
			Bounce.Do(this, scoreText, 0.1f, 0.2f);
			Flash.Do(this, highscoreInfiniteText, 0.2f);
			Flash.Do(this, scoreText, 0.2f);
			highlightHighScoreDuration = 0.2f;
			for(float i = 1f; i < 1f + highlightHighScoreDuration; i += 0.03f)
			{
				timeOrWaveText.text = GetRandomString(((int)((i / 1.75f) * wave)).ToString(CultureInfo.InvariantCulture), expectedWave);
				yield return new WaitForSeconds(0.03f);
			}
		}

		for(float i = 1f + highlightHighScoreDuration; i < 1.75f; i += 0.03f)
		{
			timeOrWaveText.text = GetRandomString(((int)((i / 1.75f) * wave)).ToString(CultureInfo.InvariantCulture), expectedWave);
			yield return new WaitForSeconds(0.03f);
		}

		// The scrambled text may still hold random digits, so the exact wave is written at the
		// end.
		timeOrWaveText.text = expectedWave;

		if(!firstInfinite && wave > highestWave)
		{
			FMODUtils.Play(Sounds.uiVictoryNewRecord, false);

			DisplayHighestWave(wave);
			Bounce.Do(this, highestWaveText, 0.1f, 0.2f);
			Bounce.Do(this, timeOrWaveText, 0.1f, 0.2f);
			Flash.Do(this, highestWaveText, 0.2f);
			Flash.Do(this, timeOrWaveText, 0.2f);
			yield return new WaitForSeconds(0.2f);
		}

		Haapi.Unpause();
	}

	/// <summary>
	/// Same count-up as the endless version, with time instead of wave and its own loop sound.
	/// After the record checks it waits, then animates the completed, score and time medals in that
	/// order if just earned, then the reward, then the new world. Only after that does it unlock
	/// the buttons and call Haapi.Unpause.
	/// </summary>
	IEnumerator DisplayScoreCoroutine()
	{
		FMODUtils.Play(Sounds.uiVictoryPannelClose, false);

		float highlightHighScoreDuration = 0;
		string expectedTime = GetString(time);

		sndScoreLp = FMODUtils.Play(Sounds.uiVictoryScore, false);
		sndTimeLp = FMODUtils.Play(Sounds.uiVictoryTime, false);

		for(float i = 0; i < 1f; i += 0.03f)
		{
			scoreText.text = ((int)((i / 1f) * score)).ToString(CultureInfo.InvariantCulture);
			timeOrWaveText.text = GetRandomString(GetString((int)((i / 1.75f) * time)), expectedTime);
			yield return new WaitForSeconds(0.03f);
		}

		scoreText.text = score.ToString(CultureInfo.InvariantCulture);
		Score.instance.gameObject.SetActive(false);
		PowerFeedback.instance.gameObject.SetActive(false);
		Timer.instance.gameObject.SetActive(false);
		Pause.instance.gameObject.SetActive(false);

		if(sndScoreLp != null)
		{
			sndScoreLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			sndScoreLp.release();
			sndScoreLp = null;
		}

		FMODUtils.Play(Sounds.uiVictoryScoreEnd, false);

		// Skipped when the completed medal was just earned, matching the hidden record lines in
		// Init.
		if(!justGotCompletedMedal && score > highscore)
		{
			FMODUtils.Play(Sounds.uiVictoryNewRecord, false);

			DisplayHighscore(score);
			Bounce.Do(this, highscoreText, 0.1f, 0.2f);
			Bounce.Do(this, scoreText, 0.1f, 0.2f);
			Flash.Do(this, highscoreText, 0.2f);
			Flash.Do(this, scoreText, 0.2f);
			highlightHighScoreDuration = 0.2f;
			for(float i = 1f; i < 1f + highlightHighScoreDuration; i += 0.03f)
			{
				timeOrWaveText.text = GetRandomString(GetString((int)((i / 1.75f) * time)), expectedTime);
				yield return new WaitForSeconds(0.03f);
			}
		}

		for(float i = 1f + highlightHighScoreDuration; i < 1.75f; i += 0.03f)
		{
			timeOrWaveText.text = GetRandomString(GetString((int)((i / 1.75f) * time)), expectedTime);
			yield return new WaitForSeconds(0.03f);
		}

		if(sndTimeLp != null)
		{
			sndTimeLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			sndTimeLp.release();
			sndTimeLp = null;
		}

		FMODUtils.Play(Sounds.uiVictoryTimeEnd, false);

		timeOrWaveText.text = expectedTime;

		// A lower time is the better one, so only a strictly smaller time is a new best.
		if(!justGotCompletedMedal && time < bestTime)
		{
			FMODUtils.Play(Sounds.uiVictoryNewRecord, false);

			DisplayBestTime(time);
			Bounce.Do(this, bestTimeText, 0.1f, 0.2f);
			Bounce.Do(this, timeOrWaveText, 0.1f, 0.2f);
			Flash.Do(this, bestTimeText, 0.2f);
			Flash.Do(this, timeOrWaveText, 0.2f);
			yield return new WaitForSeconds(0.2f);
		}

		yield return new WaitForSeconds(0.6f);
		if(justGotCompletedMedal)
		{
			yield return StartCoroutine(DisplayMedal(completedMedal, completedMedalText));
			AddMedal();
			yield return new WaitForSeconds(0.05f);
		}

		if(justGotScoreMedal)
		{
			// Factor 4 rather than 2 when this medal is the last one shown: the time medal was
			// held before this run, so no time medal animation follows.
			bool isLastMedal = gotTimeMedal && !justGotTimeMedal;
			yield return StartCoroutine(DisplayMedal(scoreMedal, scoreMedalText, isLastMedal ? 4f : 2f));
			AddMedal();
			yield return new WaitForSeconds(0.05f);
		}

		if(justGotTimeMedal)
		{
			// Shown after the score medal, so it gets factor 4 whenever the score medal is held at
			// all, earned now or before.
			bool isLastMedal = gotScoreMedal;
			yield return StartCoroutine(DisplayMedal(timeMedal, timeMedalText, isLastMedal ? 4f : 2f));
			AddMedal();
			yield return new WaitForSeconds(0.05f);
		}

		// The whole counter flickers for 1.5 seconds, about 20 toggles of 0.075, while the gift
		// bounces, and then the reward is shown.
		if(!string.IsNullOrEmpty(justGotReward))
		{
			gift.Bounce();
			yield return new WaitForSeconds(0.1f);

			bool alternate = true;
			for(float i = 0; i < 1.5f; i += 0.075f)
			{
				SetMedalCount(alternate ? 2 : 0);
				alternate = !alternate;
				yield return new WaitForSeconds(0.075f);
			}
			gift.Stop();

			// Restores the full counter text after the flicker left it in either state.
			SetMedalCount();

			// At the maximum medal total the all-medals image replaces the gift
			// and no next-reward target is counted down.
			allMedalsSprite.gameObject.SetActive(medalCount == Save.TOTAL_MEDAL);
			giftSprite.gameObject.SetActive(!(medalCount == Save.TOTAL_MEDAL));

			yield return StartCoroutine(NewReward.instance.Display(justGotReward, false));

			if(medalCount != Save.TOTAL_MEDAL)
			{
				yield return StartCoroutine(DisplayNextReward());
			}

			yield return new WaitForSeconds(0.05f);
		}

		if(!string.IsNullOrEmpty(justUnlockedNewWorld))
		{
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(NewReward.instance.Display(justUnlockedNewWorld, true));
			yield return new WaitForSeconds(0.05f);
		}

		// Reached only when no Reset interrupted the coroutine; Reset unlocks the buttons itself.
		preventInputs = false;
		Haapi.Unpause();
	}

	/// <summary>
	/// Flickers only the target after the slash for about a second, then replaces it with
	/// medalCountForNextReward, e.g. 10/10 becomes 10/15 when the next reward needs 15.
	/// </summary>
	private IEnumerator DisplayNextReward()
	{
		sndRewardLp = FMODUtils.Play(Sounds.uiVictoryReward, false);

		bool alternate = true;
		for(float i = 0; i < 1f; i += 0.075f)
		{
			SetMedalCount(alternate ? 1 : 0);
			alternate = !alternate;
			yield return new WaitForSeconds(0.075f);
		}

		medalCountUntilNextReward = medalCountForNextReward;
		SetMedalCount();

		if(sndRewardLp != null)
		{
			sndRewardLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			sndRewardLp.release();
			sndRewardLp = null;
		}

		FMODUtils.Play(Sounds.uiVictoryRewardEnd, false);
	}

	/// <summary>
	/// Fills the slot sprite at once and bounces its label and image with the factor applied to the
	/// first Bounce value (factor 4 gives 0.4 and 0.7). It blinks the crowns, spawns a Medal at the
	/// slot and waits for its Execute toward medalIcon; the caller bumps the counter afterward.
	/// </summary>
	private IEnumerator DisplayMedal(Image source, Text text, float factor = 1)
	{
		FMODUtils.Play(Sounds.uiVictoryCrownNew, false, "crown", factor);

		Bounce.Do(this, text, 0.1f * factor, 0.3f);
		Bounce.Do(this, source, 0.175f * factor, 0.3f);
		Flash.Do(this, text, 0.3f);
		Blink();
		SetMedalSprite(source);

		// Created at the slot's world position, reparented under the panel and made last sibling
		// so it draws above the other panel elements.
		Medal medal = Instantiate(medalPrefab, source.transform.position, Quaternion.identity) as Medal;
		medal.GetComponent<RectTransform>().SetParent(transform);
		medal.transform.SetAsLastSibling();
		yield return StartCoroutine(medal.Execute(medalIcon.transform));
	}

	/// <summary>
	/// Called after each medal has landed on the icon, so the count changes only on arrival.
	/// </summary>
	private void AddMedal()
	{
		FMODUtils.Play(Sounds.uiVictoryCrownAdd, false);

		Bounce.Do(this, medalIcon, 0.1f, 0.2f);
		Bounce.Do(this, medalText, 0.1f, 0.2f);
		Bounce.Do(this, giftSprite, 0.1f, 0.2f);
		medalCount++;
		SetMedalCount();
	}

	/// <summary>
	/// Turns an empty medal slot into a filled one by swapping its sprite, resetting its tint to
	/// white and enabling its Shadow.
	/// </summary>
	private void SetMedalSprite(Image emptyMedal)
	{
		emptyMedal.sprite = medalSprite;
		emptyMedal.color = Color.white;
		emptyMedal.GetComponent<Shadow>().enabled = true;
	}

	/// <summary>
	/// blink 1 hides the target after the slash and blink 2 hides the whole text, both with a fully
	/// transparent color tag rather than by removing characters, so the visible part keeps its
	/// position; any other value shows everything.
	/// </summary>
	private void SetMedalCount(int blink = 0)
	{
		if(blink == 1)
		{
			medalText.text = medalCount + "/<color=#00000000>" + medalCountUntilNextReward + "</color>";
		}
		else if(blink == 2)
		{
			medalText.text = "<color=#00000000>" + medalCount + "/" + medalCountUntilNextReward + "</color>";
		}
		else
		{
			medalText.text = medalCount + "/" + medalCountUntilNextReward;
		}
	}

    /// <summary>
    /// Formats seconds as MM:SS; for example 125 gives 2 minutes and a remainder of 5, so "02:05".
    /// Minutes of 100 or more widen the text beyond two digits.
    /// </summary>
    public static string GetString(int seconds)
    {
		var minutesDisplay        = (int) (seconds / 60.0f);
        var secondsDisplay        = (int) Mathf.Ceil(seconds % 60.0f);
		if(secondsDisplay == 60)
		{
			secondsDisplay = 0;
			minutesDisplay++;
		}
		return minutesDisplay.ToString("00") + ":" + secondsDisplay.ToString("00");
    }

	/// <summary>
	/// Keeps each character that already matches the target and replaces the rest with a random
	/// digit, so the colon in MM:SS stays put. For example, "01:07" against "01:30" keeps "01:" and
	/// randomizes the last two. It reads expected at every index of current, so expected must be at
	/// least as long.
	/// </summary>
	static string GetRandomString(string current, string expected)
	{
		StringBuilder strBuilder = new StringBuilder();

		for(int i = 0; i < current.Length; i++)
		{
			strBuilder.Append(expected[i] == current[i] ? current[i] : Random.Range(0, 10).ToString(CultureInfo.InvariantCulture)[0]);
		}

		return strBuilder.ToString();
	}

	void DisplayHighestWave(int wave)
	{
		highestWaveText.text = string.Format("Highest Wave : {0}", wave);
	}

	void DisplayBestTime(int bestTime)
	{
		bestTimeText.text = string.Format("Best Time : {0}", GetString(bestTime));
	}

	/// <summary>
	/// Chooses the label by the infinite flag, which Init and InitInfinite set before calling this.
	/// </summary>
	void DisplayHighscore(int highscore)
	{
		if(infinite)
		{
			highscoreInfiniteText.text = string.Format("Highscore : {0}", highscore);
		}
		else
		{
			highscoreText.text = string.Format("Highscore : {0}", highscore);
		}
	}

	/// <summary>
	/// Blinks the top and bottom crowns together and returns only the bottom coroutine.
	/// </summary>
	Coroutine Blink(float intensity = 0.6f, float duration = 0.3f)
	{
		Blink(topCrowns, intensity, duration);
		return Blink(bottomCrowns, intensity, duration);
	}

	/// <summary>
	/// The coroutine runs on the GlobalAlpha, so this panel's StopAllCoroutines in Reset does not
	/// stop it.
	/// </summary>
	Coroutine Blink(GlobalAlpha globalAlpha, float intensity, float duration)
	{
		return globalAlpha.StartCoroutine(DoBlink(globalAlpha, intensity, duration));
	}

	/// <summary>
	/// Each frame adds curve(elapsed/duration) times intensity to the alpha read at the start, e.g.
	/// a base of 0.2 and a curve value of 1 with intensity 0.6 give 0.8. It then restores that
	/// base. The do-while applies at least one frame.
	/// </summary>
	IEnumerator DoBlink(GlobalAlpha globalAlpha, float intensity, float duration)
	{
		float currentAlpha = globalAlpha.alpha;
		float current = 0;

		do
		{
			globalAlpha.Apply(currentAlpha + (curve.Evaluate(current / duration) * intensity));
			current += Time.deltaTime;
			yield return null;
		}
		while(current < duration);

		globalAlpha.Apply(currentAlpha);
	}

	private void Complete()
	{
		GameState.CleanUp();
	}

    /// <summary>
    /// Runs when the panel is hidden, including by Reset, and stops any loop sound whose animation
    /// was cut short.
    /// </summary>
    void OnDisable()
    {
		if(sndRewardLp != null)
		{
			sndRewardLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			sndRewardLp.release();
			sndRewardLp = null;
		}

		if(sndTimeLp != null)
		{
			sndTimeLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			sndTimeLp.release();
			sndTimeLp = null;
		}

		if(sndScoreLp != null)
		{
			sndScoreLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			sndScoreLp.release();
			sndScoreLp = null;
		}
    }

	/// <summary>
	/// Unlocks the buttons, resets any flying Medal children, stops the running animation so its
	/// remaining steps, Haapi.Unpause included, never run, and hides the panel, which triggers
	/// OnDisable.
	/// </summary>
	public override void Reset()
	{
		preventInputs = false;
		Medal[] medals = GetComponentsInChildren<Medal>();
		foreach(var medal in medals)
		{
			medal.Reset();
		}
		StopAllCoroutines();
		gameObject.SetActive(false);
	}
}
