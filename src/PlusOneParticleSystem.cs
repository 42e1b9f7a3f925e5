/*
 * Singleton holding one particle system that a static call moves to a position and plays; the call
 * needs an instance whose Awake has already run.
 */
using UnityEngine;

public class PlusOneParticleSystem : MonoBehaviour
{
    private static PlusOneParticleSystem instance;

    [Header(" Particle Systems ")]
    public ParticleSystem plusOneParticleSystem;

    private void Awake() {
        
    if (instance == null)
    {
        instance = this;
    }
    else
    {
        Destroy(gameObject);
    }
}

    public static void PlayPlusOneParticles(Vector3 position)
    {
        instance.plusOneParticleSystem.transform.position = position;
        instance.plusOneParticleSystem.Play();
    }
}
