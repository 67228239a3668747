/*
 * Plays the mob-left UI sound positioned at this object's transform.
 */
using UnityEngine;

public class MobsLeftArrow : MonoBehaviour
{

	private void PlayArrowSound()
	{
		FMODUtils.Play(Sounds.uiMobLeft, transform: transform);
	}
}
