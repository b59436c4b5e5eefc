// Stand-in for Unity's ParticleSystem: emitted particles fly along its forward and hit the first collider (OnParticleCollision).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ParticleCollisionEvent
    {
        public Vector3 intersection, normal;
        public Component colliderComponent;
    }

    public class ParticleSystem : Component
    {
        public struct Particle { public Vector3 position; }

        internal static readonly List<ParticleSystem> pending = new List<ParticleSystem>();
        public float emissionRate = 10f;
        int unresolved;
        readonly List<ParticleCollisionEvent> collisions = new List<ParticleCollisionEvent>();

        public void Emit(int count)
        {
            if (count <= 0) return;
            if (unresolved == 0) pending.Add(this);
            unresolved += count;
        }

        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> events)
        {
            events.Clear();
            foreach (var e in collisions) if (e.colliderComponent && e.colliderComponent.gameObject == go) events.Add(e);
            return events.Count;
        }

        internal static void CheckCollisions()
        {
            foreach (var ps in pending.ToArray())
            {
                int count = ps.unresolved;
                ps.unresolved = 0;
                ps.collisions.Clear();
                if (!ps || !ps.gameObject.activeInHierarchy) continue;
                var listeners = ps.gameObject.comps.FindAll(c => c is MonoBehaviour mb && mb.awoken && MonoBehaviour.FindMessage(mb.GetType(), "OnParticleCollision") != null);
                if (listeners.Count == 0 || !Physics.Raycast(ps.transform.position, ps.transform.forward, out RaycastHit hit)) continue;
                // Every emitted particle hits the same point along one ray in the same frame, with
                // no travel time, spread or lifetime as Unity simulates.
                for (int i = 0; i < count; i++)
                    ps.collisions.Add(new ParticleCollisionEvent { intersection = hit.point, normal = hit.normal, colliderComponent = hit.collider });
                foreach (MonoBehaviour mb in listeners) if (!mb.destroyed) mb.Send("OnParticleCollision", hit.collider.gameObject);
            }
            pending.Clear();
        }
    }
}
