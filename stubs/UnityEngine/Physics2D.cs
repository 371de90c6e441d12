// A plain stand-in of the Unity engine's 2D physics (not the engine): bodies under gravity with
// their forces and torque, hinged parts riding with their parent, trigger enters, and raycasts
// against circles and boxes placed by their transforms. Solid bodies do not push each other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public float mass = 1;
        internal Vector2 velocity, force;
        internal float angularVelocity, torque;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 f) => force = force + f;

        public void AddTorque(float t) => torque += t;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 center => transform.TransformPoint(offset);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal Vector2[] corners => new[] { (-1, -1), (1, -1), (1, 1), (-1, 1) }
            .Select(c => (Vector2)transform.TransformPoint(offset + new Vector2(c.Item1 * size.x / 2, c.Item2 * size.y / 2))).ToArray();
    }

    public class HingeJoint2D : Behaviour { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> Colliders() => Engine.Scene().SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);

        /// <summary>Every collider that the segment from origin along direction meets, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 end = origin + (Vector2)((Vector3)direction).normalized * distance;
            return Colliders().Select(c => (c, t: Cast(c, origin, end))).Where(h => h.t.HasValue)
                .OrderBy(h => h.t).Select(h => new RaycastHit2D { collider = h.c }).ToArray();
        }

        /// <summary>The fraction of the segment a-b at which it first meets the collider, in its local space.</summary>
        static float? Cast(Collider2D c, Vector2 a, Vector2 b)
        {
            Vector2 p = (Vector2)c.transform.InverseTransformPoint(a) - c.offset;
            Vector2 d = (Vector2)c.transform.InverseTransformPoint(b) - c.offset - p;
            if (c is CircleCollider2D circle)
            {
                float A = d.x * d.x + d.y * d.y, B = 2 * (p.x * d.x + p.y * d.y), C = p.x * p.x + p.y * p.y - circle.radius * circle.radius;
                if (C <= 0) return 0;
                float disc = B * B - 4 * A * C;
                if (A == 0 || disc < 0) return null;
                float t = (-B - MathF.Sqrt(disc)) / (2 * A);
                return t >= 0 && t <= 1 ? t : null;
            }
            Vector2 half = ((BoxCollider2D)c).size / 2;
            float tMin = 0, tMax = 1;
            foreach (var (pos, dir, h) in new[] { (p.x, d.x, half.x), (p.y, d.y, half.y) })
            {
                if (dir == 0) { if (Math.Abs(pos) > h) return null; continue; }
                float t1 = (-h - pos) / dir, t2 = (h - pos) / dir;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return null;
            }
            return tMin;
        }

        static float Radius(CircleCollider2D c) => c.radius * c.transform.lossyScale;

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (b is CircleCollider2D && !(a is CircleCollider2D)) return Overlap(b, a);
            if (a is CircleCollider2D ca)
            {
                if (b is CircleCollider2D cb) return Vector2.Distance(ca.center, cb.center) < Radius(ca) + Radius(cb);
                var box = (BoxCollider2D)b;
                Vector2 p = (Vector2)box.transform.InverseTransformPoint(ca.center) - box.offset;
                var closest = new Vector2(Math.Clamp(p.x, -box.size.x / 2, box.size.x / 2), Math.Clamp(p.y, -box.size.y / 2, box.size.y / 2));
                return Vector2.Distance(p, closest) < Radius(ca) / box.transform.lossyScale;
            }
            Vector2[] pa = ((BoxCollider2D)a).corners, pb = ((BoxCollider2D)b).corners;
            foreach (Vector2[] shape in new[] { pa, pb })
                for (int i = 0; i < 2; i++)
                {
                    Vector2 edge = shape[i + 1] - shape[i], axis = new Vector2(-edge.y, edge.x);
                    var ra = pa.Select(q => q.x * axis.x + q.y * axis.y).ToArray();
                    var rb = pb.Select(q => q.x * axis.x + q.y * axis.y).ToArray();
                    if (ra.Max() <= rb.Min() || rb.Max() <= ra.Min()) return false;
                }
            return true;
        }

        /// <summary>
        /// One physics step: dynamic bodies take gravity, forces and torque; a body held by an
        /// enabled HingeJoint2D rides with its parent; then trigger enters are sent.
        /// </summary>
        internal static void Step(float dt)
        {
            var moves = new List<(Rigidbody2D body, Vector3 position, float angle)>();
            foreach (Rigidbody2D body in Engine.Scene().SelectMany(g => g.GetComponents<Rigidbody2D>()))
            {
                HingeJoint2D joint = body.GetComponent<HingeJoint2D>();
                Rigidbody2D holder = body.transform.parent?.GetComponent<Rigidbody2D>();
                // Kinematic bodies get zero velocity and stay where they are in this stub. In
                // Unity a kinematic body keeps moving by the velocity it is given.
                if (body.bodyType != RigidbodyType2D.Dynamic) body.velocity = new Vector2(0, 0);
                else if (joint != null && joint.enabled) body.velocity = holder == null ? new Vector2(0, 0) : holder.velocity;
                else
                {
                    body.velocity = body.velocity + (gravity + body.force / body.mass) * dt;
                    // Angular acceleration here is torque divided by mass. Unity divides torque by
                    // the body's rotational inertia instead.
                    body.angularVelocity += body.torque / body.mass * dt * 180 / MathF.PI;
                    Vector3 p = body.transform.position;
                    moves.Add((body, new Vector3(p.x + body.velocity.x * dt, p.y + body.velocity.y * dt, p.z),
                        body.transform.rotation.angle + body.angularVelocity * dt));
                }
                body.force = new Vector2(0, 0);
                body.torque = 0;
            }
            foreach (var (body, position, angle) in moves)
            {
                body.transform.position = position;
                body.transform.rotation = Quaternion.Euler(0, 0, angle);
            }

            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Pairs are tested whether or not either collider has a Rigidbody2D. Unity
                    // sends trigger messages only when at least one of the two has one.
                    if (!(a.isTrigger || b.isTrigger) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                    Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
                }
            touching = now;
        }
    }
}
