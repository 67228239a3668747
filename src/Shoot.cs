/*
 * Runs a grappling line from a source object. Grap fires the tip toward a target, and each physics
 * step either advances the tip with a linecast against hookable layers or, once attached, pulls
 * the bodies together with a force that grows with line length. middlePoints holds bend points,
 * ordered from tip to source, where the line wraps around box colliders on the map layer;
 * CheckMiddlePoints adds them when a segment gets blocked and drops them when it clears. Update
 * draws tip, bends and source through the LineRenderer. Init(source) must run before Grap, and
 * Stop deactivates the object, halting all updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Shoot : MonoBehaviour
{
    #region Constants

    private const float MAX_DISTANCE = 300f;

    /// <summary>
    /// Hooking an object on these layers makes the tip follow it each frame.
    /// </summary>
    private static readonly string[] movingHookedLayers = new[]
    {
        "Mob",
        "Projectile"
    };
    private static readonly string[] hookableLayers = new[]
    {
        "Map",
        "Mob",
        "Projectile"
    };
    /// <summary>
    /// Only these layers bend the line and block the straight-line checks.
    /// </summary>
    private static readonly string[] lineBreakLayers = new[]
    {
        "Map"
    };

    #endregion

    #region Public attributes

    public event Action OnConnected;

    public float shootSpeed = 40f;
    /// <summary>
    /// The pull force is baseElasticity plus line length times elasticity; with the defaults, 10
    /// units of line give 20 + 50 = 70.
    /// </summary>
    public float elasticity = 5f;
    public float baseElasticity = 20f;
    /// <summary>
    /// 0 gives both bodies full force, 1 gives each half, and any other value splits it by mass
    /// (see ApplyHook).
    /// </summary>
    public int forceMode = 2;
    /// <summary>
    /// Seconds over which the pull ramps up after attaching.
    /// </summary>
    public float smoothElasticity = 0.5f;

    #endregion

    #region Private attributes

    private GameObject source;
    private Rigidbody2D sourceRigidbody;
    /// <summary>
    /// Set while the tip is flying; cleared on a hit, when connectedTransform takes over.
    /// </summary>
    private Vector2? direction;
    private LineRenderer lineRenderer;

    /// <summary>
    /// Bend points between tip and source, with index 0 nearest the tip.
    /// </summary>
    private IList<Vector3> middlePoints;

    #region Moving hook

    /// <summary>
    /// The hit point in the hooked object's local space, so the tip moves with that object.
    /// </summary>
    private Vector3 positionOffset;
    private Transform connectedTransform;
    private Rigidbody2D connectedTransformRigidbody;

    #endregion

    #region Line bend

    /// <summary>
    /// Positions from the previous physics step; the side of a new segment they lie on decides
    /// which collider corners become bend points.
    /// </summary>
    private Vector3 previousSourcePosition;
    private Vector3 previousPosition;

    #endregion

    #region Smooth elasticity

    private float currentSmoothElasticity;

    #endregion

    #endregion

    #region Properties

    public static Shoot instance
    {
        get;
        private set;
    }

    #region Private properties

    /// <summary>
    /// Built on each access from the layer names; masking with 31 keeps the shift within an int's
    /// 32 bits.
    /// </summary>
    private static int hookableLayerMask
    {
        get
        {
            var mask = 0;
            foreach (var layer in hookableLayers)
            {
                mask |= 1 << (LayerMask.NameToLayer(layer) & 31);
            }
            return mask;
        }
    }

    private static int lineBreakLayerMask
    {
        get
        {
            var mask = 0;
            foreach (var layer in lineBreakLayers)
            {
                mask |= 1 << (LayerMask.NameToLayer(layer) & 31);
            }
            return mask;
        }
    }

    #endregion

    #endregion

    public void Init(GameObject source)
    {
        instance = this;
        this.source = source;
        sourceRigidbody = source.GetComponent<Rigidbody2D>();
    }

    public bool IsConnectedTo(Transform t)
    {
        return connectedTransform == t;
    }

    /// <summary>
    /// The point the source is pulled toward: the bend nearest the source, or the tip when the line
    /// is straight.
    /// </summary>
    public Vector3 LastPoint()
    {
        return middlePoints.Any() ? middlePoints.Last() : transform.position;
    }

    /// <summary>
    /// The point a hooked body is pulled toward: the bend nearest the tip, or the source when the
    /// line is straight.
    /// </summary>
    public Vector3 FirstPoint()
    {
        return middlePoints.Any() ? middlePoints.First() : source.transform.position;
    }

    #region MonoBehaviour

    private void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.useWorldSpace = true;
        middlePoints = new List<Vector3>();

        // Stop hides the object so nothing updates before Grap; Init needs lineRenderer and
        // middlePoints created above.
        Stop();
        Init();
    }

    private void FixedUpdate()
    {
        if (IsHooked())
        {
            ApplyHook();
        }
        else
        {
            MoveHook();
        }

        // Bend points are updated on every step, whether the tip is flying or hooked.
        CheckMiddlePoints();
    }

    private void Update()
    {
        // On moving targets the offset eases toward the pivot, keeping about 93% per frame at 60
        // frames per second (1 − 4/60).
        if (IsHooked() && IsMovingHookable(connectedTransform.gameObject.layer))
        {
            positionOffset = Vector2.Lerp(positionOffset, Vector2.zero, Time.deltaTime * 4f);
            transform.position = connectedTransform.TransformPoint(positionOffset);
        }

        var allPoints = GetAllPoints();
        // Vertices run from the tip through the bend points to the source.
        lineRenderer.SetVertexCount(allPoints.Count);
        var i = 0;
        foreach (var point in allPoints)
        {
            lineRenderer.SetPosition(i++, point);
        }
    }

    #endregion

    #region Behavior

    private void MoveHook()
    {
        // direction must already be set, as Grap does; the tip advances shootSpeed ×
        // fixedDeltaTime per step, e.g. 0.8 units at 40 with a 0.02 s step.
        var distance = shootSpeed * Time.fixedDeltaTime;
        var to = transform.position + (direction.Value * distance).To3D();

        var hit = Raycast(transform.position, to);
        if (hit)
        {
            // On a hit the tip stops at the contact point and switches to hooked mode by clearing
            // direction and setting connectedTransform.
            to = hit.point.To3D();
            direction = null;
            connectedTransform = hit.transform;
            connectedTransformRigidbody = connectedTransform.GetComponent<Rigidbody2D>();

            // OnConnected fires before the offset is stored and before the tip is moved to the hit
            // point.
            if (OnConnected != null)
            {
                OnConnected();
            }

            positionOffset = connectedTransform.InverseTransformPoint(to);

            var element = connectedTransform.GetComponent<Element>();
            if (element != null)
            {
                element.OnHooked();
            }
        }

        transform.position = to;
    }

    private void ApplyHook()
    {
        transform.position = connectedTransform.TransformPoint(positionOffset);

        var totalDistance = GetTotalDistance();
        // For the first smoothElasticity seconds the length is scaled from 0.3 up to 1, so a fresh
        // hook pulls gently; the result is always capped at MAX_DISTANCE.
        if (currentSmoothElasticity < smoothElasticity)
        {
            totalDistance *= Mathf.SmoothStep(0.3f, 1f, currentSmoothElasticity / smoothElasticity);
            currentSmoothElasticity += Time.fixedDeltaTime;
        }
        totalDistance = Mathf.Min(MAX_DISTANCE, totalDistance);

        // This local hides the field of the same name.
        var direction = LastPoint() - source.transform.position;

        if (connectedTransformRigidbody != null)
        {
            var totalMass = sourceRigidbody.mass + connectedTransformRigidbody.mass;
            // In mass mode each body gets the other's share: masses 1 and 3 give the source 0.75
            // and the hooked body 0.25 of the force.
            var sourceForceFactor = forceMode == 0 ? 1f : forceMode == 1 ? 0.5f : 1f - (sourceRigidbody.mass / totalMass);
            var connectedForceFactor = forceMode == 0 ? 1f : forceMode == 1 ? 0.5f : 1f - (connectedTransformRigidbody.mass / totalMass);

            sourceRigidbody.AddForce(direction.To2D().normalized * (baseElasticity + totalDistance * elasticity) * sourceForceFactor);

            // The hooked body is pulled toward the bend nearest the tip, not toward the source.
            direction = FirstPoint() - transform.position;
            connectedTransformRigidbody.AddForce(direction.To2D().normalized * (baseElasticity + totalDistance * elasticity) * connectedForceFactor);
        }
        else
        {
            // Without a rigidbody on the hooked object, only the source is pulled, at full force.
            sourceRigidbody.AddForce(direction.To2D().normalized * (baseElasticity + totalDistance * elasticity));
        }
    }

    private void CheckMiddlePoints()
    {
        var sourcePosition = source.transform.position.To2D();

        // When the source has moved, a blocked segment from the last bend to the source gets new
        // corners appended, while a clear one lets bends unwrap.
        if (!sourcePosition.EqualTo(previousSourcePosition))
        {
            if (!ComputeCollisionPoints(LastPoint().To2D(), sourcePosition, previousSourcePosition, false))
            {
                while (middlePoints.Any())
                {
                    // A bend is removed when the source sees the previous point directly and the
                    // path from the source's projection onto that earlier segment to the bend is
                    // clear.
                    var secondLastPoint = (middlePoints.Count > 1 ? middlePoints[middlePoints.Count - 2] : transform.position).To2D();
                    bool remove = false;
                    if (!LineIntersect(sourcePosition, secondLastPoint))
                    {
                        var currentLastPoint = middlePoints.Last().To2D();
                        var projectedSource = ProjectPointOnLine(sourcePosition, secondLastPoint, currentLastPoint);
                        remove = !LineIntersect(projectedSource, currentLastPoint);
                    }
                    if (remove)
                    {
                        middlePoints.RemoveAt(middlePoints.Count - 1);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // The same check for the tip end, inserting at the front and removing index 0.
        if (middlePoints.Any())
        {
            var position = transform.position.To2D();

            if (!position.EqualTo(previousPosition))
            {
                var firstPoint = middlePoints.First().To2D();

                if (!ComputeCollisionPoints(firstPoint, position, previousPosition, true))
                {
                    while (middlePoints.Any())
                    {
                        var secondPoint = (middlePoints.Count > 1 ? middlePoints[1] : source.transform.position).To2D();
                        bool remove = false;
                        if (!LineIntersect(position, secondPoint))
                        {
                            firstPoint = middlePoints.First().To2D();
                            var projectedPosition = ProjectPointOnLine(position, secondPoint, firstPoint);
                            remove = !LineIntersect(projectedPosition, firstPoint);
                        }
                        if (remove)
                        {
                            middlePoints.RemoveAt(0);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        // Stored after both checks so the next step compares against this step's positions.
        previousSourcePosition = source.transform.position;
        previousPosition = transform.position;
    }

    /// <summary>
    /// Returns true whenever any collider blocks the segment, even a non-box one that adds no
    /// corners, which also prevents unwrapping on this step.
    /// </summary>
    private bool ComputeCollisionPoints(Vector2 from, Vector2 to, Vector2 previousTo, bool addFirst)
    {
        var colliders = LinecastAll(from, to);
        foreach (var collider in colliders)
        {
            var edges = GetCollisionPoints(collider, from, to, previousTo);
            foreach (var edge in edges)
            {
                if (addFirst)
                {
                    middlePoints.Insert(0, edge);
                }
                else
                {
                    middlePoints.Add(edge);
                }
            }
        }
        return colliders.Any();
    }

    /// <summary>
    /// Keeps corners on the same side of from→to as previousTo, judged by the cross-product sign.
    /// With from (0,0), to (10,0) and previousTo (10,5) the sign is +1, so corner (5,2) stays and
    /// (5,−2) is dropped.
    /// </summary>
    private static IEnumerable<Vector2> GetCollisionPoints(Component collider, Vector2 from, Vector2 to, Vector2 previousTo)
    {
        var toDir = to - from;
        var previousToDir = previousTo - from;
        var toDirSign = Math.Sign(CrossProduct(toDir, previousToDir));

        var edges = GetEdges(collider);
        var validEdges = new List<Vector2>();
        foreach (var edge in edges)
        {
            var edgeDir = edge - from;
            var edgeDirSign = Math.Sign(CrossProduct(toDir, edgeDir));
            if(edgeDirSign == toDirSign)
            {
                validEdges.Add(edge);
            }
        }
        // Sorted nearest to from first, so appended or front-inserted points both end up in
        // tip-to-source order.
        validEdges.Sort((edge1, edge2) => Vector2.Distance(from, edge1).CompareTo(Vector2.Distance(from, edge2)));

        return validEdges;
    }

    private static float CrossProduct(Vector2 vector1, Vector2 vector2)
    {
        return vector1.x * vector2.y - vector1.y * vector2.x;
    }

    /// <summary>
    /// Only BoxCollider2D yields corners: the four box corners built from offset and size and
    /// mapped to world space.
    /// </summary>
    private static IEnumerable<Vector2> GetEdges(Component collider)
    {
        IList<Vector2> edges = new List<Vector2>();
        var box = collider as BoxCollider2D;
        if (box == null)
        {
            return edges;
        }

        var halfWidth = box.size.x * 0.5f;
        var halfHeight = box.size.y * 0.5f;
        var c = box.offset;

        edges.Add(collider.transform.TransformPoint(new Vector2(c.x - halfWidth, c.y + halfHeight)));
        edges.Add(collider.transform.TransformPoint(new Vector2(c.x + halfWidth, c.y + halfHeight)));
        edges.Add(collider.transform.TransformPoint(new Vector2(c.x + halfWidth, c.y - halfHeight)));
        edges.Add(collider.transform.TransformPoint(new Vector2(c.x - halfWidth, c.y - halfHeight)));

        return edges;
    }

    /// <summary>
    /// Casts both ways. Neither hitting means clear; both hitting means blocked unless they report
    /// the same point; a single hit counts only if it is not at its own cast's start.
    /// </summary>
    private static bool LineIntersect(Vector2 from, Vector2 to)
    {
        var toHit = Physics2D.Linecast(from, to, lineBreakLayerMask);
        var fromHit = Physics2D.Linecast(to, from, lineBreakLayerMask);

        if (toHit.collider == null && fromHit.collider == null)
        {
            return false;
        }
        if (toHit.collider != null && fromHit.collider != null)
        {
            return !toHit.point.EqualTo(fromHit.point);
        }
        if (toHit.collider != null)
        {
            return !toHit.point.EqualTo(from);
        }
        return !fromHit.point.EqualTo(to);
    }

    private static IList<Collider2D> LinecastAll(Vector2 from, Vector2 to)
    {
        var hits = new List<RaycastHit2D>();

        // Hits lying exactly on either end point are dropped; the remaining colliders are listed
        // once each, in order of their nearest hit from from.
        var hitsTo = Physics2D.LinecastAll(from, to, lineBreakLayerMask);
        var hitsFrom = Physics2D.LinecastAll(to, from, lineBreakLayerMask);

        foreach (var hit in hitsTo)
        {
            if (!hit.point.EqualTo(from) && !hit.point.EqualTo(to))
            {
                hits.Add(hit);
            }
        }
        foreach (var hit in hitsFrom)
        {
            if (!hit.point.EqualTo(from) && !hit.point.EqualTo(to))
            {
                hits.Add(hit);
            }
        }

        hits.Sort((hit1, hit2) => Vector2.Distance(from, hit1.point).CompareTo(Vector2.Distance(from, hit2.point)));

        var colliders = new List<Collider2D>();
        foreach (var hit in hits)
        {
            if (colliders.IndexOf(hit.collider) == -1)
            {
                colliders.Add(hit.collider);
            }
        }
        return colliders;
    }

    private static RaycastHit2D Raycast(Vector2 from, Vector2 to)
    {
        return Physics2D.Linecast(from, to, hookableLayerMask);
    }

    /// <summary>
    /// Clamps to the segment: with A (0,0) and B (10,0), P (4,3) maps to (4,0), P (−2,1) to A and P
    /// (12,1) to B.
    /// </summary>
    private static Vector2 ProjectPointOnLine(Vector2 lineA, Vector2 lineB, Vector2 point)
    {
        //get vector from lineA to point
        Vector2 lineAtoPoint = point - lineA;
        //get unit vector of line
        Vector2 lineUnitVector = (lineB - lineA).normalized;
        // length of line segment
        var distanceLineSegment = Vector2.Distance(lineA, lineB);

        // project vector onto line, where n = lineUnitVector =
        // a dot n (scalar from pint A to Point B) = |a||n|cos(ang) = |a|cos(ang)
        var dotProduct = Vector2.Dot(lineUnitVector, lineAtoPoint);
        // this projected distance, could be mapped into the world (not the local) as a = dot (dotProduct) * n (lineUnitVector) 
        // get the distance of dotProduct

        if (dotProduct <= 0) // point is behind lineA
        {
            return lineA;
        }

        if (dotProduct >= distanceLineSegment) //beyond lineB
        {
            return lineB;
        }

        var projectLength = lineUnitVector * dotProduct;
        // finally, add this to lineA to get the projected point
        var projectedPoint = lineA + projectLength;

        return projectedPoint;
    }

    #endregion

    #region Helpers

    private float GetTotalDistance()
    {
        var allPoints = GetAllPoints();
        var dist = 0f;
        for (var i = 1; i < allPoints.Count; i++)
        {
            // The length follows every bend and ignores z.
            dist += (allPoints[i] - allPoints[i - 1]).To2D().magnitude;
        }
        return dist;
    }

    private IList<Vector3> GetAllPoints()
    {
        var allPoints = new List<Vector3> { transform.position };
        allPoints.AddRange(middlePoints);
        allPoints.Add(source.transform.position);
        return allPoints;
    }

    #endregion

    #region States

    private bool IsHooked()
    {
        return connectedTransform != null;
    }

    private static bool IsMovingHookable(int layerId)
    {
        var layer = LayerMask.LayerToName(layerId);
        foreach (var movingHookable in movingHookedLayers)
        {
            if (movingHookable == layer)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Actions

    /// <summary>
    /// With checkUnhooked, a hooked object on the Mob layer is told through Element.OnUnhooked, so
    /// that object must carry an Element.
    /// </summary>
    public void Stop(bool checkUnhooked = false)
    {
        gameObject.SetActive(false);

        if (checkUnhooked && connectedTransform != null && connectedTransform.gameObject.layer == LayerMask.NameToLayer("Mob"))
        {
            connectedTransform.GetComponent<Element>().OnUnhooked();
        }

        // middlePoints are left as they are; Init clears them on the next Grap.
        connectedTransform = null;
        connectedTransformRigidbody = null;
    }

    private void Init()
    {
        lineRenderer.SetVertexCount(0);
        direction = null;
        connectedTransform = null;
        connectedTransformRigidbody = null;
        middlePoints.Clear();
        currentSmoothElasticity = 0f;
    }

    public void Grap(Vector2 target)
    {
        Init();

        // Both previous positions start at the source, where the tip also starts, so the first
        // step measures movement from there.
        transform.position = source.transform.position;
        previousSourcePosition = source.transform.position;
        previousPosition = transform.position;

        direction = (target - source.transform.position.To2D()).normalized;

        gameObject.SetActive(true);
    }

    #endregion
}
