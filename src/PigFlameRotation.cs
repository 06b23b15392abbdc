using UnityEngine;

/// <summary>
/// Matches the flame particles to the yaw of root, turned by 180 degrees.
/// </summary>
public class PigFlameRotation : MonoBehaviour 
{
	public Transform root;
	ParticleSystem.Particle[] _particleBuffer = null;
	// Buffer size (number of particles)
	int _bufferSize = 0;
	
	void Update()
	{
		float flippedRot = root.transform.eulerAngles.y - 180.0f;
		
		// Check if there's enough space in the buffer
		if (_particleBuffer == null || particleSystem.maxParticles > _bufferSize) {
			_bufferSize = particleSystem.maxParticles;
			_particleBuffer = new ParticleSystem.Particle[_bufferSize];
		}
		
		// GetParticles is allocation free because we reuse the _particleBuffer between updates
		int numParticlesAlive = particleSystem.GetParticles(_particleBuffer);

		// startRotation takes radians, while the rotation of each live particle below is given the
		// degree value.
		float finalRot = (Mathf.PI/180.0f) * flippedRot;
		
		particleSystem.startRotation = finalRot;
		
		// Change only the particles that are alive
		for (int i = 0; i < numParticlesAlive; i++)
		{
			_particleBuffer[i].rotation = flippedRot;
		}

		// Apply the particle changes to the particle system
		particleSystem.SetParticles(_particleBuffer, numParticlesAlive);
	}
}
