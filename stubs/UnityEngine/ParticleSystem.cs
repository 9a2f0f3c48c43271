// Stand-in for UnityEngine's ParticleSystem and the modules the game touches: nothing simulated, settings stored.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Emits nothing; settings are stored. Modules are structs that write through to their system,
    /// as in Unity.
    /// </summary>
    public class ParticleSystem : Component
    {
        /// <summary>A curve setting; only its constants are kept.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private float m_ConstantMin;
            [SerializeField] private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMin = constant;
                m_ConstantMax = constant;
            }

            public float constant
            {
                get => m_ConstantMax;
                set
                {
                    m_ConstantMin = value;
                    m_ConstantMax = value;
                }
            }

            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>The force-over-lifetime settings, written through to the system.</summary>
        public struct ForceOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal ForceOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve z { get => system.m_ForceZ; set => system.m_ForceZ = value; }
        }

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] private MinMaxCurve m_ForceZ;

        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(this);

        /// <summary>Length of one cycle in seconds.</summary>
        public float duration => m_Duration;

        /// <summary>Colour of new particles.</summary>
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }

        /// <summary>Speed of new particles (the constant of the start-speed curve).</summary>
        public float startSpeed { get => m_StartSpeed.constant; set => m_StartSpeed = value; }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Clear()
        {
        }

        /// <summary>Does nothing (nothing is simulated).</summary>
        public void Emit(int count)
        {
        }

        /// <summary>Does nothing.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
        }
    }
}
