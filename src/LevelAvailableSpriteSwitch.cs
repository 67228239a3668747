/*
 * Sets this object's Image to the available or unavailable sprite once, at Start, from the save. A
 * world number above Save.TOTAL_WORLD is checked as the endless level, not as a regular world.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelAvailableSpriteSwitch : MonoBehaviour
{
	public Sprite availableSprite;
	public Sprite unavailableSprite;
	public int world;

	private void Start()
	{
		if (world > Save.TOTAL_WORLD) // infinite world
		{
			GetComponent<Image>().sprite = Save.instance.IsInfiniteLevelAvailable() ? availableSprite : unavailableSprite;
		}
		else
		{
			GetComponent<Image>().sprite = Save.instance.IsWorldAvailable(world) ? availableSprite : unavailableSprite;
		}
	}
}
