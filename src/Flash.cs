/*
 * Runs a coroutine that blends a UI Graphic's captured color toward white by a curve that starts
 * and ends at 0 and peaks at 1 at mid-duration. It restores the captured color after duration
 * seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Allows to apply a soft flash towards white on a Graphic, can be played several time in a row.
/// </summary>
public static class Flash
{
    private static readonly AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 4f) { tangentMode = 1 }, new Keyframe(1f, 0f, -4f, 0f) { tangentMode = 1 });

    public static Coroutine Do(Graphic graphic, float duration = 0.2f)
    {
        return graphic.StartCoroutine(Flash.InternalDo(graphic, duration));
    }

	public static Coroutine Do(MonoBehaviour coroutineManager, Graphic graphic, float duration = 0.2f)
	{
		// StartCoroutine needs an active behaviour, so a separate manager can run the flash when
		// the graphic's own object may be inactive.
		return coroutineManager.StartCoroutine(Flash.InternalDo(graphic, duration));
	}

    private static IEnumerator InternalDo(Graphic graphic, float duration)
    {
        Color currentColor = graphic.color;

        float current = 0f;

        do
        {
            // Example: red (1,0,0,1) at a quarter of the duration, where the curve gives 0.75,
            // becomes (1,0.75,0.75,1), and pure white at the peak.
            graphic.color = currentColor + (Color.white - currentColor) * Flash.curve.Evaluate(current / duration);

            current += Time.deltaTime;

            yield return null;
        } while (current < duration);

        graphic.color = currentColor;
    }
}
