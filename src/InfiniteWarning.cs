/*
 * Warning marker whose Warn fires an animation trigger; Reset cycles the GameObject off and on.
 */
using UnityEngine;

public class InfiniteWarning : Resetable
{
	private Animator animator;
	
	private void Awake()
	{
		animator = GetComponent<Animator>();
	}
	
	public void Warn()
	{
		animator.SetTrigger("Warn");
	}
	
	public override void Reset()
	{
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}
}
