/*
 * Plays the Sounds member named by the string; an unknown name throws.
 */
using UnityEngine;

public class UISoundPlayer : MonoBehaviour
{
	public void Play(string sound)
	{
		FMODUtils.Play((Sounds)System.Enum.Parse(typeof(Sounds), sound), false, transform);
	}
}
