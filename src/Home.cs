/*
 * Main menu. Start wires the play, level and credits buttons, and shows the Everyplay and
 * achievements buttons only when the plugin is supported or a Game Center or Google Play Games
 * platform is active. Update quits on Escape, grants the home-screen achievement once the tongue
 * rises above its goal, and enables achievements only while signed in. Scene changes go through
 * the loading screen, and play and level clicks also log KPI events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class Home : MonoBehaviour
{
	public Button playButton;
	public Button levelButton;
	public Button gameCenterButton;
	public Button everyplayButton;
	public Button creditsButton;

	public RectTransform kingTongue;
	public RectTransform achievementGoal;

	/// <summary>
	/// Latches so the achievement is added at most once per Home instance.
	/// </summary>
	bool achievement = false;

	// Use this for initialization
	void Start()
	{
		playButton.onClick.AddListener(OnPlay);
		levelButton.onClick.AddListener(OnLevels);
		if(Everyplay.IsSupported()) {
			everyplayButton.onClick.AddListener(OnEveryPlay);
		} else {
			everyplayButton.gameObject.SetActive(false);
		}
		
		if (Social.Active is UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform || Social.Active is GooglePlayGames.PlayGamesPlatform)
		{
			gameCenterButton.onClick.AddListener(OnGameCenter);
		} else {
			gameCenterButton.gameObject.SetActive(false);
		}

	    creditsButton.onClick.AddListener(OnCredits);
	}
	
	void Update () {

		if(Input.GetKeyDown(KeyCode.Escape))  {
			Application.Quit();
		}

		if(!achievement) {
			// Compares world-space y; a tongue at 3.1 against a goal at 3.0 grants it.
			if(kingTongue.transform.position.y > achievementGoal.transform.position.y) {
				achievement = true;
				Achievments.Add(Achievments.homeScreen);
			}
		}

		// Checked every frame, so the button follows sign-in changes without reloading.
		gameCenterButton.interactable = Social.localUser.authenticated;
	}

	void OnPlay()
	{
		FMODUtils.Play(Sounds.uiBtnStart, false, playButton.transform);
		// Builds the scene name from Save, e.g. a next level of 4 loads level4.
		LoadingScreen.instance.Load("level" + Save.instance.GetNextLevel());
		KPI.ClickStart();
	}

	void OnLevels()
	{
		FMODUtils.Play(Sounds.uiBtnStart, false, levelButton.transform);
		LoadingScreen.instance.Load("LevelSelect");
		KPI.ClickLevelMenu();
	}

	void OnGameCenter()
	{
		FMODUtils.Play(Sounds.uiBtnGameCenter, false, gameCenterButton.transform);
		Social.ShowAchievementsUI();
	}

	static void OnEveryPlay() {
		Everyplay.Show();
	}
	
	private void OnCredits()
	{
		FMODUtils.Play(Sounds.uiBtnStart, false, playButton.transform);
		LoadingScreen.instance.Load("Credits");
	}
}
