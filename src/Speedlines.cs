/*
 * Registers the global instance in Awake and then hides itself until another script activates it.
 */
using UnityEngine;

public class Speedlines : MonoBehaviour {

	public static Speedlines instance { get; private set; }

	void Awake () {
		instance = this;
		gameObject.SetActive(false);
	}
}
