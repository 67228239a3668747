/*
 * Sets up one level-select button at Start from the saved data for its 1-based level. This covers
 * the world's outline color, the level's number within its world, three medal images and the
 * background sprite. Levels are grouped into worlds of Save.LEVEL_COUNT_PER_WORLD, and levelColors
 * is indexed by zero-based world. A click asks LoadingScreen to load the scene named "level" plus
 * the number.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
	public int level;
	public Outline outline;
	public Text text;
	public Image completed;
	public Image score;
	public Image time;
	public Image availableStateImage;
	public Image otherStatesImage;
	public Image giftImage;
	public Sprite emptyMedalSprite;
	public Sprite medalSprite;
	public Sprite emptyLevelSprite;
	public Color[] levelColors;
	public Sprite[] completeLevelSprites;

	private Button button;

	private void Start()
	{
		// Zero-based world index. If LEVEL_COUNT_PER_WORLD were 10, level 10 would give 0 and
		// level 11 would give 1.
		outline.effectColor = levelColors[(level - 1) / Save.LEVEL_COUNT_PER_WORLD];
		// The level number within its world. With 10 per world, level 23 gives 23 - 20 = 3 and is
		// shown as "3.".
		text.text = (level - ((level - 1) / Save.LEVEL_COUNT_PER_WORLD * Save.LEVEL_COUNT_PER_WORLD)).ToString(CultureInfo.InvariantCulture) + ".";
		availableStateImage.gameObject.SetActive(false);
		otherStatesImage.gameObject.SetActive(true);

		button = GetComponent<Button>();
		button.interactable = true;

		LevelData data = Save.instance.GetLevel(level);
		// With no saved data all medals are empty. An available level shows the plain available
		// image; a locked one is disabled and shows the empty sprite.
		if (data == null)
		{
			SetMedalSprite(completed, true);
			SetMedalSprite(score, true);
			SetMedalSprite(time, true);

			if (Save.instance.IsLevelAvailable(level))
			{
				availableStateImage.gameObject.SetActive(true);
				otherStatesImage.gameObject.SetActive(false);
			}
			else
			{
				button.interactable = false;
				SetLevelSprite(0);
			}
		}
		else
		{
			SetMedalSprite(completed, false);
			SetMedalSprite(score, !data.hasScoreMedal);
			SetMedalSprite(time, !data.hasTimeMedal);

			SetLevelSprite(data.medalCount);
		}

		otherStatesImage.SetNativeSize();

		// The listener is also added to disabled buttons; a non-interactable Button does not fire
		// onClick.
		button.onClick.AddListener(StartLevel);
	}

	private void StartLevel()
	{
		// Load returns false while another load is running, so the sound plays only when this
		// click starts a load.
		if (LoadingScreen.instance.Load("level" + level))
		{
			FMODUtils.Play(Sounds.uiBtnLevel, transform: transform);
		}
	}

	private void SetMedalSprite(Image img, bool empty)
	{
		if (empty)
		{
			img.sprite = emptyMedalSprite;
			img.color = levelColors[(level - 1) / Save.LEVEL_COUNT_PER_WORLD];
		}
		else
		{
			img.sprite = medalSprite;
			img.color = Color.white;
		}
	}

	private void SetLevelSprite(int medalCount)
	{
		giftImage.gameObject.SetActive(false);

		if (medalCount == 0)
		{
			otherStatesImage.sprite = emptyLevelSprite;
			otherStatesImage.color = levelColors[(level - 1) / Save.LEVEL_COUNT_PER_WORLD];

			// The last level of each world shows the gift image while it has no medals.
			if (level % Save.LEVEL_COUNT_PER_WORLD == 0)
			{
				giftImage.gameObject.SetActive(true);
				giftImage.color = levelColors[(level - 1) / Save.LEVEL_COUNT_PER_WORLD];
			}
		}
		else
		{
			// Indexed by medalCount - 1, so the array needs one sprite per possible nonzero medal
			// count.
			otherStatesImage.sprite = completeLevelSprites[medalCount - 1];
			otherStatesImage.color = Color.white;
		}
	}
}
