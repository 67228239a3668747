/*
 * Credits screen. Start wires each button to a handler that plays a click sound tied to that
 * button's transform. The home handler then returns to the Main scene through the loading screen,
 * and the others open an external link. Escape in Update takes the same home path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Credits : MonoBehaviour
{
    public Button homeButton;
    public Button charlieButton;
    public Button lyButton;
    public Button titiButton;
    public Button pitchButton;

    // Use this for initialization
    void Start()
    {
        // Every button field must be assigned in the Inspector, or Start throws and the remaining
        // listeners are never added.
        homeButton.onClick.AddListener(OnHome);
        charlieButton.onClick.AddListener(OnCharlie);
        lyButton.onClick.AddListener(OnLy);
        titiButton.onClick.AddListener(OnTiti);
        pitchButton.onClick.AddListener(OnPitch);
    }

	private void Update() {
		// GetKeyDown is true only on the frame of the press, so one Escape press requests the Main
		// load once.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnHome();
		}
	}
	
	private void OnHome()
    {
        FMODUtils.Play(Sounds.uiBtnHome, false, homeButton.transform);
        LoadingScreen.instance.Load("Main");
    }

    private void OnCharlie()
    {
        FMODUtils.Play(Sounds.uiBtnValidation, false, charlieButton.transform);
        Application.OpenURL("https://twitter.com/credits_member_one");
    }

    private void OnLy()
    {
        FMODUtils.Play(Sounds.uiBtnValidation, false, lyButton.transform);
        Application.OpenURL("https://twitter.com/credits_member_two");
    }

    private void OnTiti()
    {
        FMODUtils.Play(Sounds.uiBtnValidation, false, titiButton.transform);
        Application.OpenURL("https://twitter.com/credits_member_three");
    }

    private void OnPitch()
    {
        FMODUtils.Play(Sounds.uiBtnValidation, false, pitchButton.transform);
        Application.OpenURL("https://twitter.com/credits_member_four");
    }
}
