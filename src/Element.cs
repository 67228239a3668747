/*
 * Base for physics scene objects: caches its Rigidbody2D, reparents under the camera's parent on
 * Awake, applies shockwaves as impulses and destroys itself on Reset.
 */
using UnityEngine;

public abstract class Element : Resetable
{
	public Rigidbody2D r2D { get; protected set; }

	protected virtual void Awake()
	{
		r2D = GetComponent<Rigidbody2D>();
		transform.SetParent(Camera2D.instance.transform.parent);
	}

	public virtual void ApplyShockwave(Vector2 force)
	{
		r2D.AddForce(force, ForceMode2D.Impulse);
	}

    public override void Reset()
    {
		Destroy(gameObject);
    }

    public abstract void OnHooked();

    public abstract void OnUnhooked();
}
