/*
 * Toggles music or sound-effect mute in the save data, depending on type, and shows the on or off
 * sprite that matches the saved state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour
{
	public enum ButtonType
	{
		Sfx,
		Music
	}

	// Set in editor
	public Sprite onSprite;
	public Sprite offSprite;
	public ButtonType type;

	Image image;
	Button button;

	void Start()
	{
		image = GetComponent<Image>();
		button = GetComponent<Button>();

		button.onClick.AddListener(Toggle);
		// Sets the first sprite from the saved setting, before any click.
		UpdateSprite();
	}

	void Toggle()
	{
		if (type == ButtonType.Music)
		{
			Save.instance.ToggleMuteMusic();
		}
		else
		{
			Save.instance.ToggleMuteSfx();
		}

		UpdateSprite();
	}

	void UpdateSprite ()
	{
		if (type == ButtonType.Music)
		{
			image.sprite = Save.instance.IsMusicMuted() ? offSprite : onSprite;
		}
		else
		{
			image.sprite = Save.instance.IsSfxMuted() ? offSprite : onSprite;
		}
	}
}
