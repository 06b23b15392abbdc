/*
 * Plays the assigned flag impact particle system when TriggerFlagImpactFX runs.
 */
using UnityEngine;

public class rallyFlagFXTrigger : MonoBehaviour {

    public ParticleSystem flagImpactParticleSystem;

    private void TriggerFlagImpactFX()
    {
        flagImpactParticleSystem.Play();
    }
}
