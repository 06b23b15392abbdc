// Stands in for UnityEngine.ParticleSystem (Unity 4 members): it holds the particles given to it and
// moves them by their velocities. It emits none and draws nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float rotation;
		}

		public float duration = 5f;
		public int maxParticles = 1000;
		public float startRotation;

		private Particle[] _particles = new Particle[0];
		private bool _isPlaying;

		public int particleCount
		{
			get { return _particles.Length; }
		}

		public void Play()
		{
			_isPlaying = true;
		}

		public int GetParticles(Particle[] particles)
		{
			int count = particles.Length < _particles.Length ? particles.Length : _particles.Length;
			System.Array.Copy(_particles, particles, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			_particles = new Particle[size];
			System.Array.Copy(particles, _particles, size);
		}

		internal override void EngineStep()
		{
			if (!_isPlaying)
			{
				return;
			}
			for (int i = 0; i < _particles.Length; i++)
			{
				_particles[i].position = _particles[i].position + _particles[i].velocity * Time.deltaTime;
			}
		}
	}
}
