/*
 * Runs one level session as a lazily created singleton: it spawns waves of mobs through portals,
 * tracks combo and score, detects when a wave or the level ends, and drives the win, fail,
 * endless-result and restart flows. Init stores the level data and calls Start, which resets
 * counters and music and launches StartGame; StartGame ends by calling Next to spawn the first
 * wave. Each kill goes through Collect, which updates the combo and score and, once currentMobs is
 * empty, either starts LevelComplete or starts NextWave, which calls Next again. GameOver leads to
 * LevelFailed (which restarts) or LevelInfiniteComplete. Because GameState is not a MonoBehaviour,
 * its coroutines run on Camera2D's component, and Restart runs on Level's.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using UnityEngine;
using Object = UnityEngine.Object;

public class GameState
{
    /// <summary>
    /// Seconds allowed between kills before Collect closes the running combo. NextWave also
    /// restarts this clock, so the pause between waves does not break a combo.
    /// </summary>
    public const float COMBO_TIMER = 7.5f;
    /// <summary>
    /// Per-portal stagger used by Spawn when a wave is not synchronous: the third portal used in a
    /// wave waits 2 × 0.1 = 0.2 s.
    /// </summary>
    private const float SPAWN_DELAY = 0.1f;
    /// <summary>
    /// Cap on combo. Both the score multiplier and the music "state" parameter scale against it.
    /// </summary>
    public const int COMBO_MAX = 15;

    /// <summary>
    /// Mobs of the current wave. SpawnCoroutine adds each mob before it appears, and Collect
    /// removes it. An empty list means the wave is cleared. Start replaces the list on every run.
    /// </summary>
    public IList<Mob> currentMobs { get; private set; }
    public IList<Fire> currentFires { get; private set; }

    /// <summary>
    /// Save.INFINITE_LEVEL_ID selects endless mode, and 1 selects the tutorial (see Init).
    /// </summary>
    public int level { get; private set; }

    /// <summary>
    /// Score medal is earned when totalScore is at least this value. The time medal below is earned
    /// when levelTime is at most its value.
    /// </summary>
    public int scoreMedal { get; private set; }
    public int timeMedal { get; private set; }

    public bool tuto { get; private set; }

    public bool levelComplete
    {
        get
        {
            // Only possible outside endless mode, once currentWave has counted every wave and no
            // mob is left.
            return !infiniteMode && currentWave == waves.Count &&
                   currentMobs.Count == 0;
        }
    }

    // singleton

    private static GameState _instance;

    public static GameState instance
    {
        get
        {
            // Built on first access. Destroy clears it, so the next access yields a fresh object
            // whose lists are null until Init runs.
            return _instance ?? (_instance = new GameState());
        }
    }

    private GameState()
    {
    }

    // others

    public static bool retry;

    private MobScore mobScore;

    private IList<MobPortal> mobPortals;

    private IList<WaveData> waves;

    private IList<InfiniteWarning> warnings;

    private IList<InfiniteSpike> spikes;

    /// <summary>
    /// Index into waves of the last endless-mode wave, used by Next to avoid an immediate repeat.
    /// -1 means none has been picked since Start.
    /// </summary>
    private int lastIndex = -1;

    /// <summary>
    /// Points of the running combo only. CompleteCombo moves them into totalScore.
    /// </summary>
    private int currentScore;

    private int totalScore;

    /// <summary>
    /// Time.time of the last kill or the last wave start, compared against COMBO_TIMER.
    /// </summary>
    private float lastCombo;

    /// <summary>
    /// Longest streak of this run, reported to KPI. Streak resets with every combo, so this is the
    /// longest single combo.
    /// </summary>
    private int maxStreak;

    private int streak;

    /// <summary>
    /// Kills in the current combo, capped at COMBO_MAX. It multiplies each kill's score.
    /// </summary>
    public int combo;

    private int player;

    /// <summary>
    /// Time.time at which combo reached COMBO_MAX, used to report how long the maximum was held.
    /// </summary>
    private float maxComboTime;

    private bool infiniteMode;

    private Sounds music;

    private Vector3 startPosition;

    /// <summary>
    /// Number of waves cleared in this run. Outside endless mode it also indexes waves.
    /// </summary>
    private int currentWave;

    private EventInstance musicLevel;

    /// <summary>
    /// The music's "state" parameter: set to 0 on reset and raised from 0 to 10 as the combo grows.
    /// </summary>
    private ParameterInstance musicLevelState;

    private bool tutoDisplay
    {
        get
        {
            // True only during tutorial steps below 3. It hides score feedback and stops Collect
            // from starting the next wave itself.
            return tuto && Tutorial.instance.state < 3;
        }
    }

    /// <summary>
    /// Has no effect while the player is invincible. Otherwise it clears the mob list and banks the
    /// running combo so totalScore is final, then starts the matching result coroutine.
    /// </summary>
    public void GameOver(int killerType)
    {
        if (Player.instance.isInvincible)
        {
            return;
        }

        SoundManager.instance.SetUiMix(true);
        SoundManager.instance.SetLastPunchMix(true);
        Timer.instance.StopTimer();
        Player.instance.Kill();
        currentMobs.Clear();
        CompleteCombo(SPAWN_DELAY);
        Ads.IncrementDisplay();
        Ads.Trigger();
        StartCoroutine(infiniteMode ? LevelInfiniteComplete(killerType) : LevelFailed(killerType));
    }

    /// <summary>
    /// The wave is reported as currentWave + 1, which is the 1-based wave the player died in.
    /// Previous bests are read before SaveInfiniteResult writes the new result, so Victory can
    /// compare against them; they are zero when endless mode was never played.
    /// </summary>
    private IEnumerator LevelInfiniteComplete(int killerType)
    {
        Everyplay.SetMetadata("score", totalScore);
        var playerPosition = Player.instance.transform.position;
        var levelTime = Timer.instance.levelTime;
        var wave = currentWave + 1;
        KPI.InfiniteMode(level, player, wave, killerType, (int) playerPosition.x, (int) playerPosition.y, totalScore,
            levelTime, maxStreak);
        FMODUtils.Play(Sounds.musicJingleGameOver);
        var neverPlayed = !Save.instance.HasPlayedInfiniteLevel();
        var highscore = neverPlayed ? 0 : Save.instance.GetInfiniteHighscore();
        var highestWave = neverPlayed ? 0 : Save.instance.GetInfiniteHighestWave();
        Save.instance.SaveInfiniteResult(totalScore, wave);
        yield return new WaitForSeconds(1);
        EveryplayButton.instance.CompleteRecord();
        Victory.instance.InitInfinite(totalScore, wave, highscore, highestWave, neverPlayed);
    }

    private IEnumerator LevelFailed(int killerType)
    {
        var playerPosition = Player.instance.transform.position;
        KPI.LevelFail(level, player, currentWave, killerType, (int) playerPosition.x, (int) playerPosition.y, maxStreak);
        FMODUtils.Play(Sounds.musicJingleGameOver);
        var duration = 4f;
        // Waits up to 4 s of unpaused, unscaled time. A click skips the wait only once less than
        // 1.8 s remain, that is, after 2.2 s have passed.
        while (duration > 0 && (!Input.GetMouseButtonDown(0) || !(duration < 1.8f)))
        {
            yield return null;
            if (!Pause.instance.paused)
            {
                duration -= Time.unscaledDeltaTime;
            }
        }
        // Retry with a flash and an ad, keeping the tutorial flag so a failed tutorial restarts in
        // tutorial mode.
        Restart(true, true, tuto);
    }

    /// <summary>
    /// Medal logic: the stored record is read before SaveResult overwrites it. medalWon counts
    /// first completion, first score medal and first time medal. For example, replaying a level
    /// that is already completed and already has the score medal, and finishing under timeMedal,
    /// gives medalWon = 1.
    /// </summary>
    private IEnumerator LevelComplete()
    {
        Ads.IncrementDisplay();
        Ads.Trigger();
        Everyplay.SetMetadata("score", totalScore);
        Timer.instance.StopTimer();
        CompleteCombo(0.75f);
        var levelTime = Timer.instance.levelTime;
        var medalCount = Save.instance.GetMedalCount();
        var gotScoreMedal = totalScore >= scoreMedal;
        var gotTimeMedal = levelTime <= timeMedal;
        var justCompletedLevel = !Save.instance.HasCompletedLevel(level);
        var lvl = justCompletedLevel ? null : Save.instance.GetLevel(level);
        var highscore = justCompletedLevel ? 0 : lvl.highScore;
        var bestTime = justCompletedLevel ? 0 : lvl.bestTime;
        var justGotScoreMedal = (justCompletedLevel || !lvl.hasScoreMedal) && gotScoreMedal;
        var justGotTimeMedal = (justCompletedLevel || !lvl.hasTimeMedal) && gotTimeMedal;
        var medalWon = 0;
        if (justCompletedLevel)
        {
            medalWon++;
        }
        if (justGotScoreMedal)
        {
            medalWon++;
        }
        if (justGotTimeMedal)
        {
            medalWon++;
        }
        var newMedalCount = medalCount + medalWon;
        var medalCountUntilNextReward = Save.instance.GetNextRewardMedalCount();
        // Example: 8 medals, next threshold 9, 2 medals won gives 10 ≥ 9, so a reward unlocks.
        // Winning no medal never unlocks one.
        var justUnlockedReward = medalWon > 0 && newMedalCount >= medalCountUntilNextReward;
        var newReward = justUnlockedReward ? Save.GetExtraIllustrationPath(medalCountUntilNextReward) : null;
        // A new world opens the first time a level that is a multiple of LEVEL_COUNT_PER_WORLD is
        // completed. The world index is level / LEVEL_COUNT_PER_WORLD.
        var justUnlockedNewWorld = justCompletedLevel && level % Save.LEVEL_COUNT_PER_WORLD == 0;
        if (justUnlockedReward)
        {
            KPI.AttitudeUnlock(newMedalCount / Save.MEDAL_COUNT_FOR_REWARD);
        }
        var newKtpath = justUnlockedNewWorld ? Save.GetNewPlayerIllustrationPath(level / Save.LEVEL_COUNT_PER_WORLD) : null;
        if (justUnlockedNewWorld)
        {
            Levels.startOnWorld = 0;
            var newKt = level / Save.LEVEL_COUNT_PER_WORLD;
            if (newKt < Save.AVAILABLE_KT)
            {
                KPI.CharacterUnlock(newKt);
            }
        }
        KPI.LevelWin(level, player, totalScore, levelTime, gotTimeMedal, gotScoreMedal, maxStreak);
        Save.instance.SaveResult(level, totalScore, levelTime, gotScoreMedal, gotTimeMedal);
        // On a first completion lvl is still null here. It is read after SaveResult so the medal
        // flags passed to Victory reflect the saved result.
        if (lvl == null)
        {
            lvl = Save.instance.GetLevel(level);
        }
        // When a reward was just unlocked, the save is asked again after saving so Victory gets
        // the following threshold.
        var medalCountForNextReward = justUnlockedReward ? Save.instance.GetNextRewardMedalCount() : medalCountUntilNextReward;
        if (level == 30 && !Player.instance.powerUsed)
        {
            Achievments.Add(Achievments.powerIsForNoobs);
        }
        // The win jingle and burst wait until the player's punch has finished.
        while (Player.instance.punching)
        {
            yield return null;
        }
        FMODUtils.Play(Sounds.musicJingleWin);
        SoundManager.instance.SetUiMix(true);
        Finish.instance.Burst();
        yield return new WaitForSeconds(3);
        EveryplayButton.instance.CompleteRecord();
        Victory.instance.Init(totalScore, levelTime, highscore, bestTime, scoreMedal, timeMedal, medalCount,
            medalCountUntilNextReward, medalCountForNextReward, lvl.hasTimeMedal, justGotTimeMedal,
            lvl.hasScoreMedal, justGotScoreMedal, justCompletedLevel, newReward, newKtpath);
    }

    /// <summary>
    /// Banks currentScore into totalScore and reports a maxed combo. It then resets combo and
    /// streak, plays the score UI completion after the given delay unless the tutorial hides it,
    /// and sets the music parameter back to 0.
    /// </summary>
    private void CompleteCombo(float delay)
    {
        totalScore += currentScore;
        currentScore = 0;
        if (combo == COMBO_MAX)
        {
            KPI.ComboMaxWasReached(player, COMBO_MAX, (int) (Time.time - maxComboTime), level);
        }
        streak = 0;
        combo = 0;
        if (!tutoDisplay)
        {
            Score.instance.ComboComplete(delay);
        }
        ResetStreakParameter();
    }

    public void Restart(bool flash, bool ad, bool tutoMode = false)
    {
        // Unlike the other coroutines, this one is hosted on Level.instance.
        Level.instance.StartCoroutine(DoRestart(flash, ad, tutoMode));
    }

    /// <summary>
    /// Hosts the routine on Camera2D's MonoBehaviour, so it runs only while that component can run
    /// coroutines.
    /// </summary>
    private static Coroutine StartCoroutine(IEnumerator routine)
    {
        return Camera2D.instance.StartCoroutine(routine);
    }

    /// <summary>
    /// Without a flash, the ad plays first. With a flash, the retry screen shows for 0.2 s; if an
    /// ad follows, the retry animator is frozen until the ad, shown after cleanup, ends. Setting
    /// retry makes Start keep the current music and makes StartGame skip the camera intro.
    /// </summary>
    private IEnumerator DoRestart(bool flash, bool ad, bool tutoMode)
    {
        if (ad && !flash)
        {
            yield return StartCoroutine(Ads.Show());
        }
        var oldSpeed = Retry.instance.animator.speed;
        if (flash)
        {
            Retry.instance.Display();
            yield return new WaitForSeconds(0.2f);
        }
        if (flash && ad)
        {
            Retry.instance.animator.speed = 0;
        }
        retry = true;
        ResetStreakParameter();
        Speedlines.instance.gameObject.SetActive(false);
        ScreenFlash.instance.gameObject.SetActive(false);
        Score.instance.Reset();
        Timer.instance.Reset();
        MobsLeft.instance.Reset();
        Pause.instance.Reset();
        PowerFeedback.instance.Reset();
        CurrentWave.instance.gameObject.SetActive(false);
        NewReward.instance.gameObject.SetActive(false);
        Victory.instance.Reset();
        // Tutorial mode resets tutorial progress. Otherwise the tutorial's own Reset runs, and
        // only when a Tutorial instance exists.
        if (tutoMode)
        {
            Tutorial.instance.ResetTuto();
        }
        else if (Tutorial.instance != null)
        {
            Tutorial.instance.Reset();
        }
        CleanUp();
        if (flash && ad)
        {
            yield return StartCoroutine(Ads.Show());
            Retry.instance.animator.speed = oldSpeed;
        }
        Camera2D.instance.Reset();
        Player.instance.Reset();
        Start();
    }

    /// <summary>
    /// Freezes the camera and the player (kinematic body, shooting stopped) and then resets every
    /// Resetable under Level. The true argument includes inactive children.
    /// </summary>
    public static void CleanUp()
    {
        Finish.instance.Stop(true);
        Camera2D.instance.cam.enabled = false;
        Camera2D.instance.enabled = false;
        Player.instance.enabled = false;
        Player.instance.r2D.isKinematic = true;
        Player.instance.shoot.Stop(false);
        var resets = Level.instance.GetComponentsInChildren<Resetable>(true);
        foreach (var reset in resets)
        {
            reset.Reset();
        }
    }

    public void ResetStreakParameter()
    {
        if (musicLevelState != null)
        {
            musicLevelState.setValue(0);
        }
    }

    public bool LastOne()
    {
        // Counts the mob being hit as still present, because Collect removes it only afterwards.
        return currentMobs.Count == 1;
    }

    /// <summary>
    /// Ignored once the player is dead. If more than COMBO_TIMER seconds have passed since the last
    /// kill, the old combo is banked first, so this kill starts a new combo at 1.
    /// </summary>
    public void Collect(Mob mob, Mob.DestroyedBy destroyedBy)
    {
        if (Player.instance.IsDead())
        {
            return;
        }

        var time = Time.time;
        if (time - lastCombo > COMBO_TIMER)
        {
            CompleteCombo(0);
        }

        if (combo == COMBO_MAX - 1)
        {
            maxComboTime = time;
        }
        streak++;
        combo = Mathf.Min(combo + 1, COMBO_MAX);
        maxStreak = Mathf.Max(maxStreak, streak);
        lastCombo = time;

        if (musicLevelState != null)
        {
            // Example: combo 3 gives 3 / 15 × 10 = 2.
            musicLevelState.setValue((float) combo / COMBO_MAX * 10);
        }

        currentMobs.Remove(mob);

        // Kill causes not listed keep multiplier 1 and style 1.
        float multiplier = 1;
        var scoreStyle = 1;
        switch (destroyedBy)
        {
            case Mob.DestroyedBy.HIT_WALL_WHILE_PROJECTILE:
            case Mob.DestroyedBy.HIT_MOB_WHILE_PROJECTILE:
                multiplier = 1.5f;
                scoreStyle = 2;
                break;
            case Mob.DestroyedBy.EXPLODED_BY_MOB:
                multiplier = 2f;
                scoreStyle = 3;
                break;
            case Mob.DestroyedBy.SELF_KILLED_ON_WALL:
            case Mob.DestroyedBy.SELF_KILLED_ON_MOB:
            case Mob.DestroyedBy.SELF_KILLED_ON_KT:
                multiplier = 0.5f;
                scoreStyle = 0;
                break;
        }

        // Example: bananaCount 4, combo 3, projectile hit 1.5 gives floor(18) = 18 points.
        var score = Mathf.FloorToInt(mob.bananaCount * combo * multiplier);
        currentScore += score;
        if (!tutoDisplay)
        {
            Score.instance.SetCurrent(currentScore, combo);
            var mobScore = (MobScore) Object.Instantiate(this.mobScore, mob.transform.position, Quaternion.identity);
            // The popup scales from 1 up to 1.5 as combo reaches COMBO_MAX, so combo 15 gives 1.5.
            mobScore.Init(score, 1f + combo / (float)COMBO_MAX * 0.5f, scoreStyle);
        }

        // Wave cleared: the last wave of a normal level ends the level. Otherwise the next wave
        // starts here, unless the tutorial display owns the flow.
        if (currentMobs.Count == 0)
        {
            currentWave++;
            if (!infiniteMode && currentWave == waves.Count)
            {
                StartCoroutine(LevelComplete());
            }
            else
            {
                KPI.WaveWin(level, player, currentWave);
                if (!tutoDisplay)
                {
                    StartCoroutine(NextWave());
                }
            }
        }
    }

    public void ExplodeFires()
    {
        // Iterates over a snapshot, so changes to currentFires during the loop, such as through
        // RemoveFire, do not break the enumeration.
        foreach (var fire in currentFires.ToList())
        {
            fire.Explode();
        }
    }

    /// <summary>
    /// Must run before any other member that uses the lists. It finds every MobPortal in the scene
    /// and deactivates each one, then starts the first run.
    /// </summary>
    public void Init(int level, int player, int scoreMedal, int timeMedal, IList<WaveData> waves, MobScore mobScore,
        Sounds music, Vector3 startPosition)
    {
        infiniteMode = level == Save.INFINITE_LEVEL_ID;
        tuto = level == 1;
        this.level = level;
        this.music = music;
        this.player = player;
        this.scoreMedal = scoreMedal;
        this.timeMedal = timeMedal;
        this.waves = waves;
        this.mobScore = mobScore;
        this.startPosition = startPosition;
        mobPortals = Object.FindObjectsOfType<MobPortal>();
        foreach (var portal in mobPortals)
        {
            portal.gameObject.SetActive(false);
        }
        Everyplay.SetMetadata("level", level);
        Everyplay.SetMetadata("level_name", GetLevelName());
        Start();
    }

    private void Start()
    {
        // Reports a level start on every run outside the tutorial, but only at step 0 inside it.
        if (!tuto || tuto && Tutorial.instance.state == 0)
        {
            KPI.LevelStart(level, player);
        }
        if (infiniteMode)
        {
            warnings = Object.FindObjectsOfType<InfiniteWarning>();
            // Spikes are shuffled once per run, and NextWave arms them in this order.
            spikes = Object.FindObjectsOfType<InfiniteSpike>().OrderBy(spike => UnityEngine.Random.value).ToList();
        }
        currentWave = 0;
        currentScore = 0;
        totalScore = 0;
        Everyplay.SetMetadata("score", 0);
        maxStreak = 0;
        maxComboTime = 0;
        streak = 0;
        combo = 0;
        lastIndex = -1;
        currentMobs = new List<Mob>();
        currentFires = new List<Fire>();
        Player.instance.transform.position = startPosition.To2D();
        Camera2D.instance.position = startPosition;
        // On a retry the level music keeps playing. Otherwise any previous instance is faded,
        // released and replaced.
        if (!retry)
        {
            if (musicLevel != null)
            {
                musicLevel.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                musicLevel.release();
                musicLevelState = null;
            }
            musicLevel = FMODUtils.Play(music);
        }
        if (musicLevel != null)
        {
            // Fetched on every run, because the parameter handle was cleared when the music was
            // replaced.
            musicLevel.getParameter("state", out musicLevelState);
        }
        SoundManager.instance.SetLastPunchMix(false);
        SoundManager.instance.SetUiMix(false);
        SoundManager.instance.SetPowerNinjaMix(false);
        SoundManager.instance.SetPowerPaintballMix(false);
        StartCoroutine(StartGame());
    }

    /// <summary>
    /// A retry, unless the tutorial has just reached step 3, shows the UI and respawns the player.
    /// A fresh start plays a zoomed-out camera intro instead. At the end of the tutorial, step 3
    /// becomes step 4 after a pause. The banana intro and the UI follow outside the tutorial or at
    /// its end.
    /// </summary>
    private IEnumerator StartGame()
    {
        KingTongueMain.ResetTimeScale();
        if (infiniteMode)
        {
            CurrentWave.instance.InitInfinite();
        }
        else
        {
            CurrentWave.instance.Init(waves.Count);
        }
        var endTuto = tuto && Tutorial.instance.state == 3;
        if (retry && !endTuto)
        {
            if (!tuto || tuto && Tutorial.instance.state == 4)
            {
                DisplayUI();
            }
            yield return StartCoroutine(Player.instance.Spawn());
        }
        else
        {
            if (!endTuto)
            {
                Camera2D.instance.UpdateOverride(true);
                Camera2D.instance.SetOrthoSize(20);
                yield return new WaitForSeconds(1);
                Camera2D.instance.UpdateOverride(false);
                yield return new WaitForSeconds(0.7f);
            }
            else
            {
                Tutorial.instance.state = 4;
                yield return new WaitForSeconds(1.5f);
            }
            if (!tuto || endTuto)
            {
                FMODUtils.Play(Sounds.uiBananaIntro);
                yield return StartCoroutine(StartAnimation.instance.RunAnimation());
                DisplayUI();
            }
        }
        Player.instance.StartMove();
        // Tutorial steps 0–2 each run one lesson and then restart in tutorial mode. Step 1 spawns
        // wave 0, and step 2 spawns wave 1 with all mobs at once. Step 3 and above start play at
        // the third wave.
        if (tuto)
        {
            var tutorialState = Tutorial.instance.state;
            switch (tutorialState)
            {
                case 0:
                    yield return StartCoroutine(Tutorial.instance.DisplayMoveTuto());
                    Restart(true, false, true);
                    yield break;
                case 1:
                    Next();
                    yield return StartCoroutine(Tutorial.instance.DisplayKillBananaTuto());
                    Restart(true, false, true);
                    yield break;
                case 2:
                    currentWave = 1;
                    Next(true);
                    yield return StartCoroutine(Tutorial.instance.DisplayPowerTuto());
                    Restart(true, false, true);
                    yield break;
                default:
                    if (tutorialState >= 3)
                    {
                        currentWave = 2;
                    }
                    break;
            }
        }
        Player.instance.UpdateInteractivity(true);
        Next();
    }

    private void DisplayUI()
    {
        // Endless mode runs without the level timer.
        if (!infiniteMode)
        {
            Timer.instance.Init();
        }
        Score.instance.Init();
        Pause.instance.Init();
        PowerFeedback.instance.Init();
    }

    /// <summary>
    /// currentWave has already been incremented, so the spike index is currentWave − 1. When the
    /// spikes run out, waves continue without new ones. The combo clock is restarted after the wave
    /// announcement and before spawning.
    /// </summary>
    private IEnumerator NextWave()
    {
        // In endless mode each wave cleared warns and arms the next spike of the shuffled order.
        if (infiniteMode && currentWave <= spikes.Count)
        {
            foreach (var warning in warnings)
            {
                warning.Warn();
            }
            spikes[currentWave - 1].Activate();
        }
        yield return new WaitForSeconds(0.8f);
        yield return StartCoroutine(CurrentWave.instance.Next());
        lastCombo = Time.time;
        Player.instance.endWaveInvincible = false;
        Next();
    }

    /// <summary>
    /// Takes the first portal in the shuffled list that is unused in this wave and matches the
    /// mob's flying flag. Its index is recorded so each portal serves at most one mob per wave. If
    /// no portal fits, the mob is skipped with a warning.
    /// </summary>
    private void Spawn(Mob mob, IList<MobPortal> shuffledPortals, IList<int> alreadyUsedPortalIndexes, bool sync)
    {
        if (Player.instance.IsDead())
        {
            return;
        }
        for (var portalIndex = 0; portalIndex < shuffledPortals.Count; portalIndex++)
        {
            if (alreadyUsedPortalIndexes.Contains(portalIndex))
            {
                continue;
            }
            var mobPortal = shuffledPortals[portalIndex];
            if (mobPortal.flying != mob.flying)
            {
                continue;
            }
            // The nth portal used (counting from 0) waits n × SPAWN_DELAY, unless sync makes every
            // mob appear at once.
            StartCoroutine(SpawnCoroutine(sync ? 0 : alreadyUsedPortalIndexes.Count * SPAWN_DELAY, mobPortal, mob));
            alreadyUsedPortalIndexes.Add(portalIndex);
            return;
        }
        Debug.LogWarning("Cannot find available portal for mob " + mob + "!");
    }

    private IEnumerator SpawnCoroutine(float delay, MobPortal mobPortal, Mob mob)
    {
        // The mob is created and listed immediately but kept hidden, so the wave cannot count as
        // cleared during the delay before the portal releases it.
        var newMob = (Mob) Object.Instantiate(mob, mobPortal.transform.position, Quaternion.identity);
        newMob.gameObject.SetActive(false);
        currentMobs.Add(newMob);
        yield return new WaitForSeconds(delay);
        mobPortal.Spawn(newMob);
    }

    private void Next(bool sync = false)
    {
        var shuffledPortals = mobPortals.OrderBy(portal => UnityEngine.Random.value);
        // Portals that exclude the current wave number are dropped. In endless mode this uses
        // currentWave, not the picked wave index.
        var validShuffledPortals = shuffledPortals.Where((portal) => !portal.unusedForWaves.Contains(currentWave))
            .ToList();
        var alreadyUsedPortalIndexes = new List<int>();
        var correctedWave = infiniteMode ? lastIndex : currentWave;
        if (infiniteMode)
        {
            if (waves.Count == 1)
            {
                correctedWave = 0;
            }
            else if (lastIndex == -1)
            {
                correctedWave = UnityEngine.Random.Range(0, waves.Count);
            }
            else
            {
                // Picks uniformly among every wave except the last one. Example with 4 waves and
                // lastIndex 2: Range gives 0–2, and 2 is shifted to 3, so the result is 0, 1 or 3.
                correctedWave = UnityEngine.Random.Range(0, waves.Count - 1);
                if (correctedWave >= lastIndex)
                {
                    correctedWave += 1;
                }
            }
        }
        lastIndex = correctedWave;
        foreach (var mobData in waves[correctedWave].waveDatas)
        {
            for (var i = 0; i < mobData.count; i++)
            {
                Spawn(mobData.mob, validShuffledPortals, alreadyUsedPortalIndexes, sync);
            }
        }
        // Each new wave allows the last-punch effect again and resets its sound mix.
        Player.instance.AllowLastPunch();
        SoundManager.instance.SetLastPunchMix(false);
    }

    public void AddFire(Fire fire)
    {
        currentFires.Add(fire);
    }

    public void RemoveFire(Fire fire)
    {
        currentFires.Remove(fire);
    }

    public string GetLevelName()
    {
        if (level == Save.INFINITE_LEVEL_ID)
        {
            return "Infinite Level";
        }
        var world = Save.GetWorldFor(level);
        // Example: if GetWorldFor returns 3 and LEVEL_COUNT_PER_WORLD is 10, level 23 gives "Level
        // 3 - 3".
        var currentLevel = level - (world - 1) * Save.LEVEL_COUNT_PER_WORLD;
        return string.Format("Level {0} - {1}", world, currentLevel);
    }

    public void UpdateMeta()
    {
        // Includes the combo that has not been banked yet.
        Everyplay.SetMetadata("score", totalScore + currentScore);
    }

    /// <summary>
    /// Resets every sound mix and stops and releases the level music. It then clears the singleton
    /// so the next access builds a new GameState.
    /// </summary>
    public void Destroy()
    {
        SoundManager.instance.SetUiMix(false);
        SoundManager.instance.SetLastPunchMix(false);
        SoundManager.instance.SetPowerNinjaMix(false);
        SoundManager.instance.SetPowerPaintballMix(false);
        if (musicLevel != null)
        {
            musicLevel.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            musicLevel.release();
            musicLevel = null;
        }

        _instance = null;
    }
}
