/*
 * Spins the object 200 degrees per second around its local up axis every frame.
 */
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class CoinRotater : MonoBehaviour
    {
		private readonly Vector3 vectorUp = new Vector3(0f, 1f,0f);

        private void Update()
        {
            transform.Rotate(vectorUp, Time.deltaTime*200f);
        }
    }
}
