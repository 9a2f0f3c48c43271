// Stand-in for UnityEngine's MonoBehaviour: the game's scripts, with coroutines.
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of the game's scripts; the engine finds Awake, Start, Update... by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs routine to its first yield now, then on from the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            EngineHost.StopCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopAllCoroutines(this);
        }
    }
}
