/*
 * Activates the mob passed to Spawn and plays the spawn sound at the portal. Neither public field
 * is read in this class.
 */
using System.Collections.Generic;
using UnityEngine;

public class MobPortal : MonoBehaviour {

	public bool flying;
	public List<int> unusedForWaves;

	public void Spawn(Mob mob) {
		mob.gameObject.SetActive(true);
		FMODUtils.Play(Sounds.bananaSpawn, transform: transform);
	}

}
