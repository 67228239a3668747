/*
 * Keeps a text block fixed on one side as its width changes, by moving the rect by half the change
 * in width.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class TextAlign : MonoBehaviour
{
	// Set in editor
	public TextAlignment value;

	RectTransform rectTransform;
	Text text;
	Vector2 initialPosition;
	float initialTextWidth;

	void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		text = GetComponentInChildren<Text>();

		initialPosition = rectTransform.anchoredPosition;
		initialTextWidth = text.preferredWidth;
	}

	void Update()
	{
		float delta = text.preferredWidth - initialTextWidth;
		Vector2 newPosition = initialPosition;
		// For example, when the text grows by 40, Right moves x by −20, Left by +20 and Center not
		// at all.
		newPosition.x = initialPosition.x - delta * 0.5f * (value == TextAlignment.Center ? 0 : (value == TextAlignment.Right) ? 1 : -1);
		rectTransform.anchoredPosition = newPosition;
	}
}
