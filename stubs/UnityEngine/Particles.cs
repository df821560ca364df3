// Stand-in for the engine (UnityEngine): particle systems and the legacy particle emitter. They keep their
// settings and the particles emitted or handed to them (placed at the emitter); nothing is simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
            public float size { get; set; }
            public float rotation { get; set; }
            public Color32 color { get; set; }
            public uint randomSeed { get; set; }
        }

        private List<Particle> m_Particles = new List<Particle>();
        private bool m_Playing, m_Paused;

        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        /// <summary>
        /// Lifetime is fixed at five seconds here; Unity exposes startLifetime as a settable
        /// property.
        /// </summary>
        private const float StartLifetime = 5f;
        public float playbackSpeed { get; set; } = 1f;
        public ParticleSystemSimulationSpace simulationSpace { get; set; }

        public int particleCount { get { return m_Particles.Count; } }
        public bool isPlaying { get { return m_Playing; } }
        public bool isStopped { get { return !m_Playing && !m_Paused; } }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (withChildren) return GetComponentsInChildren<ParticleSystem>();
            return new[] { this };
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { p.m_Playing = true; p.m_Paused = false; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) { p.m_Playing = false; p.m_Paused = false; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var p in Systems(withChildren)) if (p.m_Playing) { p.m_Playing = false; p.m_Paused = true; } }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (var p in Systems(withChildren)) p.m_Particles.Clear(); }

        public bool IsAlive() { return IsAlive(true); }

        /// <summary>
        /// Nothing expires here, so emitted particles keep this true until Clear; in Unity they die
        /// after their lifetime.
        /// </summary>
        public bool IsAlive(bool withChildren)
        {
            foreach (var p in Systems(withChildren)) if (p.m_Playing || p.m_Particles.Count > 0) return true;
            return false;
        }

        /// <summary>No simulation: time does not move the particles.</summary>
        public void Simulate(float t, bool withChildren, bool restart) { }

        /// <summary>Adds particles with the start settings at the system's position (its origin in local space).</summary>
        public void Emit(int count)
        {
            // Particles come only from Emit or SetParticles, all at one point and without
            // velocity; Unity also emits at emissionRate while playing and launches them at
            // startSpeed.
            Vector3 at = simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
            Color c = new Color(1f, 1f, 1f, 1f);
            for (int i = 0; i < count; i++)
                m_Particles.Add(new Particle
                {
                    position = at,
                    lifetime = StartLifetime,
                    startLifetime = StartLifetime,
                    size = startSize,
                    color = c,
                    randomSeed = (uint)Random.Range(int.MinValue, int.MaxValue)
                });
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++) m_Particles.Add(particles[i]);
        }
    }

    public class ParticleSystemRenderer : Renderer { }

    /// <summary>The legacy emitter: keeps its settings and counts what it is asked to emit.</summary>
    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public float minEnergy { get; set; } = 3f;
        public float maxEnergy { get; set; } = 3f;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public Vector3 localVelocity { get; set; }
        public Vector3 worldVelocity { get; set; }
        public int particleCount { get; private set; }

        /// <summary>
        /// Only the count rises; Unity's emitter adds a particle with these values.
        /// </summary>
        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { particleCount++; }
    }
}
