using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    /// <summary>Interface for obstacles which are activated by player.</summary>
    public interface ITriggeredByPlayer
    {
        void OnPlayerEnter();
        /// <summary>
        /// Gives callers the Unity transform through the interface, which otherwise carries no
        /// position.
        /// </summary>
        Transform GetTransform();
    }
}
