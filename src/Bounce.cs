/*
 * Plays a short scale pop on a transform and then restores the captured scale. The two public
 * overloads differ only in which behaviour runs the coroutine; a separate manager can run it when
 * the target's own behaviour should not.
 */
using UnityEngine;
using System.Collections;

public static class Bounce
{
    private static readonly AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 4f) { tangentMode = 1 }, new Keyframe(1f, 0f, -4f, 0f) { tangentMode = 1 });

    public static Coroutine Do(MonoBehaviour mb, float intensity = 0.1f, float duration = 0.2f)
    {
        return mb.StartCoroutine(Bounce.Do(mb.transform, intensity, duration));
    }

	public static Coroutine Do(MonoBehaviour coroutineManager, MonoBehaviour mb, float intensity = 0.1f, float duration = 0.2f)
	{
		return coroutineManager.StartCoroutine(Bounce.Do(mb.transform, intensity, duration));
	}

    private static IEnumerator Do(Transform tr, float intensity, float duration)
    {
        Vector3 currentScale = tr.localScale;

        float current = 0f;

        do
        {
            // The curve starts and ends at 0 and peaks at 1 halfway, so intensity 0.1 with
            // duration 0.2 adds 0.1 to every axis about 0.1 seconds in.
            tr.localScale = currentScale + Vector3.one * Bounce.curve.Evaluate(current / duration) * intensity;

            current += Time.deltaTime;

            yield return null;
        } while (current < duration);

        tr.localScale = currentScale;
    }
}
