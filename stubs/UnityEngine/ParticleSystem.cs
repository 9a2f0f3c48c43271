// Stand-in for UnityEngine's ParticleSystem and the modules the game touches: nothing simulated, settings stored.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Emits nothing. Play/Stop set isPlaying; settings are stored. Modules are structs that
    /// write through to their system, as in Unity.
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

            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A colour setting; only one colour is kept.</summary>
        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private Color m_Color;

            public MinMaxGradient(Color color)
            {
                m_Color = color;
            }

            public Color color { get => m_Color; set => m_Color = value; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        /// <summary>The main settings, written through to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration { get => system.m_Duration; set => system.m_Duration = value; }
            public bool loop { get => system.m_Loop; set => system.m_Loop = value; }
            public MinMaxGradient startColor { get => system.m_StartColor; set => system.m_StartColor = value.color; }
            public MinMaxCurve startSpeed { get => system.m_StartSpeed; set => system.m_StartSpeed = value; }
        }

        /// <summary>The emission settings, written through to the system.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.m_EmissionEnabled; set => system.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => system.m_RateOverTime; set => system.m_RateOverTime = value; }
        }

        /// <summary>The force-over-lifetime settings, written through to the system.</summary>
        public struct ForceOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal ForceOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.m_ForceEnabled; set => system.m_ForceEnabled = value; }
            public MinMaxCurve x { get => system.m_ForceX; set => system.m_ForceX = value; }
            public MinMaxCurve y { get => system.m_ForceY; set => system.m_ForceY = value; }
            public MinMaxCurve z { get => system.m_ForceZ; set => system.m_ForceZ = value; }
        }

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] private bool m_ForceEnabled;
        [SerializeField] private MinMaxCurve m_ForceX;
        [SerializeField] private MinMaxCurve m_ForceY;
        [SerializeField] private MinMaxCurve m_ForceZ;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(this);

        /// <summary>Length of one cycle in seconds.</summary>
        public float duration => m_Duration;

        /// <summary>Same as main.startColor.</summary>
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }

        /// <summary>Same as main.startSpeed's constant.</summary>
        public float startSpeed { get => m_StartSpeed.constant; set => m_StartSpeed = value; }

        /// <summary>True from Play until Stop.</summary>
        public bool isPlaying { get; private set; }

        /// <summary>Number of particles Emit was asked for since the last Clear.</summary>
        public int particleCount { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Clear()
        {
            particleCount = 0;
        }

        /// <summary>Counts the particles; nothing is simulated.</summary>
        public void Emit(int count)
        {
            particleCount += count;
        }

        /// <summary>Does nothing.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
        }
    }
}
