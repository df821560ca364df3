/*
 * Draws a line renderer through the live particles of a chosen system each frame, ordered by their
 * lifetime value, with an optional first vertex pinned to this object's position. It can also
 * replace the system's own emission with emission driven by how far this object moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleControlledLine2 : MonoBehaviour {
	
	public LineRenderer lineRenderer;

	public ParticleSystem controllingParticleSystem;

	public bool clampFirstPoint = true;

	public bool overrideDistanceEmission = false;
	float distanceAccumulator = 0.0f;
	Vector3 lastPosition;

	//allocate memory upfront
    ParticleSystem.Particle[] particles = new ParticleSystem.Particle[128];

	void Start () {
	
	}

	void LateUpdate () {
        int offset = 0;

		// Here emissionRate is read as particles per unit moved: one particle is emitted when the
		// moved distance passes 1/emissionRate, at most one per frame, and the modulo keeps the
		// rest; for example rate 4 gives a step of 0.25, and an accumulator of 0.6 emits one and
		// keeps 0.1.
		if(overrideDistanceEmission && controllingParticleSystem.emissionRate > 0.0f)
		{
		    controllingParticleSystem.enableEmission = false;

			float timeStep = 1.0f / controllingParticleSystem.emissionRate;
			
			distanceAccumulator += Vector3.Distance(lastPosition,transform.position);
			
			if(distanceAccumulator >= timeStep)
			{
				distanceAccumulator = distanceAccumulator % timeStep;
				controllingParticleSystem.Emit(1);
			}
		}
		lastPosition = transform.position;
		
		if((float)controllingParticleSystem.particleCount > particles.Length){
			// The buffer is reused across frames and grows to the next power of two, so 130
			// particles gives 256.
			particles = new ParticleSystem.Particle[Mathf.NextPowerOfTwo(controllingParticleSystem.particleCount)];
			}

        if (clampFirstPoint) {
            lineRenderer.SetVertexCount(controllingParticleSystem.particleCount + 1);
            lineRenderer.SetPosition(0, transform.position);
            offset = 1;
        } else {
            lineRenderer.SetVertexCount(controllingParticleSystem.particleCount);
        }

        int particleCount = controllingParticleSystem.GetParticles(particles);

        //Sort particles by lifetime to make sure they're in order as they're drawn
        System.Array.Sort(particles, 0, particleCount, new ParticleComparer());

        for (int i = 0; i < particleCount; ++i) {
            lineRenderer.SetPosition(i + offset, particles[i].position);
        }
	}

    /// <summary>
    /// Puts the larger lifetime first, so the sort orders the line from highest lifetime down.
    /// </summary>
    public class ParticleComparer : IComparer {
        public int Compare(object a, object b) {
            if (((ParticleSystem.Particle)a).lifetime > ((ParticleSystem.Particle)b).lifetime) {
                return -1;
            }
            else if (((ParticleSystem.Particle)a).lifetime < ((ParticleSystem.Particle)b).lifetime) {
                return 1;
            }
            else {
                return 0;
            }
        }
    }
}
