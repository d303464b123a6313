// Stand-in for Unity's engine: ParticleSystem. No particles are simulated; it keeps its settings and
// when it plays.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		private float started = -1f;

		public float startLifetime { get; set; } = 5f;
		public bool enableEmission { get; set; } = true;

		public void Play()
		{
			started = Time.time;
		}

		// Alive for startLifetime seconds after it starts playing: on Play, or (as it plays on awake)
		// when first asked.
		public bool IsAlive()
		{
			if (started < 0f) started = Time.time;
			return Time.time < started + startLifetime;
		}
	}
}
