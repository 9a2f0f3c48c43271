// Stand-in for UnityEngine.EventSystems' UIBehaviour: the base of UI components.
namespace UnityEngine.EventSystems
{
    /// <summary>Base class of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
