// Stand-in for UnityEngine's Rigidbody, Collider, BoxCollider, Joint, HingeJoint and JointLimits: no simulation, settings stored.
using System;

namespace UnityEngine
{
    /// <summary>A body that is never simulated; its position is its transform's.</summary>
    public class Rigidbody : Component
    {
        [field: SerializeField] public float drag { get; set; }

        /// <summary>The transform's world position.</summary>
        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>Moves the transform to position at once.</summary>
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }
    }

    /// <summary>A collider; nothing collides here.</summary>
    public class Collider : Component
    {
    }

    /// <summary>A box collider.</summary>
    public class BoxCollider : Collider
    {
    }

    /// <summary>Angle limits of a hinge.</summary>
    [Serializable]
    public struct JointLimits
    {
        public float min;
        public float max;
    }

    /// <summary>A joint between two bodies; settings stored only.</summary>
    public class Joint : Component
    {
        [field: SerializeField] public Rigidbody connectedBody { get; set; }
        [field: SerializeField] public Vector3 anchor { get; set; }
        [field: SerializeField] public Vector3 axis { get; set; } = Vector3.right;
        [field: SerializeField] public bool autoConfigureConnectedAnchor { get; set; } = true;
        [field: SerializeField] public Vector3 connectedAnchor { get; set; }
        [field: SerializeField] public bool enablePreprocessing { get; set; } = true;
    }

    /// <summary>A hinge joint; settings stored only.</summary>
    public class HingeJoint : Joint
    {
        [field: SerializeField] public JointLimits limits { get; set; }
        [field: SerializeField] public bool useLimits { get; set; }
    }
}
