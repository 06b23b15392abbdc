/*
 * Pulls every live particle of the attached system toward targetPosition each frame. It copies the
 * particles into a fresh array, eases each velocity toward the target offset, and writes them
 * back.
 */
using UnityEngine;

public class GravitateParticles : MonoBehaviour 
{
	public float rate = 1.0f;
	public float mag = 1.0f;
	public Vector3 targetPosition;
	ParticleSystem _ps;
	
	void Awake()
	{
		_ps = GetComponent<ParticleSystem>();	
	}
	
	// Update is called once per frame
	void Update () 
	{		
		ParticleSystem.Particle[] allParticles = new ParticleSystem.Particle[_ps.particleCount];
		
		_ps.GetParticles(allParticles);
		
		int particleCount = allParticles.Length;
	
		for (int i = 0; i < particleCount; i++)
		{

			Vector3 localtargetPos = transform.InverseTransformPoint(targetPosition); 
			// The target is converted into this transform's local space. Velocity moves toward the
			// offset times mag by at most rate × deltaTime per frame.
			Vector3 dirToTarget = (localtargetPos - allParticles[i].position) * mag;
			allParticles[i].velocity = Vector3.MoveTowards(allParticles[i].velocity , dirToTarget, Time.deltaTime * rate);

		}
		
		_ps.SetParticles(allParticles, particleCount);
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(targetPosition, 0.1f);
		Gizmos.DrawLine(targetPosition, this.transform.position);
	}
}
