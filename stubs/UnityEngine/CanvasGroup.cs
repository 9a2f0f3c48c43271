// Stand-in for UnityEngine's CanvasGroup: a stored group alpha.
namespace UnityEngine
{
    /// <summary>Group alpha for UI (stored only).</summary>
    public class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1f;
    }
}
