// Stand-in for the Unity engine: 2D physics with circle colliders, bodies, queries and contact messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum RigidbodyConstraints2D { None, FreezeRotation }

    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public float gravityScale = 1;
        public bool freezeRotation;
        public RigidbodyConstraints2D constraints;
        internal Vector2? moveTo;

        /// Moves the body there in the next physics step.
        public void MovePosition(Vector2 position) { moveTo = position; }
        /// A force over one step of a body of unit mass.
        public void AddForce(Vector2 force) { velocity += force * Time.deltaTime; }
    }

    public class Collider2D : Behaviour {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;
    }

    public class Collision2D {
        public GameObject gameObject;
    }

    public struct RaycastHit2D {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D {
        static HashSet<Tuple<Collider2D, Collider2D>> contacts = new HashSet<Tuple<Collider2D, Collider2D>>();
        static readonly HashSet<Tuple<Collider2D, Collider2D>> ignored = new HashSet<Tuple<Collider2D, Collider2D>>();

        static readonly HashSet<int> ignoredLayers = new HashSet<int>();

        internal static void Reset() {
            contacts.Clear();
            ignored.Clear();
            ignoredLayers.Clear();
        }

        /// The project's layer collision matrix: objects on these two layers never touch.
        public static void IgnoreLayerCollision(int layer1, int layer2) {
            ignoredLayers.Add(1 << layer1 | 1 << layer2);
        }

        public static void IgnoreCollision(Collider2D a, Collider2D b) {
            ignored.Add(Tuple.Create(a, b));
            ignored.Add(Tuple.Create(b, a));
        }

        /// Solid circles on the mask.
        static IEnumerable<CircleCollider2D> Solid(int layerMask) {
            // Leaves out triggers, so OverlapCircleAll and Raycast never return one, unlike Unity,
            // whose queries hit triggers by default.
            return Engine.All<CircleCollider2D>().Where(c => c.enabled && !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) {
            return Solid(layerMask).Where(c => Vector3.Distance(c.transform.position, point) <= radius + c.radius).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
            Vector3 d = direction.normalized;
            var hit = new RaycastHit2D();
            var best = distance;
            foreach (var c in Solid(layerMask)) {
                Vector3 to = (Vector2)c.transform.position - origin;
                var along = Vector3.Dot(to, d);
                var off = to.sqrMagnitude - along * along;
                var r2 = c.radius * c.radius;
                if (off > r2) {
                    continue;
                }
                var t = to.sqrMagnitude <= r2 ? 0 : along - Mathf.Sqrt(r2 - off);
                if (t >= 0 && t <= best) {
                    best = t;
                    hit.collider = c;
                    hit.point = origin + (Vector2)(d * t);
                }
            }
            return hit;
        }

        /// Moves the bodies, then tells both objects of each pair of circles that began or ended to overlap.
        internal static void Step() {
            foreach (var body in Engine.All<Rigidbody2D>()) {
                var p = body.transform.position;
                // Only velocity or MovePosition moves a body here; gravityScale is never applied,
                // unlike Unity, where gravity pulls each body by its gravityScale.
                var to = body.moveTo ?? (Vector2)p + body.velocity * Time.deltaTime;
                body.transform.position = new Vector3(to.x, to.y, p.z);
                body.moveTo = null;
            }
            ignored.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
            var cols = Engine.All<CircleCollider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<Tuple<Collider2D, Collider2D>>();
            for (var i = 0; i < cols.Count; i++) {
                for (var j = i + 1; j < cols.Count; j++) {
                    var pair = Tuple.Create<Collider2D, Collider2D>(cols[i], cols[j]);
                    // Overlapping solid circles are only reported, never pushed apart, unlike
                    // Unity's solver.
                    if (cols[i].gameObject != cols[j].gameObject && !ignored.Contains(pair)
                        && !ignoredLayers.Contains(1 << cols[i].gameObject.layer | 1 << cols[j].gameObject.layer)
                        && Vector3.Distance(cols[i].transform.position, cols[j].transform.position) < cols[i].radius + cols[j].radius) {
                        now.Add(contacts.Contains(Tuple.Create(pair.Item2, pair.Item1)) ? Tuple.Create(pair.Item2, pair.Item1) : pair);
                    }
                }
            }
            foreach (var pair in now.Where(p => !contacts.Contains(p))) {
                Contact(pair.Item1, pair.Item2, "Enter");
            }
            foreach (var pair in contacts.Where(p => !now.Contains(p) && cols.Contains(p.Item1) && cols.Contains(p.Item2))) {
                Contact(pair.Item1, pair.Item2, "Exit");
            }
            contacts = now;
        }

        static void Contact(Collider2D a, Collider2D b, string change) {
            if (a.isTrigger || b.isTrigger) {
                Engine.SendAll(a.gameObject, "OnTrigger" + change + "2D", b);
                Engine.SendAll(b.gameObject, "OnTrigger" + change + "2D", a);
            } else if (change == "Enter") {
                Engine.SendAll(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                Engine.SendAll(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
            }
        }
    }
}
