/*
 * Recording toggle for Everyplay. Start hides the button where recording is unsupported. Otherwise
 * a click either starts recording or stops it and opens the sharing modal, swapping the sprite to
 * match; CompleteRecord ends a running recording the same way.
 */
using UnityEngine;
using UnityEngine.UI;

public class EveryplayButton : MonoBehaviour {
    public Sprite onSprite;
    public Sprite offSprite;

    public static EveryplayButton instance { get; private set; }

    private Image image;
    private Button button;

    /// <summary>
    /// instance is set in Awake, but image and button are only fetched in Start, so Toggle must not
    /// run before Start.
    /// </summary>
    void Awake() {
        instance = this;
    }

	// Use this for initialization
	void Start () {
        image = GetComponent<Image>();
        button = GetComponent<Button>();

        if(Everyplay.IsRecordingSupported()) {
            button.onClick.AddListener(Toggle);
            image.sprite = offSprite;
        } else {
            gameObject.SetActive(false);
        }
	}
	
    private void Toggle() {
        if (Everyplay.IsRecording())
        {
            GameState.instance.UpdateMeta();
            Everyplay.StopRecording();
            Everyplay.ShowSharingModal();
            image.sprite = offSprite;
        }
        else
        {
            Everyplay.StartRecording();
            image.sprite = onSprite;
        }
    }

    public void CompleteRecord() {
        // With no recording running, this leaves the sprite and the recording state unchanged.
        if (Everyplay.IsRecording()) Toggle();
    }
}
