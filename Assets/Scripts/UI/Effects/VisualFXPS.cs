/*
 * Base for particle effects. A subclass's InitGraphics calls Hits_InitGraphics, which gets a
 * particle system for the prefab from LevelEngine.GetNextPS. It parents that system under the
 * effect at the given offsets, activates it and its direct children, and plays it. OnDestroy
 * fast-forwards a system that is still playing, then detaches and deactivates it instead of
 * destroying it.
 */
using UnityEngine;

public class VisualFXPS : MEVisualFX {
    public ParticleSystem myParticleSystem;
    public float yOffset;
    public float zOffset; 
    public float xOffset;
    
    protected void Hits_InitGraphics(GameObject prefab, float yOffset, float zOffset)
    {
        this.yOffset = yOffset;
        this.zOffset = zOffset;

        myParticleSystem = LevelEngine.GetNextPS(prefab);

        if (myParticleSystem != null)
        {
            // SCALE 
            myParticleSystem.gameObject.transform.parent = this.gameObject.transform;
            // xOffset is not a parameter, so it keeps whatever value the field already holds.
            myParticleSystem.gameObject.transform.localPosition = new Vector3(xOffset, yOffset, zOffset);
            myParticleSystem.gameObject.SetActive(true);

            // CHILDREN
            for (int i = 0; i < myParticleSystem.gameObject.transform.childCount; i++)
            {
                var child = myParticleSystem.gameObject.transform.GetChild(i);
                // Only direct children are activated, not deeper descendants.
                child.gameObject.SetActive(true);
            }

            myParticleSystem.Play(true);
        }
    }

    void OnDestroy()
    {
        if (myParticleSystem != null)
        {
            if (myParticleSystem.isPlaying)
            {
                // SKIP PARTICLES
                myParticleSystem.Simulate(1000f);
            }

            // The particle object is detached and deactivated rather than destroyed, so it
            // outlives this effect.
            myParticleSystem.gameObject.transform.parent = null;
            myParticleSystem.gameObject.SetActive(false);
        }
    }
}
