/*
 * Fades a full-screen GUI background from opaque to transparent. Awake takes the renderer's
 * material, sets its scroll speed to 0 and hides the object. Background color events then set the
 * color with zero alpha, skipping the first event. FadeBackground shows the object, lowers the
 * alpha along fadeCurve and hides the object again.
 */
using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class SkinFader : MonoBehaviour
    {
        [SerializeField] private MeshRenderer guiBackgroundMeshRenderer;

        private Material backgroundMaterial;
        [SerializeField] AnimationCurve fadeCurve;
        [SerializeField] float fadeSpeed;

        private int colorProperty;

        /// <summary>
        /// Only later background changes recolor the fader, because the first one is ignored.
        /// </summary>
        private bool firstColorChange = true;

        void Awake ()
        {
            backgroundMaterial = guiBackgroundMeshRenderer.material;
            backgroundMaterial.SetFloat ("_ScrollSpeed", 0);
            colorProperty = Shader.PropertyToID ("_Color");
            
            guiBackgroundMeshRenderer.gameObject.SetActive (false);
            
            EventsManager.OnBackgrounColorChange += ChangeBackground;
        }
        
        void OnDestroy ()
        {
            EventsManager.OnBackgrounColorChange -= ChangeBackground;
        }

        public void ChangeBackground (Color newBackgroundColor, bool initialBg)
        {
            if (firstColorChange) {
                firstColorChange = false;
                return;
            }
            
            // Alpha is set to 0 so the new color stays invisible until a fade runs.
            newBackgroundColor.a = 0;
            backgroundMaterial.SetColor (colorProperty, newBackgroundColor);
        }

        public void FadeBackground ()
        {
            StartCoroutine (FadeBackgroundCoroutine ());
        }

        private IEnumerator FadeBackgroundCoroutine ()
        {
            guiBackgroundMeshRenderer.gameObject.SetActive (true);
            float progress = 0;
            
            Color color = backgroundMaterial.GetColor (colorProperty);
            
            while (progress <= 1) {
                // Alpha is 1 minus the clamped curve value. Progress advances by fadeSpeed per
                // second, so fadeSpeed 2 fades in about half a second.
                color.a = Mathf.Lerp (1, 0, fadeCurve.Evaluate (progress));
                backgroundMaterial.SetColor (colorProperty, color);
                
                progress += Time.deltaTime * fadeSpeed;
                yield return null;
                
            }
            
            // Forces alpha to exactly 0, since the loop may exit before the curve reaches its end,
            // and then hides the object.
            color.a = 0;
            backgroundMaterial.SetColor (colorProperty, color);
            guiBackgroundMeshRenderer.gameObject.SetActive (false);
            
        }
    }
}
