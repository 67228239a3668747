/*
 * Rate-limits ads. Trigger arms a one-shot flag that Show consumes. Show plays an ad only once 180
 * seconds of unscaled time have passed since lastAd, and each IncrementDisplay call moves lastAd
 * 10 seconds earlier.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads
{
    // Ad every 3 minutes
    private const int AD_TIMER = 180;
    private const int AD_INCREMENT = 10;

    private static bool trigger;
    private static float lastAd;
    
    public static void Trigger() {
        trigger = true;
    }

    public static void IncrementDisplay() {
        lastAd -= AD_INCREMENT;
    }

    public static IEnumerator Show() {
        if(!trigger) {
            yield break;
        }

        // The flag clears even when the timer blocks the ad, so each Trigger gives at most one
        // attempt.
        trigger = false;

        float now = Time.unscaledTime;
        if(now - lastAd < AD_TIMER) {
            yield break;
        }

        if(Advertisement.IsReady()) {
            Advertisement.Show();
            KPI.DisplayAd();
            while(Advertisement.isShowing) {
                yield return null;
            }
            lastAd = Time.unscaledTime;
        }

    }
}
