/*
 * Animates the background material. While scrolling is on, Update moves the main texture offset
 * diagonally, and each color change blends from the current material color over time. Game events
 * turn scrolling on at game start and revive, and off on restart and when all cubes are lost. A
 * color from the background-color event is stored as nextColor and applied when the player enters
 * the next theme. A color flagged as the initial background is applied at once instead.
 */
using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Themes
{
    public class BackgroundController : Singleton<BackgroundController>
    {
        [SerializeField] private float changeTextureSpeed;
        [SerializeField] private float scrollSpeed = 1;

        private MeshRenderer meshRenderer;
        private Material material;

        private int colorProperty = 0;
        private int scrollSpeedProperty = 0;
        
        /// <summary>
        /// Holds the latest requested color until OnPlayerEnteredNextTheme starts the blend; a
        /// newer request before then replaces it.
        /// </summary>
        private Color nextColor;
        
        private Vector2 textureOffset = Vector2.zero;

        private bool scroll;

        private void Awake()
        {
            colorProperty = Shader.PropertyToID("_Color");
            scrollSpeedProperty = Shader.PropertyToID("_ScrollSpeed");
            
            meshRenderer = GetComponent<MeshRenderer>();
            material = meshRenderer.material;

            EventsManager.OnPlayerEnteredNextTheme += OnPlayerEnteredNextTheme;
            EventsManager.OnBackgrounColorChange += ChangeBackground;
            EventsManager.OnStartGame += OnStartGame;
            EventsManager.OnAllCubesLost += OnAllCubesLost;
            EventsManager.OnRestart += OnRestart;
            EventsManager.OnRevive += OnRevive;
        }
        private void OnDisable()
        {
            EventsManager.OnPlayerEnteredNextTheme -= OnPlayerEnteredNextTheme;
            EventsManager.OnBackgrounColorChange -= ChangeBackground;
            EventsManager.OnStartGame -= OnStartGame;
            EventsManager.OnRestart -= OnRestart;
            EventsManager.OnAllCubesLost -= OnAllCubesLost;
            EventsManager.OnRevive -= OnRevive;
        }
        private void OnRevive()
        {
            ScrollBackground(true);
        }
        private void OnAllCubesLost()
        {
            ScrollBackground(false);
        }
        private void OnRestart()
        {
            ScrollBackground(false);
        }
        private void OnStartGame()
        {
            ScrollBackground(true);
        }
        private void OnPlayerEnteredNextTheme()
        {
            StartCoroutine(ChangeMaterial(nextColor));
        }

        public void ScrollBackground(bool scroll)
        {
            this.scroll = scroll;
        }

        public void ChangeBackground(Color newBackgroundColor, bool initialBg)
        {
            nextColor = newBackgroundColor;
            if (initialBg)
                StartCoroutine(ChangeMaterial(newBackgroundColor));
        }
        
        private void Update()
        {
            if (!scroll)
                return;
            
            // The offset is computed from Time.time rather than accumulated, so a resumed scroll
            // jumps to where time puts it. Example: time 12.3 and speed 0.1 give 1.23 % 1 = 0.23
            // on both axes.
            var offset = (Time.time * scrollSpeed) % 1;
            textureOffset.x = offset;
            textureOffset.y = offset;
            material.SetTextureOffset("_MainTex", textureOffset);
        }

        /// <summary>
        /// Blends from whatever color the material has when it starts. progress rises by deltaTime
        /// times changeTextureSpeed, so a speed of 0.5 takes about 2 seconds. The last line sets
        /// the exact target because progress ends just past 1.
        /// </summary>
        private IEnumerator ChangeMaterial(Color backgroundColor)
        {
            float progress = 0;
            var prevColor = material.GetColor(colorProperty);
            while (progress <= 1)
            {
                material.SetColor(colorProperty, Color.Lerp(prevColor, backgroundColor, progress));
                progress += Time.deltaTime * changeTextureSpeed;
                yield return null;
            }

            material.SetColor(colorProperty, backgroundColor);
        }
    }
}
