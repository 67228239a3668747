/*
 * Maps the game's leaderboard keys to the Android leaderboard identifiers. Each Leaderboard pairs
 * a key such as "score.7" with an identifier string. Leaderboards holds 82 such pairs as static
 * readonly fields: a score and a time entry for index 0, then scores for levels 1 to 40, then
 * times for levels 1 to 40. A private iterator yields these entries in a fixed order, and
 * GetByName searches that sequence and returns the matching identifier. Nothing is cached or
 * registered at runtime, so every lookup runs the search again from the start.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Immutable pair of lookup key and platform identifier. Both values are set once in the
/// constructor, and the private setters are not called anywhere else in this class.
/// </summary>
public class Leaderboard {

	/// <summary>
	/// Stores both strings as given, with no check for null or empty. A null name would make
	/// GetByName throw a NullReferenceException once the search reaches this entry, because the
	/// search calls Equals on it.
	/// </summary>
	public Leaderboard(string name, string androidId) {
		this.name = name;
		this.androidId = androidId;
	}

	/// <summary>
	/// Key made of a prefix, a dot and an index, which callers pass to Leaderboards.GetByName. The
	/// comparison is exact and case-sensitive.
	/// </summary>
	public string name { get; private set; }
	/// <summary>
	/// Identifier that GetByName hands back; this class never reads or interprets it.
	/// </summary>
	public string androidId { get; private set; }
}

/// <summary>
/// Static-only registry with no instance state. All entries are built once by the static field
/// initializers before any static member of the class is first used.
/// </summary>
public class Leaderboards {

	/// <summary>
	/// Index 0 has both a score and a time entry, declared apart from the numbered runs below; the
	/// iterator yields these two first.
	/// </summary>
	private static readonly Leaderboard highscoreInfiniteLevel = new Leaderboard("score.0", "LEADERBOARD_ID_SCORE_0");
	/// <summary>
	/// Found with the key "time.0", whatever the field name suggests; callers must pass the key,
	/// since the field name plays no part in lookup.
	/// </summary>
	private static readonly Leaderboard highestWaveInfiniteLevel = new Leaderboard("time.0", "LEADERBOARD_ID_TIME_0");
	/// <summary>
	/// The score entries for levels 1 to 40 share one pattern: key "score.N" pairs with the
	/// identifier ending in SCORE_N. Adding a level means adding a field here and a matching yield
	/// in list.
	/// </summary>
	private static readonly Leaderboard highscoreLevel1 = new Leaderboard("score.1", "LEADERBOARD_ID_SCORE_1");
	private static readonly Leaderboard highscoreLevel2 = new Leaderboard("score.2", "LEADERBOARD_ID_SCORE_2");
	private static readonly Leaderboard highscoreLevel3 = new Leaderboard("score.3", "LEADERBOARD_ID_SCORE_3");
	private static readonly Leaderboard highscoreLevel4 = new Leaderboard("score.4", "LEADERBOARD_ID_SCORE_4");
	private static readonly Leaderboard highscoreLevel5 = new Leaderboard("score.5", "LEADERBOARD_ID_SCORE_5");
	private static readonly Leaderboard highscoreLevel6 = new Leaderboard("score.6", "LEADERBOARD_ID_SCORE_6");
	private static readonly Leaderboard highscoreLevel7 = new Leaderboard("score.7", "LEADERBOARD_ID_SCORE_7");
	private static readonly Leaderboard highscoreLevel8 = new Leaderboard("score.8", "LEADERBOARD_ID_SCORE_8");
	private static readonly Leaderboard highscoreLevel9 = new Leaderboard("score.9", "LEADERBOARD_ID_SCORE_9");
	private static readonly Leaderboard highscoreLevel10 = new Leaderboard("score.10", "LEADERBOARD_ID_SCORE_10");
	private static readonly Leaderboard highscoreLevel11 = new Leaderboard("score.11", "LEADERBOARD_ID_SCORE_11");
	private static readonly Leaderboard highscoreLevel12 = new Leaderboard("score.12", "LEADERBOARD_ID_SCORE_12");
	private static readonly Leaderboard highscoreLevel13 = new Leaderboard("score.13", "LEADERBOARD_ID_SCORE_13");
	private static readonly Leaderboard highscoreLevel14 = new Leaderboard("score.14", "LEADERBOARD_ID_SCORE_14");
	private static readonly Leaderboard highscoreLevel15 = new Leaderboard("score.15", "LEADERBOARD_ID_SCORE_15");
	private static readonly Leaderboard highscoreLevel16 = new Leaderboard("score.16", "LEADERBOARD_ID_SCORE_16");
	private static readonly Leaderboard highscoreLevel17 = new Leaderboard("score.17", "LEADERBOARD_ID_SCORE_17");
	private static readonly Leaderboard highscoreLevel18 = new Leaderboard("score.18", "LEADERBOARD_ID_SCORE_18");
	private static readonly Leaderboard highscoreLevel19 = new Leaderboard("score.19", "LEADERBOARD_ID_SCORE_19");
	private static readonly Leaderboard highscoreLevel20 = new Leaderboard("score.20", "LEADERBOARD_ID_SCORE_20");
	private static readonly Leaderboard highscoreLevel21 = new Leaderboard("score.21", "LEADERBOARD_ID_SCORE_21");
	private static readonly Leaderboard highscoreLevel22 = new Leaderboard("score.22", "LEADERBOARD_ID_SCORE_22");
	private static readonly Leaderboard highscoreLevel23 = new Leaderboard("score.23", "LEADERBOARD_ID_SCORE_23");
	private static readonly Leaderboard highscoreLevel24 = new Leaderboard("score.24", "LEADERBOARD_ID_SCORE_24");
	private static readonly Leaderboard highscoreLevel25 = new Leaderboard("score.25", "LEADERBOARD_ID_SCORE_25");
	private static readonly Leaderboard highscoreLevel26 = new Leaderboard("score.26", "LEADERBOARD_ID_SCORE_26");
	private static readonly Leaderboard highscoreLevel27 = new Leaderboard("score.27", "LEADERBOARD_ID_SCORE_27");
	private static readonly Leaderboard highscoreLevel28 = new Leaderboard("score.28", "LEADERBOARD_ID_SCORE_28");
	private static readonly Leaderboard highscoreLevel29 = new Leaderboard("score.29", "LEADERBOARD_ID_SCORE_29");
	private static readonly Leaderboard highscoreLevel30 = new Leaderboard("score.30", "LEADERBOARD_ID_SCORE_30");
	private static readonly Leaderboard highscoreLevel31 = new Leaderboard("score.31", "LEADERBOARD_ID_SCORE_31");
	private static readonly Leaderboard highscoreLevel32 = new Leaderboard("score.32", "LEADERBOARD_ID_SCORE_32");
	private static readonly Leaderboard highscoreLevel33 = new Leaderboard("score.33", "LEADERBOARD_ID_SCORE_33");
	private static readonly Leaderboard highscoreLevel34 = new Leaderboard("score.34", "LEADERBOARD_ID_SCORE_34");
	private static readonly Leaderboard highscoreLevel35 = new Leaderboard("score.35", "LEADERBOARD_ID_SCORE_35");
	private static readonly Leaderboard highscoreLevel36 = new Leaderboard("score.36", "LEADERBOARD_ID_SCORE_36");
	private static readonly Leaderboard highscoreLevel37 = new Leaderboard("score.37", "LEADERBOARD_ID_SCORE_37");
	private static readonly Leaderboard highscoreLevel38 = new Leaderboard("score.38", "LEADERBOARD_ID_SCORE_38");
	private static readonly Leaderboard highscoreLevel39 = new Leaderboard("score.39", "LEADERBOARD_ID_SCORE_39");
	/// <summary>
	/// Highest score index. A request for "score.41" or above finds no entry, and GetByName throws.
	/// </summary>
	private static readonly Leaderboard highscoreLevel40 = new Leaderboard("score.40", "LEADERBOARD_ID_SCORE_40");

	/// <summary>
	/// The time entries repeat the score pattern with the "time." prefix, again for levels 1 to 40.
	/// </summary>
	private static readonly Leaderboard bestTimeLevel1 = new Leaderboard("time.1", "LEADERBOARD_ID_TIME_1");
	private static readonly Leaderboard bestTimeLevel2 = new Leaderboard("time.2", "LEADERBOARD_ID_TIME_2");
	private static readonly Leaderboard bestTimeLevel3 = new Leaderboard("time.3", "LEADERBOARD_ID_TIME_3");
	private static readonly Leaderboard bestTimeLevel4 = new Leaderboard("time.4", "LEADERBOARD_ID_TIME_4");
	private static readonly Leaderboard bestTimeLevel5 = new Leaderboard("time.5", "LEADERBOARD_ID_TIME_5");
	private static readonly Leaderboard bestTimeLevel6 = new Leaderboard("time.6", "LEADERBOARD_ID_TIME_6");
	private static readonly Leaderboard bestTimeLevel7 = new Leaderboard("time.7", "LEADERBOARD_ID_TIME_7");
	private static readonly Leaderboard bestTimeLevel8 = new Leaderboard("time.8", "LEADERBOARD_ID_TIME_8");
	private static readonly Leaderboard bestTimeLevel9 = new Leaderboard("time.9", "LEADERBOARD_ID_TIME_9");
	private static readonly Leaderboard bestTimeLevel10 = new Leaderboard("time.10", "LEADERBOARD_ID_TIME_10");
	private static readonly Leaderboard bestTimeLevel11 = new Leaderboard("time.11", "LEADERBOARD_ID_TIME_11");
	private static readonly Leaderboard bestTimeLevel12 = new Leaderboard("time.12", "LEADERBOARD_ID_TIME_12");
	private static readonly Leaderboard bestTimeLevel13 = new Leaderboard("time.13", "LEADERBOARD_ID_TIME_13");
	private static readonly Leaderboard bestTimeLevel14 = new Leaderboard("time.14", "LEADERBOARD_ID_TIME_14");
	private static readonly Leaderboard bestTimeLevel15 = new Leaderboard("time.15", "LEADERBOARD_ID_TIME_15");
	private static readonly Leaderboard bestTimeLevel16 = new Leaderboard("time.16", "LEADERBOARD_ID_TIME_16");
	private static readonly Leaderboard bestTimeLevel17 = new Leaderboard("time.17", "LEADERBOARD_ID_TIME_17");
	private static readonly Leaderboard bestTimeLevel18 = new Leaderboard("time.18", "LEADERBOARD_ID_TIME_18");
	private static readonly Leaderboard bestTimeLevel19 = new Leaderboard("time.19", "LEADERBOARD_ID_TIME_19");
	private static readonly Leaderboard bestTimeLevel20 = new Leaderboard("time.20", "LEADERBOARD_ID_TIME_20");
	private static readonly Leaderboard bestTimeLevel21 = new Leaderboard("time.21", "LEADERBOARD_ID_TIME_21");
	private static readonly Leaderboard bestTimeLevel22 = new Leaderboard("time.22", "LEADERBOARD_ID_TIME_22");
	private static readonly Leaderboard bestTimeLevel23 = new Leaderboard("time.23", "LEADERBOARD_ID_TIME_23");
	private static readonly Leaderboard bestTimeLevel24 = new Leaderboard("time.24", "LEADERBOARD_ID_TIME_24");
	private static readonly Leaderboard bestTimeLevel25 = new Leaderboard("time.25", "LEADERBOARD_ID_TIME_25");
	private static readonly Leaderboard bestTimeLevel26 = new Leaderboard("time.26", "LEADERBOARD_ID_TIME_26");
	private static readonly Leaderboard bestTimeLevel27 = new Leaderboard("time.27", "LEADERBOARD_ID_TIME_27");
	private static readonly Leaderboard bestTimeLevel28 = new Leaderboard("time.28", "LEADERBOARD_ID_TIME_28");
	private static readonly Leaderboard bestTimeLevel29 = new Leaderboard("time.29", "LEADERBOARD_ID_TIME_29");
	private static readonly Leaderboard bestTimeLevel30 = new Leaderboard("time.30", "LEADERBOARD_ID_TIME_30");
	private static readonly Leaderboard bestTimeLevel31 = new Leaderboard("time.31", "LEADERBOARD_ID_TIME_31");
	private static readonly Leaderboard bestTimeLevel32 = new Leaderboard("time.32", "LEADERBOARD_ID_TIME_32");
	private static readonly Leaderboard bestTimeLevel33 = new Leaderboard("time.33", "LEADERBOARD_ID_TIME_33");
	private static readonly Leaderboard bestTimeLevel34 = new Leaderboard("time.34", "LEADERBOARD_ID_TIME_34");
	private static readonly Leaderboard bestTimeLevel35 = new Leaderboard("time.35", "LEADERBOARD_ID_TIME_35");
	private static readonly Leaderboard bestTimeLevel36 = new Leaderboard("time.36", "LEADERBOARD_ID_TIME_36");
	private static readonly Leaderboard bestTimeLevel37 = new Leaderboard("time.37", "LEADERBOARD_ID_TIME_37");
	private static readonly Leaderboard bestTimeLevel38 = new Leaderboard("time.38", "LEADERBOARD_ID_TIME_38");
	private static readonly Leaderboard bestTimeLevel39 = new Leaderboard("time.39", "LEADERBOARD_ID_TIME_39");
	private static readonly Leaderboard bestTimeLevel40 = new Leaderboard("time.40", "LEADERBOARD_ID_TIME_40");

	/// <summary>
	/// An iterator property, so each access builds a new enumerator that starts from the first
	/// entry. An entry declared above but not yielded here can never be found by GetByName.
	/// </summary>
	private static IEnumerable<Leaderboard> list {
		get {
			// Order matters only if two keys repeat, where the first yielded entry wins; with the
			// current distinct keys, any order gives the same result. It does set cost: "score.40"
			// is found at the 42nd step, while "time.40" walks all 82 entries.
			yield return highscoreInfiniteLevel;
			yield return highestWaveInfiniteLevel;
			yield return highscoreLevel1;
			yield return highscoreLevel2;
			yield return highscoreLevel3;
			yield return highscoreLevel4;
			yield return highscoreLevel5;
			yield return highscoreLevel6;
			yield return highscoreLevel7;
			yield return highscoreLevel8;
			yield return highscoreLevel9;
			yield return highscoreLevel10;
			yield return highscoreLevel11;
			yield return highscoreLevel12;
			yield return highscoreLevel13;
			yield return highscoreLevel14;
			yield return highscoreLevel15;
			yield return highscoreLevel16;
			yield return highscoreLevel17;
			yield return highscoreLevel18;
			yield return highscoreLevel19;
			yield return highscoreLevel20;
			yield return highscoreLevel21;
			yield return highscoreLevel22;
			yield return highscoreLevel23;
			yield return highscoreLevel24;
			yield return highscoreLevel25;
			yield return highscoreLevel26;
			yield return highscoreLevel27;
			yield return highscoreLevel28;
			yield return highscoreLevel29;
			yield return highscoreLevel30;
			yield return highscoreLevel31;
			yield return highscoreLevel32;
			yield return highscoreLevel33;
			yield return highscoreLevel34;
			yield return highscoreLevel35;
			yield return highscoreLevel36;
			yield return highscoreLevel37;
			yield return highscoreLevel38;
			yield return highscoreLevel39;
			yield return highscoreLevel40;
			// Time entries for levels 1 to 40 come after every score entry, so these lookups
			// always pass the 42 entries above first.
			yield return bestTimeLevel1;
			yield return bestTimeLevel2;
			yield return bestTimeLevel3;
			yield return bestTimeLevel4;
			yield return bestTimeLevel5;
			yield return bestTimeLevel6;
			yield return bestTimeLevel7;
			yield return bestTimeLevel8;
			yield return bestTimeLevel9;
			yield return bestTimeLevel10;
			yield return bestTimeLevel11;
			yield return bestTimeLevel12;
			yield return bestTimeLevel13;
			yield return bestTimeLevel14;
			yield return bestTimeLevel15;
			yield return bestTimeLevel16;
			yield return bestTimeLevel17;
			yield return bestTimeLevel18;
			yield return bestTimeLevel19;
			yield return bestTimeLevel20;
			yield return bestTimeLevel21;
			yield return bestTimeLevel22;
			yield return bestTimeLevel23;
			yield return bestTimeLevel24;
			yield return bestTimeLevel25;
			yield return bestTimeLevel26;
			yield return bestTimeLevel27;
			yield return bestTimeLevel28;
			yield return bestTimeLevel29;
			yield return bestTimeLevel30;
			yield return bestTimeLevel31;
			yield return bestTimeLevel32;
			yield return bestTimeLevel33;
			yield return bestTimeLevel34;
			yield return bestTimeLevel35;
			yield return bestTimeLevel36;
			yield return bestTimeLevel37;
			yield return bestTimeLevel38;
			yield return bestTimeLevel39;
			yield return bestTimeLevel40;
		}
	}

	/// <summary>
	/// Returns the identifier for an exact key match: "score.3" gives the level-3 score identifier.
	/// Neither case nor culture is ignored, so "Score.3" finds nothing.
	/// </summary>
	public static string GetByName(string name) {
		// First stops at the first match and throws InvalidOperationException when nothing
		// matches. A null argument also ends that way, because string.Equals(null) returns false.
		// Callers never get null or a fallback value.
		return list.First(leaderboard => leaderboard.name.Equals(name)).androidId;
	}
}
