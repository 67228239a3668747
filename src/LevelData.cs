/*
 * Holds one level's saved progress: medals, best score and best time. MergeWith folds another
 * record into this one, keeping the better value of each field and reporting whether anything
 * changed.
 */
using Newtonsoft.Json;

public class LevelData
{
    public int id;
    public bool hasScoreMedal;
    public bool hasTimeMedal;
    public int highScore;
    public int bestTime;

    public LevelData(int id)
    {
        this.id = id;
    }

    #region Properties

    /// <summary>
    /// Counts one base medal plus one per earned flag, so it ranges from 1 to 3; it is left out of
    /// the JSON because it derives from the flags.
    /// </summary>
    [JsonIgnore]
    public int medalCount
    {
        get
        {
            return 1 + (hasScoreMedal ? 1 : 0) + (hasTimeMedal ? 1 : 0);
        }
    }

    #endregion

    public bool MergeWith(LevelData level)
    {
        bool save = false;
        if (level.hasScoreMedal && !this.hasScoreMedal)
        {
            save = true;
            this.hasScoreMedal = true;
        }
        if (level.hasTimeMedal && !this.hasTimeMedal)
        {
            save = true;
            this.hasTimeMedal = true;
        }
        if (level.highScore > this.highScore)
        {
            save = true;
            this.highScore = level.highScore;
        }
        // A lower time counts as better, the opposite of highScore.
        if (level.bestTime < this.bestTime)
        {
            save = true;
            this.bestTime = level.bestTime;
        }
        return save;
    }
}
