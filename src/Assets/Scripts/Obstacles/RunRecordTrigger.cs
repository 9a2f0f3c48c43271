/*
 * Fires a one-time record mark as soon as its world z reaches zero or less. It plays the record
 * sound, jumps the animator to the Record state and plays the pickup effect. A restart event
 * returns the animator to Idle and arms the mark again.
 */
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class RunRecordTrigger : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private PickableItemEffect pickableItemEffect;
        
        private int idle;
        private int  newRecord;
        private int newRecordSound;
        
        private bool triggered;
        private Transform transformCache;

        private void Awake()
        {
            newRecordSound = SoundManager.ClipNameToId("Record");
            
            // Hashes are computed once so that Animator.Play receives ints instead of strings.
            idle = Animator.StringToHash("Idle");
            newRecord = Animator.StringToHash("Record");
            
            transformCache = transform;
            
            // Kept while the mark is hidden, so it still resets on restart.
            EventsManager.OnRestart += OnRestart;
        }

        private void OnDestroy()
        {
            EventsManager.OnRestart -= OnRestart;
        }

        private void OnRestart()
        {
            triggered = false;
            // Plays Idle from normalized time 0 on layer 0, so the restarted state does not carry
            // over progress from the record animation.
            animator.Play(idle, 0, 0f);
        }
        
        private void Update()
        {   
            if(triggered)
                return;
            
            // Polled every frame until it fires. After that the triggered flag makes Update return
            // early.
            if (transformCache.position.z <= 0)
            {
                SoundManager.Play(newRecordSound);
                animator.Play(newRecord,0,0f);
                pickableItemEffect.PlayPickUpEffect();
                triggered = true;
            }
        }
    }
}
