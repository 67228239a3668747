/*
 * Queues gameplay analytics events and delivers them over HTTP through a persistent singleton
 * component. Events are grouped into sessions, a new one opening after 15 minutes without events.
 * The queue and any pending ghost-uid deletion are kept in PlayerPrefs, so undelivered events
 * survive restarts. Resume is a state machine run every frame and after each success. For the
 * oldest session it first obtains an account session id (signing on, or creating a ghost uid
 * first), then a game session id, then sends queued events in batches before dropping the session.
 * Only one request is in flight at a time, and a failed request blocks new ones for 10 seconds.
 */
using BestHTTP;
using BestHTTP.Authentication;
using BestHTTP.Decompression.Zlib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class Haapi : MonoBehaviour
{

	private const string GAME_ID = "16";
	private const string HAAPI_USERNAME = "HAAPI_USERNAME_PLACEHOLDER";
	/// <summary>
	/// Read once from the HAAPI_BASE_URL environment variable, falling back to a built-in address;
	/// the paths below are appended to it.
	/// </summary>
	private static readonly string HAAPI_BASE_URL = Environment.GetEnvironmentVariable("HAAPI_BASE_URL") ?? "https://haapi.service.example/json/Pelnerix/v2/";
	private const string HAAPI_PASSWORD = "HAAPI_PASSWORD_PLACEHOLDER";
	private const string CREATE_GHOST = "Account/CreateGhost";
	private const string SIGN_ON_WITH_GHOST_UID = "Account/SignOnWithGhostUid";
	private const string DELETE_GHOST = "Account/DeleteGhost";
	private const string START_SESSION = "Game/StartSession";
	private const string SEND_EVENT = "Game/SendEvent";
	private const string SEND_EVENTS = "Game/SendEvents";
	
	private const int SECONDS_BETWEEN_ATTEMPTS = 10;
	/// <summary>
	/// Seconds without a new event after which AddEvent opens a new session.
	/// </summary>
	private const int SECONDS_BETWEEN_SESSIONS = 900;
	/// <summary>
	/// Largest chunk passed to a single Uri.EscapeDataString call in Request.
	/// </summary>
	private const int MAX_ESCAPE = 32766;
	private const int MAX_EVENTS = 200;

	/// <summary>
	/// A run of events sharing one account session id and one game session id; both ids start null
	/// and are filled in by the sign-on and start-session steps.
	/// </summary>
	private class Session
	{
		/// <summary>
		/// True when this session must obtain its own account session id; SignOnCallback and
		/// AddGhostToDelete stop walking forward when they reach such a session.
		/// </summary>
		public bool newSignOn;
		public String accountSessionId;
		public String gameSessionId;
		public LinkedList<Kpi> kpis;
		public DateTime date;

		public Session()
		{
			newSignOn = true;
			kpis = new LinkedList<Kpi>();
			date = DateTime.Now;
		}

		/// <summary>
		/// Continuation session opened after inactivity: it inherits the account session id and so
		/// skips sign-on.
		/// </summary>
		public Session(String accountSessionId) : this()
		{
			newSignOn = false;
			this.accountSessionId = accountSessionId;
		}

		public void Add(Kpi kpi)
		{
			kpis.AddLast(kpi);
		}

		public bool IsEmpty()
		{
			return kpis.Count == 0;
		}

		/// <summary>
		/// Drops count events from the front, the ones just sent; count must not exceed kpis.Count,
		/// as RemoveFirst throws on an empty list.
		/// </summary>
		public void Remove(int count)
		{
			for (int i = count; i > 0; --i)
			{
				kpis.RemoveFirst();
			}
		}

	}

	private class Kpi
	{
		public GameEvent evt;
		/// <summary>
		/// A list of JSON members without surrounding braces, or null.
		/// </summary>
		public String data;
		public DateTime date;
		
		public Kpi(GameEvent evt, String data, DateTime? date)
		{
			this.evt = evt;
			this.data = data;
			// A null date stamps the event with the time it was queued.
			this.date = date.GetValueOrDefault(DateTime.Now);
		}

		public string GetEventString()
		{
			// "d" formats the enum as its integer value.
			return evt.ToString("d");
		}

		public string GetDataString()
		{
			// Wraps the members in braces; a null data yields {}.
			return System.String.Format("{{{0}}}", data);
		}
		
		/// <summary>
		/// One element of the SendEvents array, e.g.
		/// {"event_id":5,"data":{"level_id":2},"date":"..."} for an event whose value is 5 and data
		/// "\"level_id\":2".
		/// </summary>
		override public String ToString()
		{
			return System.String.Format("{{\"event_id\":{0},\"data\":{1},\"date\":\"{2}\"}}", GetEventString(), GetDataString(), date.ToHaapiString());
		}
		
	}

	/// <summary>
	/// Sessions in order: the first is being delivered, the last receives new events.
	/// </summary>
	private LinkedList<Session> sessions;

	private Session currentSession;
	/// <summary>
	/// Kept equal to sessions.First.Value; Resume updates it whenever it removes the first session.
	/// </summary>
	private Session oldestSession;

	/// <summary>
	/// True while a request is in flight; Callback clears it before the result is handled.
	/// </summary>
	private bool processing = false;
	/// <summary>
	/// How many events at the front of oldestSession the pending send covers, so the success
	/// callback removes exactly those.
	/// </summary>
	private int eventProcessingCount = 0;
	/// <summary>
	/// Start time of the latest request; success clears it, so after a failure it stays set and
	/// throttles Resume.
	/// </summary>
	private float? lastFail;

	private float lastActivity = 0f;
	private bool pause = false;
	private String ghostUidToDelete;
	/// <summary>
	/// Dirty flag set by each change to sessions or ghostUidToDelete; Serialize writes only when it
	/// is set.
	/// </summary>
	private bool needSerialize = false;

	#region singleton

	private static Haapi s_instance;

	/// <summary>
	/// Init, SendEvent, Pause, Unpause and DeleteGhost create the object on demand; LazySerialize
	/// and OnApplicationQuit only use an existing one.
	/// </summary>
	private static Haapi instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GameObject().AddComponent<Haapi>();
				s_instance.gameObject.name = "Haapi";
				DontDestroyOnLoad(s_instance.gameObject);
			}
			return s_instance;
		}
	}

	#endregion

	private void Awake()
	{
		Debug.Log(System.String.Format("[Haapi] Initializing"));
		// Short timeouts make an offline device fail fast, after which the retry delay applies.
		HTTPManager.ConnectTimeout = System.TimeSpan.FromSeconds(2);
		HTTPManager.RequestTimeout = System.TimeSpan.FromSeconds(3);
		if (PlayerPrefs.HasKey("sessions"))
		{
			sessions = JsonConvert.DeserializeObject<LinkedList<Session>>(PlayerPrefs.GetString("sessions"));
			Debug.Log(System.String.Format("[Haapi] {0} KPI(s) not send restored", sessions.Sum(session => session.kpis.Count)));
		}
		else
		{
			sessions = new LinkedList<Session>();
		}
		if (PlayerPrefs.HasKey("ghostUidToDelete"))
		{
			ghostUidToDelete = PlayerPrefs.GetString("ghostUidToDelete");
		}
		// Each launch opens a fresh session that signs on for itself, appended behind any restored
		// ones.
		currentSession = new Session();
		sessions.AddLast(currentSession);
		oldestSession = sessions.First.Value;
		needSerialize = true;
		lastActivity = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		Resume();
	}

	private void OnApplicationQuit()
	{
		if (s_instance != null)
		{
			s_instance.Serialize(false);
		}
		Save.OnApplicationQuit();
	}

	public static void Init()
	{
		instance.Resume();
	}

	public static void SendEvent(GameEvent evt, String data = null, DateTime? date = null)
	{
		instance.AddEvent(evt, data, date);
	}

	public static void Pause()
	{
		if (instance.pause)
		{
			return;
		}
		Debug.Log("[Haapi] Pausing");
		instance.pause = true;
	}

	public static void Unpause()
	{
		if (!instance.pause)
		{
			return;
		}
		Debug.Log("[Haapi] Unpausing");
		instance.pause = false;
		instance.Resume();
	}

	public static void DeleteGhost(String oldUid)
	{
		instance.AddGhostToDelete(oldUid);
	}

	public static void LazySerialize()
	{
		if (s_instance != null)
		{
			s_instance.Serialize(true);
		}
		Save.LazySerialize();
	}

	private void Serialize(bool save)
	{
		if (!needSerialize)
		{
			return;
		}
		if (ghostUidToDelete == null)
		{
			PlayerPrefs.DeleteKey("ghostUidToDelete");
		}
		else
		{
			PlayerPrefs.SetString("ghostUidToDelete", ghostUidToDelete);
		}
		Debug.Log(System.String.Format("[Haapi] Storing {0} KPI(s) not send", sessions.Sum(session => session.kpis.Count)));
		// With only the current session left, already started and empty, nothing is worth
		// restoring, so the stored queue is removed.
		if (sessions.Count == 1 && currentSession.IsEmpty() && currentSession.gameSessionId != null)
		{
			PlayerPrefs.DeleteKey("sessions");
		}
		else
		{
			PlayerPrefs.SetString("sessions", JsonConvert.SerializeObject(sessions));
		}
		// Only a true save flushes PlayerPrefs to disk here.
		if (save)
		{
			PlayerPrefs.Save();
		}
		needSerialize = false;
	}

	private void AddGhostToDelete(String oldUid)
	{
		ghostUidToDelete = oldUid;

		Debug.Log(System.String.Format("[Haapi] Added GhostUid to delete : {0}", ghostUidToDelete));

		// Sessions after the first, up to the next one that signs on for itself, that are not
		// started yet lose their account session id so they sign on again; the first of them
		// becomes a sign-on boundary.
		LinkedListNode<Session> node = sessions.First.Next;
		bool update = true;
		while (node != null && !node.Value.newSignOn)
		{
			if (node.Value.gameSessionId == null && node.Value.accountSessionId != null)
			{
				node.Value.accountSessionId = null;
				if (update)
				{
					node.Value.newSignOn = true;
					update = false;
				}
			}
			node = node.Next;
		}
		needSerialize = true;

		Resume();
	}

	private void AddEvent(GameEvent evt, String data, DateTime? date)
	{
		// Example: last event at 100 s, this one at 1100 s; the 1000 s gap exceeds 900, so a new
		// session starts.
		if (Time.realtimeSinceStartup - lastActivity > SECONDS_BETWEEN_SESSIONS)
		{
			currentSession = new Session(currentSession.accountSessionId);
			sessions.AddLast(currentSession);
		}
		lastActivity = Time.realtimeSinceStartup;
		currentSession.Add(new Kpi(evt, data, date));
		needSerialize = true;
		Resume();
	}

	private void Resume()
	{
		if (pause)
		{
			return;
		}
		if (processing)
		{
			return;
		}
		// Also blocks the 10 s after a failed request, because lastFail is cleared only by a
		// success.
		if (lastFail != null && Time.realtimeSinceStartup - lastFail < SECONDS_BETWEEN_ATTEMPTS)
		{
			return;
		}
		
		// fetch user sessions in cascade
		if (oldestSession.accountSessionId == null)
		{
			// Without a known game uid, a ghost is created first and its callback's Resume then
			// signs on with it.
			if (Save.instance.HasGameUid())
			{
				SignOn();
			}
			else 
			{
				CreateGhost();
			}
		}
		else if (oldestSession.gameSessionId == null)
		{
			StartSession();
		}
		else if (oldestSession.IsEmpty())
		{
			if (sessions.Count == 1)
			{
				// Once everything is delivered, a pending ghost deletion goes out before the Save
				// component is asked to submit.
				if (ghostUidToDelete != null)
				{
					DeleteGhost();
				}
				else
				{
					Save.instance.TriggerSubmit();
				}
			}
			else
			{
				sessions.RemoveFirst();
				oldestSession = sessions.First.Value;
				// Moves on to the next session within the same call.
				Resume();
			}
		}
		else if (oldestSession.kpis.Count == 1)
		{
			SendEvent();
		}
		else
		{
			SendEvents();
		}
	}

	private void DeleteGhost()
	{
		String gameUid = Save.instance.GetGameUid();
		Debug.Log(System.String.Format("[Haapi] Deleting GhostUid {0} replaced by {1}", ghostUidToDelete, gameUid));
		Request(
		    DELETE_GHOST,
			DeleteGhostCallback,
			true,
			true,
			new Dictionary<String, String>
			{
			    { "game", GAME_ID },
				{ "uid", ghostUidToDelete },
				{ "new_uid", gameUid }
			}
		);
	}

	private void DeleteGhostCallback(HTTPRequest originalRequest, HTTPResponse response)
	{
		if (response == null)
		{
			Debug.LogWarning("[Haapi] Failed to delete ghost, seems to be offline");
		}
		else if (response.StatusCode == 204 || response.StatusCode == 602 || response.StatusCode == 604)
		{
			// 602 and 604 are handled like success: the pending uid is cleared and not retried.
			lastFail = null;
			if (response.StatusCode == 204)
			{
				Debug.Log(System.String.Format("[Haapi] GhostUid {0} deleted", ghostUidToDelete));
			}
			if (response.StatusCode == 602)
			{
				Debug.LogWarning(System.String.Format("[Haapi] GhostUid {0} already deleted, aborting.", ghostUidToDelete));
			}
			if (response.StatusCode == 604)
			{
				Debug.LogWarning(System.String.Format("[Haapi] GhostUid {0} or {1} not found, aborting.", ghostUidToDelete, Save.instance.GetGameUid()));
			}
			ghostUidToDelete = null;
			needSerialize = true;
			Resume();
		}
		else
		{
			Debug.LogWarning(System.String.Format("[Haapi] Failed to delete ghost : {0} - {1}", response.StatusCode, response.DataAsText));
		}
	}

	private void SendEvent()
	{
		// Set before sending so SendEventsCallback removes exactly this one event.
		eventProcessingCount = 1;
		Kpi kpi = oldestSession.kpis.First.Value;
		Debug.Log(System.String.Format("[Haapi] Sending event : {0}", kpi));
		Request(
			SEND_EVENT,
			SendEventsCallback,
			false,
			false,
			new Dictionary<String, String>
			{
				{ "game", GAME_ID },
				{ "session_id", oldestSession.gameSessionId },
				{ "event_id", kpi.GetEventString() },
				{ "data", kpi.GetDataString() },
				{ "date", kpi.date.ToHaapiString() }
			}
		);
	}

	private void SendEventsCallback(HTTPRequest originalRequest, HTTPResponse response)
	{
		if (response == null)
		{
			Debug.LogWarning("[Haapi] Failed to send event(s), seems to be offline");
		}
		else if (response.StatusCode == 204)
		{
			lastFail = null;
			Debug.Log("[Haapi] Event(s) successfully sent");
			// Events queued during the request went to the back, so removing from the front takes
			// only those sent.
			oldestSession.Remove(eventProcessingCount);
			needSerialize = true;
			Resume();
		}
		else
		{
			Debug.LogWarning(System.String.Format("[Haapi] Failed to send event(s) : {0} - {1}", response.StatusCode, response.DataAsText));
		}
	}

	private void SendEvents()
	{
		// Example: 450 queued events go out as 200, 200, then 50; 201 go out as 200 and then one
		// via SendEvent.
		eventProcessingCount = Mathf.Min(MAX_EVENTS, oldestSession.kpis.Count);
		StringBuilder sb = new StringBuilder();
		sb.Append('[');
		bool first = true;
		int count = 0;
		foreach (Kpi kpi in oldestSession.kpis)
		{
			if (!first)
			{
				sb.Append(',');
			}
			first = false;
			sb.Append(kpi);
			if (++count == eventProcessingCount)
			{
				break;
			}
		}
		sb.Append(']');
		String kpisString = sb.ToString();
		Debug.Log(System.String.Format("[Haapi] Sending {0} event(s) : {1}", eventProcessingCount, kpisString));
		Request(
			SEND_EVENTS,
			SendEventsCallback,
			false,
			false,
			new Dictionary<String, String>
			{
				{ "game", GAME_ID },
				{ "session_id", oldestSession.gameSessionId },
				{ "events", kpisString }
			}
		);
	}

	private void StartSession()
	{
		Debug.Log(System.String.Format("[Haapi] Starting session with account session id {0}", oldestSession.accountSessionId));
		Request(
			START_SESSION,
			StartSessionCallback,
			true,
			true,
			new Dictionary<String, String>
			{
				{ "session_id", oldestSession.accountSessionId },
				{ "date", oldestSession.date.ToHaapiString() }
			}
		);
	}

	private void StartSessionCallback(HTTPRequest originalRequest, HTTPResponse response)
	{
		if (response == null)
		{
			Debug.LogWarning("[Haapi] Failed to start session, seems to be offline");
		}
		else if (response.StatusCode == 200)
		{
			lastFail = null;
			// The response body is used verbatim as the game session id.
			oldestSession.gameSessionId = response.DataAsText;
			needSerialize = true;
			Debug.Log(System.String.Format("[Haapi] Session started with gameSessionId {0}", oldestSession.gameSessionId));
			Resume();
		}
		else
		{
			Debug.LogWarning(System.String.Format("[Haapi] Failed to start session : {0} - {1}", response.StatusCode, response.DataAsText));
		}
	}

	private void SignOn()
	{
		String gameUid = Save.instance.GetGameUid();
		String os = GetOs();
		String device = GetDevice();
		String deviceUid = GetDeviceUid();
		Debug.Log(System.String.Format("[Haapi] Sign on with gameUid: {0}, OS: {1}, device: {2}, deviceUid: {3}", gameUid, os, device, deviceUid));
		Request(
			SIGN_ON_WITH_GHOST_UID,
			SignOnCallback,
			true,
			false,
			new Dictionary<String, String>
			{
				{ "uid", gameUid },
				{ "os", os },
				{ "device", device },
				{ "device_uid", deviceUid },
				{ "date", oldestSession.date.ToHaapiString() }
			}
		);
	}

	private void SignOnCallback(HTTPRequest originalRequest, HTTPResponse response)
	{
		if (response == null)
		{
			Debug.LogWarning("[Haapi] Failed to sign on, seems to be offline");
		}
		else if (response.StatusCode == 200)
		{
			lastFail = null;
			// Takes the digits after a leading {"id": in the body as the account session id.
			String id = Regex.Match(response.DataAsText, "^{\"id\":(\\d+),").Groups[1].Value;
			// The first session always receives the id, which is then copied forward until a
			// session that signs on for itself.
			LinkedListNode<Session> node = sessions.First;
			do
			{
				node.Value.accountSessionId = id;
				node = node.Next;
			}
			while (node != null && !node.Value.newSignOn);
			needSerialize = true;
			Debug.Log(System.String.Format("[Haapi] Signed on with account session id {0}", id));
			Resume();
		}
		else
		{
			Debug.LogWarning(System.String.Format("[Haapi] Failed to sign on : {0} - {1}", response.StatusCode, response.DataAsText));
			// The stored uid is dropped so a new ghost is created next; this Resume returns early
			// under the throttle, so Update retries after the delay.
			if (response.StatusCode == 601 && response.DataAsText.Contains("DELETED"))
			{
				Save.instance.DeleteGameUid();
				Resume();
			}
		}
	}

	private void CreateGhost()
	{
		String gameUid = GenerateGameUid();
		String lang = GetLang();
		Debug.Log(System.String.Format("[Haapi] Creating ghost with generated gameUid {0} and lang {1}", gameUid, lang));
		// The lambda captures the generated uid so the callback stores the value that was sent.
		Request(
			CREATE_GHOST,
			(request, response) => CreateGhostCallback(response, gameUid),
			true,
			true,
			new Dictionary<String, String> { { "lang", lang }, { "uid", gameUid } }
		);
	}
	
	private void CreateGhostCallback(HTTPResponse response, String gameUid)
	{
		if (response == null)
		{
			Debug.LogWarning("[Haapi] Failed to create ghost, seems to be offline");
		}
		else if (response.StatusCode == 200)
		{
			lastFail = null;
			Debug.Log(System.String.Format("[Haapi] Ghost created with gameUid {0}", gameUid));
			// The uid is saved only once the server accepts it; a failed creation generates a new
			// one on the next attempt.
			Save.instance.SetGameUid(gameUid);
			Save.instance.SynchronizeICloudGameUid();
			Resume();
		}
		else
		{
			Debug.LogWarning(System.String.Format("[Haapi] Failed to create ghost : {0} - {1}", response.StatusCode, response.DataAsText));
		}
	}

	private void Request(String path, OnRequestFinishedDelegate callback, bool credentials, bool get, IDictionary<string, string> parameters)
	{
		// Counts as failed until a success callback clears lastFail.
		processing = true;
		lastFail = Time.realtimeSinceStartup;
		StringBuilder args = new StringBuilder();
		bool first = true;
		foreach (KeyValuePair<string, string> kvp in parameters)
		{
			// A value the platform cannot give, such as the os of a platform GetOs does not name,
			// is left out.
			if (kvp.Value == null)
			{
				continue;
			}
			// For GET the first parameter is preceded by ?, later ones by &; a POST body gets no
			// leading ?.
			if (!first)
			{
				args.Append("&");
			}
			else if (get)
			{
				args.Append("?");
			}
			first = false;
			args.Append(Uri.EscapeDataString(kvp.Key));
			args.Append("=");
			// Example: a 70000-character value is escaped as 32766, 32766 and 4468 characters,
			// then joined.
			for (int i = 0; i < kvp.Value.Length; i += MAX_ESCAPE)
			{
				args.Append(Uri.EscapeDataString(kvp.Value.Substring(i, Mathf.Min(MAX_ESCAPE, kvp.Value.Length - i))));
			}
		}
		string url = HAAPI_BASE_URL + path;
		if (get)
		{
			url += args.ToString();
		}
		// Each handler treats a null response as being offline.
		HTTPRequest request = new HTTPRequest(new Uri(url), get ? HTTPMethods.Get : HTTPMethods.Post, (originalRequest, response) => Callback(originalRequest, response, callback));
		request.AddHeader("Accept-Encoding", "gzip, deflate");
		request.AddHeader("User-Agent", "KingTongue-" + Application.version);
		if (credentials)
		{
			request.Credentials = new Credentials(AuthenticationTypes.Basic, HAAPI_USERNAME, HAAPI_PASSWORD);
		}
		if (!get)
		{
			request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
			request.AddHeader("Content-Encoding", "gzip");
			// POST sends the form-encoded parameters gzip-compressed, declared by
			// Content-Encoding.
			request.RawData = GZipStream.CompressString(args.ToString());
		}
		request.Send();
	}

	private void Callback(HTTPRequest originalRequest, HTTPResponse response, OnRequestFinishedDelegate callback)
	{
		processing = false;
		callback(originalRequest, response);
	}

	#region betterToPutInUtils

	private static string GetOs()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android:
			return "ANDROID";
		case RuntimePlatform.IPhonePlayer:
			return "IOS";
		case RuntimePlatform.WP8Player:
			return "WINDOWSPHONE";
		case RuntimePlatform.LinuxPlayer:
			return "LINUX";
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			return "MACOS";
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.WindowsPlayer:
			return "WINDOWS";
		default:
			return null;
		}
	}

	private static string GetDevice()
	{
		if (!Application.isMobilePlatform)
		{
			return "PC";
		}
		// Screen diagonal in inches; e.g. 1080×1920 at 440 dpi is about 2203 px / 440 ≈ 5.0, so
		// MOBILE.
		return (Mathf.Sqrt(Screen.height * Screen.height + Screen.width * Screen.width) / Screen.dpi < 7f) ? "MOBILE" : "TABLET";
	}

	private static string GetLang()
	{
		// Only French maps to fr; every other language is sent as en.
		switch (Application.systemLanguage)
		{
		case SystemLanguage.French:
			return "fr";
		default:
			return "en";
		}
	}

	private static string GetDeviceUid()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	private static string GenerateGameUid()
	{
		// The first 10 hex characters of a new GUID.
		return Guid.NewGuid().ToString().Replace("-", String.Empty).Substring(0, 10);
	}

	#endregion
}
