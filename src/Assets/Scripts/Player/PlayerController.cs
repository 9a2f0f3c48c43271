/*
 * Moves the player tower sideways between whole-number lanes from 0 to 8. Dragging shifts a
 * working x position and picks the nearest lane as the target. Releasing the pointer picks the
 * final lane. Each physics step eases x toward that lane along moveCurve, reports it to
 * PlayerMapLinker and moves the tower's base rigidbody there. Restart returns the base to where it
 * began, and strafe speed and sensitivity come from the loaded game settings.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Player
{
	public class PlayerController : Singleton<PlayerController>
	{
      [SerializeField] private AnimationCurve moveCurve;
      [SerializeField] public float facingRotationDelay;
      [SerializeField] private PlayerTowerController playerMeshController;
      private Rigidbody         meshBaseBody;
      private float             strafeSpeed;
      private float             strafeSens;
      private float             targetLine;
      private Transform         transform;
      private Vector3           position;
      private Vector3           startGamePosition;
      private PlayerMapLinker   playerMapLinker;
      private float             moveTimeElapsed;
      private float             previousX;
      
      
      private void Awake()
      {
         transform    = base.transform;
         // The cast truncates, so a start x of 3.7 gives lane 3.
         targetLine   = (int) transform.position.x;
         meshBaseBody = playerMeshController.GetBaseBody();
         position     = meshBaseBody.position;
         // Saved in local space so OnRestart can put the base back exactly where it started.
         startGamePosition = meshBaseBody.transform.localPosition;
         playerMapLinker   = PlayerMapLinker.Instance;
         EventsManager.OnRestart += OnRestart;
         EventsManager.OnGameSettingsLoaded += GameSettingsLoaded;
      }
      
      private void OnDisable()
      {
         EventsManager.OnRestart -= OnRestart;
         EventsManager.OnGameSettingsLoaded -= GameSettingsLoaded;
      }

      private void OnRestart()
      {
         this.StopAllCoroutines();
         meshBaseBody.transform.localPosition = startGamePosition;
         position = meshBaseBody.position;
         targetLine = (int) transform.position.x;
      }

      public void GameSettingsLoaded(GameSettingsData loadedGameSettingsData)
      {
         strafeSpeed =   loadedGameSettingsData.strafeSpeed;
         strafeSens  =   loadedGameSettingsData.strafeSensetive;
      }

      private void FixedUpdate()
      {
         if (!GameController.move)
         {
            return;
         }
         float deltaTime =  Time.deltaTime;
         // moveTimeElapsed is the input to moveCurve, and strafeSpeed scales how fast it advances.
         // MoveHorizontal and RoundToLine both reset it, so every new target restarts the easing.
         moveTimeElapsed += deltaTime * strafeSpeed;
         // The curve value is the lerp fraction, so x moves toward the lane by that share of the
         // remaining distance on each step.
         position.x = Mathf.Lerp(position.x, targetLine, moveCurve.Evaluate(moveTimeElapsed));
         playerMapLinker.OnPlayerXChanged(position.x);
         meshBaseBody.MovePosition(position);
      }
      
      public void MoveHorizontal(float delta)
      {
         if (!GameController.move)
         {
            return;
         }
         previousX = position.x;
         // Example: x 3.2, delta 0.05 and strafeSens 20 give 4.2, clamped to 0..8, and the target
         // lane becomes 4.
         position.x = Mathf.Clamp(position.x + delta * strafeSens, 0f, 8f);
         targetLine = Mathf.RoundToInt(position.x);
         // Starting slightly below zero means the curve is first sampled just before its origin.
         moveTimeElapsed = -0.05f;
      }
      
      /// <summary>
      /// Called on release with the last pointer delta in pixels; a delta smaller than 0.1 either
      /// way snaps to the nearest lane.
      /// </summary>
      public void RoundToLine(float delta)
      {
         if (Mathf.Abs(delta) < 0.1f)
         {
            targetLine = Mathf.RoundToInt(position.x);
         }
         else
         {
            // The lane follows the direction of the last drag step: moving right from 4.3 picks
            // lane 5, moving left picks lane 4.
            targetLine = (previousX < position.x) ? Mathf.Ceil(position.x) : Mathf.Floor(position.x);
            moveTimeElapsed = 0f;
         }
      }
   }
}
