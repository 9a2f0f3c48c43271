/*
 * Shows a sign that fades in, holds, fades out and then recycles itself, restarting the sequence
 * each time it is enabled from the pool. Both fades step t by six times the frame time, so each
 * lasts about a sixth of a second around the five-second hold.
 */
using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Obstacles
{
    public class BuryPitSign : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer sprite;

        private Color defaultColor;
        private readonly WaitForSeconds lifeTime = new WaitForSeconds(5f);

        private void Awake()
        {
            // Alpha from the prefab, used as the fully visible target of both fades.
            defaultColor = sprite.color;
        }

        private void OnEnable()
        {
            StartCoroutine(FadeOut());
        }

        private IEnumerator FadeOut()
        {
            var color = defaultColor;
            for (float t = 0; t < 1; t += Time.deltaTime * 6f)
            {
                color.a = Mathf.Lerp(0, defaultColor.a, t);
                sprite.color = color;
                yield return null;
            }

            color.a = defaultColor.a;
            sprite.color = color;

            yield return lifeTime;

            for (float t = 0f; t < 1; t += Time.deltaTime * 6f)
            {
                color.a = Mathf.Lerp(defaultColor.a, 0, t);
                sprite.color = color;
                yield return null;
            }

            color.a = 0;
            sprite.color = color;
            
            gameObject.Recycle();
        }
    }
}
