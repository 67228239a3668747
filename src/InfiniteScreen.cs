/*
 * Shows the endless mode's saved best score and best wave and, once the local social user is
 * signed in, their global rank and their rank among friends. Start fills in the saved values and
 * sets up the leaderboard button. Update then polls CheckScores every frame. CheckScores starts
 * the chain once per screen instance: load friends, then load the scores filtered to friends plus
 * the local user, then write both ranks in OnScores. The static friendsLoaded flag lets later
 * instances skip loading friends again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Newtonsoft.Json.Utilities;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class InfiniteScreen : MonoBehaviour
{
	public Text score;
	public Text wave;
	public Text rank;
	public Text friendsRank;
	public Button gameCenterButton;

	/// <summary>
	/// Set on the first CheckScores call that finds an authenticated user, so the load chain starts
	/// once per instance even though Update calls CheckScores every frame.
	/// </summary>
	private bool displayed;
	/// <summary>
	/// Static, so it outlives this instance; it becomes true only after a successful friends load.
	/// </summary>
	private static bool friendsLoaded = false;

	private void Start()
	{
		// When endless mode is locked the texts keep their scene defaults, no button listener is
		// added and Update, which would load the ranks, stays off.
		if (!Save.instance.IsInfiniteLevelAvailable())
		{
			enabled = false;
			return;
		}

		score.text = Save.instance.GetInfiniteHighscore().ToString(CultureInfo.InvariantCulture);
		wave.text = Save.instance.GetInfiniteHighestWave().ToString(CultureInfo.InvariantCulture);
		rank.text = "Unavailable";
		friendsRank.text = "Unavailable";

		CheckScores();

		// Only these two social platforms get a working button; on any other platform it is
		// hidden. Update keeps its interactable state in step with sign-in.
		if (Social.Active is GameCenterPlatform || Social.Active is PlayGamesPlatform)
		{
			gameCenterButton.interactable = Social.localUser.authenticated;
			gameCenterButton.onClick.AddListener(OnGameCenter);
		}
		else
		{
			gameCenterButton.gameObject.SetActive(false);
		}
	}

	private void CheckScores()
	{
		if (!displayed && Social.localUser.authenticated)
		{
			// The "Unavailable" text is cleared while loading; OnScores writes the results if the
			// load succeeds.
			rank.text = string.Empty;
			friendsRank.text = string.Empty;
			displayed = true;

			if (!friendsLoaded)
			{
				Debug.Log("Loading friends");
				// The load is asynchronous and reports through OnFriendsLoaded.
				Social.localUser.LoadFriends(OnFriendsLoaded);
			}
			else
			{
				// The friends are already on localUser, so the callback is invoked directly with
				// success.
				OnFriendsLoaded(true);
			}
		}
	}

	private void Update()
	{
		CheckScores();
		gameCenterButton.interactable = Social.localUser.authenticated;
	}

	private void OnFriendsLoaded(bool success)
	{
		Debug.Log("Loading friends success : " + success);

		// On failure nothing is written and displayed stays true, so the labels stay empty and
		// this instance does not retry.
		if (success)
		{
			Debug.Log(Social.localUser.friends.Length + " friend(s) loaded");
			friendsLoaded = true;

			Debug.Log("Loading Endless mode highscore");
			ILeaderboard leaderboard = Social.CreateLeaderboard();
			// The leaderboard id depends on the runtime platform. On Android it goes through
			// Leaderboards.GetByName; on other platforms it is left unset.
			if (Application.platform == RuntimePlatform.Android)
			{
				leaderboard.id = Leaderboards.GetByName("score.0");
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				leaderboard.id = "score.0";
			}
			// The local user is added to the filter so that their own score appears in the list
			// used for the friends rank.
			List<string> friendsAndMe = Social.localUser.friends.Select(friend => friend.id).ToList();
			friendsAndMe.Add(Social.localUser.id);
			leaderboard.SetUserFilter(friendsAndMe.ToArray());
			// The callback ignores its argument and reads the results from the leaderboard object.
			leaderboard.LoadScores(scores =>
			{
				OnScores(leaderboard);
			});
		}
	}

	private void OnScores(ILeaderboard leaderboard)
	{
		Debug.Log("Endless mode highscore loaded");
		// Sorted highest first, so index 0 is the top score. myIndex is the local user's position
		// in this list, or -1 if they are absent.
		List<IScore> scores = leaderboard.scores.OrderByDescending(s => s.value).ToList();
		int myIndex = CollectionUtils.IndexOf(scores, s => s.userID.Equals(Social.localUser.id));

		if (leaderboard.localUserScore != null)
		{
			rank.text = "#" + leaderboard.localUserScore.rank;

			// The friends rank is one-based. For example, myIndex 2 gives "#3", and the entry at
			// index 1, the score just above, is appended as "(#2: name)".
			friendsRank.text = "#" + (myIndex + 1);
			if (myIndex > 0)
			{
				string bestFriendId = scores[myIndex - 1].userID;
				IUserProfile bestFriend = Social.localUser.friends.First(profile => profile.id.Equals(bestFriendId));
				friendsRank.text += " (#" + myIndex + ": " + bestFriend.userName + ")";
			}
		}
		else
		{
			rank.text = "Not ranked";

			// Here the last entry of leaderboard.scores in its returned order is named, with the
			// entry count as its rank. For example, 4 scores give "Not ranked (#4: name)".
			if (Social.localUser.friends.Length > 0 && leaderboard.scores.Length > 0)
			{
				string worstFriendId = leaderboard.scores[leaderboard.scores.Length - 1].userID;
				IUserProfile worstFriend = Social.localUser.friends.First(profile => profile.id.Equals(worstFriendId));
				friendsRank.text = "Not ranked (#" + leaderboard.scores.Length + ": " + worstFriend.userName + ")";
			}
			else
			{
				friendsRank.text = "Not ranked";
			}
		}
	}

	private void OnGameCenter()
	{
		// The sound plays before the platform check, so it also plays on platforms that open no
		// leaderboard.
		FMODUtils.Play(Sounds.uiBtnGameCenter, transform: transform);

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			GameCenterManager.ShowLeaderboard("score.0", GK_TimeSpan.ALL_TIME);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI(Leaderboards.GetByName("score.0"), LeaderboardTimeSpan.AllTime, null);
		}
	}
}
