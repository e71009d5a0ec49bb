// Stand-in for Unity's UnityEngine.Animation (only switched on/off by the scripts) and
// UnityEngine.ParticleSystem (Play/Stop, optionally with the particle systems below it; no particles
// are simulated).
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;

        /// <summary>True between Play and Stop.</summary>
        public bool isPlaying
        {
            get { return m_Playing && !m_Destroyed; }
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.m_Playing = true;
            }
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.m_Playing = false;
            }
        }

        ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
