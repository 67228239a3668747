// Stand-in for the game engine's 2D physics (UnityEngine): bodies integrate velocity, forces,
// impulses, gravity, drag and mass; circle and box colliders touch and separate; the touched
// scripts get the collision and trigger messages; ray and line casts against those colliders.
// Plain: boxes are axis-aligned, one contact per touch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public class PhysicsMaterial2D : Object
	{
		public float bounciness;
		public float friction = 0.4f;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float gravityScale = 1f;
		public bool isKinematic;
		public bool simulated = true;
		public bool fixedAngle;
		internal Vector2 force;
		internal float torque;
		/// <summary>
		/// Setting position moves the transform at once here, whereas Unity sets the body's
		/// position and updates the transform after the next physics step.
		/// </summary>
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (isKinematic) return;
			if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
		}
		public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
		{
			if (isKinematic) return;
			// This impulse, and the torque applied in Step, are divided by mass. Unity divides a
			// turning push by the body's rotational inertia, which depends on its mass and the
			// shapes of its colliders.
			if (mode == ForceMode2D.Impulse) angularVelocity += t / mass * Mathf.Rad2Deg; else torque += t;
		}
		internal bool dynamic => !isKinematic && simulated;
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public PhysicsMaterial2D sharedMaterial;
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		internal Vector2 center => transform.TransformPoint(offset);
		internal abstract Vector2 halfExtents { get; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal float worldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
		internal override Vector2 halfExtents => new Vector2(worldRadius, worldRadius);
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		/// <summary>Half the box's bounds: exact for a box turned by a multiple of 90 degrees.</summary>
		internal override Vector2 halfExtents
		{
			get
			{
				var s = transform.lossyScale;
				float hx = size.x * Mathf.Abs(s.x) / 2, hy = size.y * Mathf.Abs(s.y) / 2, a = transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
				float c = Mathf.Abs(Mathf.Cos(a)), n = Mathf.Abs(Mathf.Sin(a));
				return new Vector2(c * hx + n * hy, n * hx + c * hy);
			}
		}
	}

	public struct ContactPoint2D
	{
		public Vector2 normal;
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Rigidbody2D rigidbody => collider.attachedRigidbody;
		public Transform transform => collider.transform;
		public GameObject gameObject => collider.gameObject;
		public Vector2 relativeVelocity { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Vector2 point;
		public float distance;
		public Collider2D collider;
		public Transform transform => collider == null ? null : collider.transform;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public struct LayerMask
	{
		/// <summary>
		/// The layer names are a fixed list here, while Unity reads them from the project's tag and
		/// layer settings.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Map", "Mob", "Projectile", "Player", "Pieces", "TriggerBumper" };
		public static int NameToLayer(string name) => Array.IndexOf(names, name);
		public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		public static bool queriesHitTriggers = true;
		public const int AllLayers = -1;
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();

		public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
		{
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
			else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}

		static List<Collider2D> Colliders() => UnityEngine.Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();

		internal static void Step(float dt)
		{
			foreach (var rb in UnityEngine.Object.FindObjectsOfType<Rigidbody2D>())
			{
				if (!rb.dynamic) { rb.force = Vector2.zero; rb.torque = 0; continue; }
				rb.velocity += (gravity * rb.gravityScale + rb.force / rb.mass) * dt;
				rb.velocity *= 1f / (1f + rb.drag * dt);
				rb.angularVelocity += rb.torque / rb.mass * Mathf.Rad2Deg * dt;
				rb.angularVelocity *= 1f / (1f + rb.angularDrag * dt);
				rb.force = Vector2.zero;
				rb.torque = 0;
				rb.position += rb.velocity * dt;
				if (!rb.fixedAngle && rb.angularVelocity != 0)
					rb.transform.rotation = Quaternion.Euler(0, 0, rb.transform.rotation.eulerAngles.z + rb.angularVelocity * dt);
			}
			var cols = Colliders();
			var now = new Dictionary<(Collider2D, Collider2D), bool>();
			var messages = new List<Action>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider2D a = cols[i], b = cols[j];
					Rigidbody2D ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
					if (ra == null && rbb == null || ra != null && ra == rbb) continue;
					if (ra != null && !ra.simulated || rbb != null && !rbb.simulated) continue;
					if (ignored.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !(ra != null && ra.dynamic) && !(rbb != null && rbb.dynamic)) continue;
					if (!Overlap(a, b, out Vector2 normal, out float depth)) continue;
					var key = (a, b);
					now[key] = trigger;
					bool was = touching.ContainsKey(key);
					if (trigger)
					{
						string m = was ? "OnTriggerStay2D" : "OnTriggerEnter2D";
						messages.Add(() => { Send(a, m, b); Send(b, m, a); });
						continue;
					}
					Vector2 va = ra != null ? ra.velocity : Vector2.zero, vb = rbb != null ? rbb.velocity : Vector2.zero;
					Resolve(ra, rbb, normal, depth, a, b);
					// Only a new contact sends a message here, whereas Unity also sends
					// OnCollisionStay2D to both sides on every step the contact lasts.
					if (!was)
					{
						var ca = new Collision2D { collider = b, relativeVelocity = vb - va, contacts = new[] { new ContactPoint2D { normal = -normal } } };
						var cb = new Collision2D { collider = a, relativeVelocity = va - vb, contacts = new[] { new ContactPoint2D { normal = normal } } };
						messages.Add(() => { Send(a, "OnCollisionEnter2D", ca); Send(b, "OnCollisionEnter2D", cb); });
					}
				}
			foreach (var old in touching)
			{
				if (now.ContainsKey(old.Key)) continue;
				Collider2D a = old.Key.Item1, b = old.Key.Item2;
				if (old.Value) messages.Add(() => { Send(a, "OnTriggerExit2D", b); Send(b, "OnTriggerExit2D", a); });
				else messages.Add(() =>
				{
					Send(a, "OnCollisionExit2D", new Collision2D { collider = b, contacts = new ContactPoint2D[0] });
					Send(b, "OnCollisionExit2D", new Collision2D { collider = a, contacts = new ContactPoint2D[0] });
				});
			}
			touching = now;
			foreach (var m in messages) m();
		}

		static void Send(Collider2D c, string message, object arg)
		{
			if (c == null || c.gameObject == null || c.gameObject.destroyed) return;
			if (c is Collider2D && arg is Collider2D other && other.destroyed) return;
			Host.Send(c.gameObject, message, arg);
			var rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject) Host.Send(rb.gameObject, message, arg);
		}

		/// <summary>Pushes the bodies apart along the normal (from a to b) and stops them along it.</summary>
		static void Resolve(Rigidbody2D ra, Rigidbody2D rb, Vector2 n, float depth, Collider2D a, Collider2D b)
		{
			float ia = ra != null && ra.dynamic ? 1f / ra.mass : 0f, ib = rb != null && rb.dynamic ? 1f / rb.mass : 0f;
			if (ia + ib == 0) return;
			if (ia > 0) ra.position -= n * (depth * ia / (ia + ib));
			if (ib > 0) rb.position += n * (depth * ib / (ia + ib));
			Vector2 va = ra != null ? ra.velocity : Vector2.zero, vb = rb != null ? rb.velocity : Vector2.zero;
			float vn = Vector2.Dot(vb - va, n);
			if (vn >= 0) return;
			float e = Mathf.Max(a.sharedMaterial?.bounciness ?? 0f, b.sharedMaterial?.bounciness ?? 0f);
			float j = -(1 + e) * vn / (ia + ib);
			if (ia > 0) ra.velocity -= n * (j * ia);
			if (ib > 0) rb.velocity += n * (j * ib);
			// Friction along the contact, at most friction times the normal impulse.
			Vector2 tangent = new Vector2(-n.y, n.x);
			float vt = Vector2.Dot((rb != null ? rb.velocity : Vector2.zero) - (ra != null ? ra.velocity : Vector2.zero), tangent);
			float mu = Mathf.Sqrt((a.sharedMaterial?.friction ?? 0.4f) * (b.sharedMaterial?.friction ?? 0.4f));
			float jt = Mathf.Clamp(-vt / (ia + ib), -mu * j, mu * j);
			if (ia > 0) ra.velocity -= tangent * (jt * ia);
			if (ib > 0) rb.velocity += tangent * (jt * ib);
		}

		/// <summary>True when the shapes overlap; normal points from a to b.</summary>
		internal static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
		{
			normal = Vector2.up; depth = 0;
			if (a is CircleCollider2D ca && b is CircleCollider2D cb)
			{
				Vector2 d = cb.center - ca.center;
				float r = ca.worldRadius + cb.worldRadius, m = d.magnitude;
				if (m >= r) return false;
				normal = m > 1e-5f ? d / m : Vector2.up;
				depth = r - m;
				return true;
			}
			if (a is CircleCollider2D c1 && b is BoxCollider2D b1) return CircleBox(c1, b1, out normal, out depth, 1);
			if (a is BoxCollider2D b2 && b is CircleCollider2D c2) return CircleBox(c2, b2, out normal, out depth, -1);
			Vector2 ac = a.center, bc = b.center, ah = a.halfExtents, bh = b.halfExtents;
			float ox = ah.x + bh.x - Mathf.Abs(bc.x - ac.x), oy = ah.y + bh.y - Mathf.Abs(bc.y - ac.y);
			if (ox <= 0 || oy <= 0) return false;
			if (ox < oy) { normal = new Vector2(Mathf.Sign(bc.x - ac.x), 0); depth = ox; }
			else { normal = new Vector2(0, Mathf.Sign(bc.y - ac.y)); depth = oy; }
			return true;
		}

		static bool CircleBox(CircleCollider2D c, BoxCollider2D b, out Vector2 normal, out float depth, float sign)
		{
			Vector2 cc = c.center, bc = b.center, h = b.halfExtents;
			float r = c.worldRadius;
			Vector2 local = cc - bc;
			Vector2 closest = new Vector2(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y));
			normal = Vector2.up; depth = 0;
			if (closest == local)
			{
				// Centre inside the box: out through the nearest side.
				float dx = h.x - Mathf.Abs(local.x), dy = h.y - Mathf.Abs(local.y);
				Vector2 outward = dx < dy ? new Vector2(Mathf.Sign(local.x), 0) : new Vector2(0, Mathf.Sign(local.y));
				depth = (dx < dy ? dx : dy) + r;
				normal = -outward * sign;
				return true;
			}
			Vector2 diff = local - closest;
			float m = diff.magnitude;
			if (m >= r) return false;
			depth = r - m;
			normal = -(diff / m) * sign;
			return true;
		}

		/// <summary>
		/// The default mask here lets every layer be hit, whereas Unity's default leaves out the
		/// Ignore Raycast layer. The two Linecast methods below differ from Unity in the same way.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers)
		{
			return Cast(origin, direction.normalized, distance, layerMask).FirstOrDefault();
		}
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = AllLayers)
		{
			return Cast(start, (end - start).normalized, (end - start).magnitude, layerMask).FirstOrDefault();
		}
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = AllLayers)
		{
			return Cast(start, (end - start).normalized, (end - start).magnitude, layerMask).ToArray();
		}

		static IEnumerable<RaycastHit2D> Cast(Vector2 o, Vector2 d, float max, int mask)
		{
			var hits = new List<RaycastHit2D>();
			if (d == Vector2.zero) return hits;
			foreach (var c in Colliders())
			{
				if ((mask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && !queriesHitTriggers) continue;
				float t;
				if (!(c is CircleCollider2D cc ? RayCircle(o, d, cc.center, cc.worldRadius, out t) : RayBox(o, d, c.center, c.halfExtents, out t))) continue;
				if (t > max) continue;
				hits.Add(new RaycastHit2D { point = o + d * t, distance = t, collider = c });
			}
			return hits.OrderBy(h => h.distance);
		}

		static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
		{
			Vector2 m = o - c;
			float b = Vector2.Dot(m, d), cc = Vector2.Dot(m, m) - r * r;
			t = 0;
			if (cc <= 0) return true;
			if (b > 0) return false;
			float disc = b * b - cc;
			if (disc < 0) return false;
			t = -b - Mathf.Sqrt(disc);
			return true;
		}

		static bool RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 h, out float t)
		{
			Vector2 min = c - h, max = c + h;
			t = 0;
			if (o.x >= min.x && o.x <= max.x && o.y >= min.y && o.y <= max.y) return true;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 2; i++)
			{
				float oi = o[i], di = d[i], lo = min[i], hi = max[i];
				if (Mathf.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return false; continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			if (tmin > tmax || tmax < 0) return false;
			t = tmin;
			return true;
		}
	}
}
