/*
 * Turns rocket particle hits into explosions. Each collision reported by this object's
 * ParticleSystem spawns an FXManager explosion at its contact point, with the inspector power and
 * a fixed 5-unit radius. The event list is reused from call to call.
 */
using System.Collections.Generic;
using UnityEngine;

public class RocketParticleCollision : MonoBehaviour
{
    public float explosionPower;

    const float explosionRadius = 5;

    ParticleSystem rocket;
    List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

    private void Awake()
    {
        rocket = GetComponent<ParticleSystem>();
    }

    private void OnParticleCollision(GameObject other)
    {
        // The count is taken from the return value, because the reused list can be longer than
        // this call's events.
        int count = rocket.GetCollisionEvents(other, collisionEvents);
        for (int i = 0; i < count; i++)
            FXManager.Instance.Explosion(collisionEvents[i].intersection, explosionPower, explosionRadius);
    }
}
