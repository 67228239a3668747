/*
 * Drives the world selection screen: a horizontal strip with one page per unlocked world, plus one
 * for endless mode when it is unlocked, snapped by ScrollRectSnap. Each LateUpdate turns the
 * strip's scroll offset into five weights, ratio1 to ratio5. These fade the backgrounds and fixed
 * level groups, slide the decor pieces, hide pages that are out of view or locked, and record the
 * centered page in static startOnWorld, so the screen reopens on it. The screen also cycles the
 * displayed character and saves it as preferred when it is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class Levels : MonoBehaviour
{
	[Range(0, 1)]
	public float tween = 0.25f;
	public RectTransform decor1;
	public RectTransform decor2;
	public RectTransform decor3;
	public RectTransform decor4;
	public RectTransform decor5;
	public RectTransform content;
	public RectTransform world1;
	public RectTransform world2;
	public RectTransform world3;
	public RectTransform world4;
	public RectTransform world5;
	public Button button1;
	public Button button2;
	public Button button3;
	public Button button4;
	public Button button5;
	public Button previousKtButton;
	public Button nextKtButton;
	public Button homeButton;
	public RectTransform ktPlaceHolder;
	public RectTransform questionMark;
	public Animator pouf;
	public Image bg1;
	public Image bg2;
	public Image bg3;
	public Image bg4;
	public Image bg5;
	public GlobalAlpha fixedLevel1;
	public GlobalAlpha fixedLevel2;
	public GlobalAlpha fixedLevel3;
	public GlobalAlpha fixedLevel4;
	public GlobalAlpha fixedLevel5;
	public ScrollRectSnap scrollRectSnap;
	public Text medalText;
	public Image allMedalsSprite;
	public Image giftSprite;
	
	/// <summary>
	/// 0 means unset, and Start replaces it with the last available page. Being static, it keeps
	/// the centered page across scene loads.
	/// </summary>
	public static int startOnWorld = 0;
	private Vector3 position;
	/// <summary>
	/// Rest positions of the decor pieces, captured in Start before LateUpdate moves them;
	/// SetPosition offsets from these.
	/// </summary>
	private Vector3 position1, position2, position3, position4, position5;
	/// <summary>
	/// Per-page weights between 0 and 1, each 1 when its page is centered.
	/// </summary>
	private float ratio1, ratio2, ratio3, ratio4, ratio5;
	private int selectedKt;
	/// <summary>
	/// Unlocked world count, plus one when endless mode is unlocked; it sets the page count and
	/// limits GoTo.
	/// </summary>
	private int availableWorlds;

	private void Start()
	{
		Haapi.Unpause();

		position1 = decor1.transform.localPosition;
		position2 = decor2.transform.localPosition;
		position3 = decor3.transform.localPosition;
		position4 = decor4.transform.localPosition;
		position5 = decor5.transform.localPosition;
		medalText.text = Save.instance.GetMedalCount() + "/" + Save.instance.GetNextRewardMedalCount();

		if (Save.instance.GetMedalCount() == Save.TOTAL_MEDAL)
		{
			allMedalsSprite.gameObject.SetActive(true);
			giftSprite.gameObject.SetActive(false);
		}
		else
		{
			allMedalsSprite.gameObject.SetActive(false);
			giftSprite.gameObject.SetActive(true);
		}

		selectedKt = Save.instance.GetPreferredPlayer();
		availableWorlds = Save.instance.GetAvailableWorldCount();
		if (Save.instance.IsInfiniteLevelAvailable())
		{
			availableWorlds++;
		}

		if (startOnWorld == 0)
		{
			startOnWorld = availableWorlds;
		}

		// The strip is one decor width wide per page.
		content.sizeDelta = new Vector2(availableWorlds * decor1.sizeDelta.x, content.sizeDelta.y);
		scrollRectSnap.SetScreenCount(availableWorlds);

		button1.onClick.AddListener(() => GoTo(1));
		button2.onClick.AddListener(() => GoTo(2));
		button3.onClick.AddListener(() => GoTo(3));
		button4.onClick.AddListener(() => GoTo(4));
		button5.onClick.AddListener(() => GoTo(5));
		previousKtButton.onClick.AddListener(PreviousKT);
		nextKtButton.onClick.AddListener(NextKT);
		homeButton.onClick.AddListener(OnHome);

		// false skips the sound and puff effect for the initial character display.
		UpdateSelectedKt(false);

		Vector3 position = content.transform.localPosition;
		// Centers page startOnWorld. With page width W and startOnWorld 3, x is -2.5W, which
		// LateUpdate maps to position 0.5 and ratio3 = 1.
		position.x = decor1.sizeDelta.x * (.5f - startOnWorld);
		content.transform.localPosition = position;

		// Called directly so the fades and visibility match the start page before the first frame
		// is drawn.
		LateUpdate();
	}

	private void GoTo(int world)
	{
		// Pages beyond availableWorlds play a refusal sound; choosing the page already centered
		// does nothing.
		if (world > availableWorlds)
		{
			FMODUtils.Play(Sounds.uiBtnScrollNo);
		}
		else if (startOnWorld != world)
		{
			// ScrollRectSnap takes a zero-based page index.
			scrollRectSnap.SetTargetH(world - 1);
			FMODUtils.Play(Sounds.uiBtnScroll);
		}
	}

	private void OnHome()
	{
		FMODUtils.Play(Sounds.uiBtnHome, transform: homeButton.transform);
		LoadingScreen.instance.Load("Main");
	}

	private void PreviousKT()
	{
		selectedKt--;
		if (selectedKt < 0)
		{
			selectedKt = 3;
		}
		UpdateSelectedKt();
	}

	private void NextKT()
	{
		selectedKt++;
		if (selectedKt == Save.AVAILABLE_KT)
		{
			selectedKt = 0;
		}
		UpdateSelectedKt();
	}

	private void UpdateSelectedKt(bool addPouf = true)
	{
		if (addPouf)
		{
			FMODUtils.Play(Sounds.uiKingSelection);
		}

		// The placeholder must hold a child, which is replaced by the new character prefab loaded
		// by index.
		Destroy(ktPlaceHolder.GetChild(0).gameObject);

		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/LevelSelect/kt" + selectedKt));
		go.transform.SetParent(ktPlaceHolder, false);

		// A locked character is shown as a black silhouette with a question mark and is not saved
		// as preferred.
		if (!Save.instance.IsPlayerAvailable(selectedKt))
		{
			go.GetComponent<Image>().color = Color.black;
			questionMark.gameObject.SetActive(true);
		}
		else
		{
			Save.instance.SetPreferredPlayer(selectedKt);
			questionMark.gameObject.SetActive(false);
		}

		pouf.gameObject.SetActive(addPouf);
		if (addPouf)
		{
			pouf.SetTrigger("pouf");
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnHome();
		}
	}

	private void LateUpdate()
	{
		// Maps the scroll offset so that page n centered gives (n - 1) / 4. For page 2, x is
		// -1.5W, so (1.5W - 0.5W) / 4W = 0.25.
		float position = (-content.transform.localPosition.x - decor1.sizeDelta.x * .5f) / (decor1.sizeDelta.x * 4);
		// Each weight is 1 at its page's center and falls to 0 one page away. The first and last
		// weights are one-sided, so they stay at 1 when the strip is scrolled past either end.
		ratio1 = Mathf.Clamp01(1 - position / 0.25f);
		ratio2 = Mathf.Clamp01(1 - Mathf.Abs(position - 0.25f) / 0.25f);
		ratio3 = Mathf.Clamp01(1 - Mathf.Abs(position - 0.5f) / 0.25f);
		ratio4 = Mathf.Clamp01(1 - Mathf.Abs(position - 0.75f) / 0.25f);
		ratio5 = Mathf.Clamp01((position - 0.75f) / 0.25f);

		// The first weight above 0.5 wins. Exactly halfway between two pages both are 0.5, so
		// startOnWorld keeps its previous value.
		if (ratio1 > .5f)
		{
			startOnWorld = 1;
		}
		else if (ratio2 > .5f)
		{
			startOnWorld = 2;
		}
		else if (ratio3 > .5f)
		{
			startOnWorld = 3;
		}
		else if (ratio4 > .5f)
		{
			startOnWorld = 4;
		}
		else if (ratio5 > .5f)
		{
			startOnWorld = 5;
		}

		SetPosition(decor1, ratio1, tween, position1);
		SetPosition(decor2, ratio2, tween, position2);
		SetPosition(decor3, ratio3, tween, position3);
		SetPosition(decor4, ratio4, tween, position4);
		// The fifth decor piece moves down instead of up as it fades.
		SetPosition(decor5, ratio5, tween, position5, true);

		SetAlpha(bg1, ratio1);
		SetAlpha(bg2, ratio2);
		SetAlpha(bg3, ratio3);
		SetAlpha(bg4, ratio4);
		SetAlpha(bg5, ratio5);

		SetAlpha(fixedLevel1, ratio1);
		SetAlpha(fixedLevel2, ratio2);
		SetAlpha(fixedLevel3, ratio3);
		SetAlpha(fixedLevel4, ratio4);
		SetAlpha(fixedLevel5, ratio5);

		// These calls run after SetPosition and SetAlpha, so they decide the final state. They
		// also hide pages beyond availableWorlds.
		decor1.gameObject.SetActive(!Mathf.Approximately(ratio1, 0));
		world1.gameObject.SetActive(!Mathf.Approximately(ratio1, 0));
		decor2.gameObject.SetActive(availableWorlds > 1 && !Mathf.Approximately(ratio2, 0));
		world2.gameObject.SetActive(availableWorlds > 1 && !Mathf.Approximately(ratio2, 0));
		decor3.gameObject.SetActive(availableWorlds > 2 && !Mathf.Approximately(ratio3, 0));
		world3.gameObject.SetActive(availableWorlds > 2 && !Mathf.Approximately(ratio3, 0));
		decor4.gameObject.SetActive(availableWorlds > 3 && !Mathf.Approximately(ratio4, 0));
		world4.gameObject.SetActive(availableWorlds > 3 && !Mathf.Approximately(ratio4, 0));
		decor5.gameObject.SetActive(availableWorlds > 4 && !Mathf.Approximately(ratio5, 0));
		world5.gameObject.SetActive(availableWorlds > 4 && !Mathf.Approximately(ratio5, 0));
	}

	private static void SetPosition(RectTransform img, float ratio, float tween, Vector3 basePosition, bool reverse = false)
	{
		// Inverted so the offset grows as the weight drops. Weight 1 keeps the rest position;
		// weight 0.5 with tween 0.25 shifts by 0.125 of the height; weight 0 hides the piece.
		ratio = 1 - ratio;
		if (Mathf.Approximately(ratio, 1))
		{
			img.gameObject.SetActive(false);
		}
		else
		{
			img.gameObject.SetActive(true);
			img.transform.localPosition = reverse ? basePosition - Vector3.up * ratio * img.rect.height * tween : basePosition + Vector3.up * ratio * img.rect.height * tween;
		}
	}

	private static void SetAlpha(Image bg, float ratio)
	{
		// Alpha equals the weight, and the object is disabled at zero so fully faded images are
		// skipped.
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, ratio);
		bg.gameObject.SetActive(!Mathf.Approximately(ratio, 0));
	}

	private static void SetAlpha(GlobalAlpha fixedLevel, float ratio)
	{
		fixedLevel.Apply(ratio);
		fixedLevel.gameObject.SetActive(!Mathf.Approximately(ratio, 0));
	}
}
