// Stand-in for the physics engine's contact pass: after each fixed step, trigger and collision messages between overlapping colliders.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Pairs overlapping colliders (bounds intersect) once per fixed step. As in Unity, a pair only reports when one
    /// of the two has a Rigidbody (kinematic counts): with a trigger in the pair both sides get
    /// OnTriggerEnter/Stay/Exit(Collider); two solid colliders get OnCollisionEnter(Collision) on first contact when
    /// at least one body is non-kinematic. Colliders of one Rigidbody never pair with each other; a body with
    /// detectCollisions off takes no part. Messages go to the collider's object and also to its Rigidbody's object
    /// when that is a parent. Exit is sent when a pair stops overlapping, also when one side was disabled, but not
    /// when one side was destroyed.
    /// </summary>
    internal static class PhysicsWorld
    {
        struct Pair
        {
            public Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
        }

        sealed class PairComparer : IEqualityComparer<Pair>
        {
            public bool Equals(Pair x, Pair y)
            {
                return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
            }

            public int GetHashCode(Pair p)
            {
                return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
            }
        }

        static HashSet<Pair> s_Touching = new HashSet<Pair>(new PairComparer());

        /// <summary>Colliders that take part now: alive, enabled, on an active object, body detecting collisions.</summary>
        internal static List<Collider> LiveColliders()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
                    continue;
                Rigidbody rb = c.attachedRigidbody;
                if (rb != null && !rb.detectCollisions)
                    continue;
                live.Add(c);
            }
            return live;
        }

        internal static void Step()
        {
            List<Collider> live = LiveColliders();
            Bounds[] bounds = new Bounds[live.Count];
            Rigidbody[] bodies = new Rigidbody[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                bounds[i] = live[i].bounds;
                bodies[i] = live[i].attachedRigidbody;
            }

            HashSet<Pair> touching = new HashSet<Pair>(new PairComparer());
            List<Pair> entered = new List<Pair>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (bodies[i] == null && bodies[j] == null)
                        continue;
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j]))
                        continue;
                    if (!bounds[i].Intersects(bounds[j]))
                        continue;
                    Pair p = new Pair(live[i], live[j]);
                    touching.Add(p);
                    if (!s_Touching.Contains(p))
                        entered.Add(p);
                }
            }

            HashSet<Pair> previous = s_Touching;
            s_Touching = touching;

            foreach (Pair p in previous)
            {
                if (touching.Contains(p) || p.a == null || p.b == null)
                    continue;
                if (p.a.isTrigger || p.b.isTrigger)
                    SendBoth(p, "OnTriggerExit");
            }
            foreach (Pair p in entered)
            {
                if (p.a == null || p.b == null)
                    continue;
                if (p.a.isTrigger || p.b.isTrigger)
                    SendBoth(p, "OnTriggerEnter");
                else
                    SendCollision(p);
            }
            // Stay starts with the step after Enter.
            foreach (Pair p in touching)
            {
                if (p.a == null || p.b == null || !previous.Contains(p))
                    continue;
                if (p.a.isTrigger || p.b.isTrigger)
                    SendBoth(p, "OnTriggerStay");
            }
        }

        static void SendBoth(Pair p, string message)
        {
            Send(p.a, message, p.b);
            if (p.a != null && p.b != null)
                Send(p.b, message, p.a);
        }

        static void SendCollision(Pair p)
        {
            Rigidbody ra = p.a.attachedRigidbody, rb = p.b.attachedRigidbody;
            bool aMoves = ra != null && !ra.isKinematic, bMoves = rb != null && !rb.isKinematic;
            if (!aMoves && !bMoves)
                return;
            Vector3 va = ra != null ? ra.StepVelocity : Vector3.zero;
            Vector3 vb = rb != null ? rb.StepVelocity : Vector3.zero;
            Send(p.a, "OnCollisionEnter", new Collision { collider = p.b, rigidbody = rb, relativeVelocity = vb - va });
            if (p.a != null && p.b != null)
                Send(p.b, "OnCollisionEnter", new Collision { collider = p.a, rigidbody = ra, relativeVelocity = va - vb });
        }

        static void Send(Collider self, string message, object arg)
        {
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go && rb.gameObject != null)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
