/*
 * Translates gameplay calls into Animator parameters, sounds and visual effects for one character.
 * Start caches hashes for every parameter, trigger and state name, and Update feeds a damped
 * MoveSpeed from the latest value set by SetMoveSpeed01 or SetMoveVectorXZ. Root motion is applied
 * by hand in OnAnimatorMove, and only while a flag is set. LateUpdate sets that flag on entering
 * the Teleport or FallingBack state and clears it on leaving both. Action triggers are ignored
 * once SetGameOver has run, until ResetGame or ClearGameOver clears the game-over flag.
 * StayOnTheFloor and ResetGame freeze and unfreeze the Animator.
 */
using MaskAttack.Services;
using UnityEngine;
namespace MaskAttack.Core.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Animator))]
    public sealed class CharacterAnimatorViewModel : MonoBehaviour
    {
        [SerializeField] PunchVM m_PunchVM;
        [SerializeField] FaceAnimation m_FaceAnimation;
        [Header("Locomotion")]
        [SerializeField] private float m_MoveSpeedDampTime = 0.10f;
        [SerializeField] private float m_MoveDeadZone = 0.10f;

        [Header("Animator Params")]
        [SerializeField] private string m_ParamMoveSpeed = "MoveSpeed";
        [SerializeField] private string m_ParamIsGameOver = "IsGameOver";
        [SerializeField] private string m_ParamGameOverState = "GameOverState";

        [Header("Animator Triggers")]
        [SerializeField] private string m_TrigPunch = "Punch";
        [SerializeField] private string m_TrigMask = "Mask";
        [SerializeField] private string m_TrigBlocking = "Blocking";
        [SerializeField] private string m_TrigTeleport = "Teleport";
        [SerializeField] private string m_TrigFallingBack = "FallingBack";

        [Header("Mask Visual Animation")]
        [SerializeField] private MaskAnimation m_MaskAnimation;

        [Header("Root Motion Gate (handled by script)")]
        [SerializeField] private bool m_EnableRootMotionForBaseActions = true;

        [Header("Root Motion States (state names in Base Layer)")]
        [SerializeField] private string m_TeleportStateName = "Teleport";
        [SerializeField] private string m_FallingBackStateName = "FallingBack";

        [Header("Snap Y")]
        [SerializeField] private bool m_SnapYOnRootMotionEnd = true;
        /// <summary>
        /// World Y that SnapYTo receives when a root-motion state ends, if m_SnapYOnRootMotionEnd
        /// is set.
        /// </summary>
        [SerializeField] private float m_SnapYValue;

        [Header("Teleport FX")]
        [SerializeField] private TeleportAnimation m_TeleportAnimation; // -> a mettre sur le sprite

        private Animator m_Animator;

        // Animator param hashes (cached)
        private int m_HashMoveSpeed;
        private int m_HashIsGameOver;
        private int m_HashGameOverState;

        private int m_HashPunch;
        private int m_HashMask;
        private int m_HashBlocking;
        private int m_HashTeleport;
        private int m_HashFallingBack;

        private int m_HashTeleportState;
        private int m_HashFallingBackState;

        // State
        private float m_TargetMoveSpeed01;
        /// <summary>
        /// Set by SetGameOver. While true, Update forces MoveSpeed to 0, action triggers are
        /// ignored and root motion is not enabled.
        /// </summary>
        private bool m_IsGameOver;

        /// <summary>
        /// Read by OnAnimatorMove; set and cleared only by LateUpdate edge detection, SetGameOver
        /// and ResetGame.
        /// </summary>
        private bool m_AllowRootMotion;
        /// <summary>
        /// The previous frame's state membership, so that LateUpdate can detect enter and exit
        /// edges.
        /// </summary>
        private bool m_WasInTeleport;
        private bool m_WasInFallingBack;
        private void Start()
        {
            m_Animator = GetComponent<Animator>();
            // Kept off: because OnAnimatorMove exists, root motion is handed to this script, which
            // decides when to apply it.
            m_Animator.applyRootMotion = false;

            m_HashMoveSpeed = Animator.StringToHash(m_ParamMoveSpeed);
            m_HashIsGameOver = Animator.StringToHash(m_ParamIsGameOver);
            m_HashGameOverState = Animator.StringToHash(m_ParamGameOverState);

            m_HashPunch = Animator.StringToHash(m_TrigPunch);
            m_HashMask = Animator.StringToHash(m_TrigMask);
            m_HashBlocking = Animator.StringToHash(m_TrigBlocking);
            m_HashTeleport = Animator.StringToHash(m_TrigTeleport);
            m_HashFallingBack = Animator.StringToHash(m_TrigFallingBack);

            m_HashTeleportState = Animator.StringToHash(m_TeleportStateName);
            m_HashFallingBackState = Animator.StringToHash(m_FallingBackStateName);
        }

        private void Update()
        {
            // Zeroes values below the dead zone. With the default 0.10, an input of 0.05 becomes 0
            // while 0.3 is passed on.
            float v = Mathf.Clamp01(m_TargetMoveSpeed01);
            if (v < m_MoveDeadZone) v = 0f;
            if (m_IsGameOver) v = 0f;

            // Smooth MoveSpeed to avoid pops
            m_Animator.SetFloat(m_HashMoveSpeed, v, m_MoveSpeedDampTime, Time.deltaTime);
        }

        /// <summary>
        /// Called by Unity when root motion data is computed.
        /// We gate it using m_AllowRootMotion to apply it ONLY during Teleport/FallingBack.
        /// </summary>
        private void OnAnimatorMove()
        {
            if (!m_AllowRootMotion)
                return;

            // Adds the Animator's per-frame root delta to the transform, so Teleport and
            // FallingBack can move the character.
            transform.position += m_Animator.deltaPosition;
            transform.rotation *= m_Animator.deltaRotation;
        }

        private void LateUpdate()
        {
            // Detect transition into Teleport / FallingBack on Base Layer (0)
            var st = m_Animator.GetCurrentAnimatorStateInfo(0);

            // Compares short names, so the states must lie on layer 0 and be named as in
            // m_TeleportStateName and m_FallingBackStateName.
            bool inTeleport = st.shortNameHash == m_HashTeleportState;
            bool inFallingBack = st.shortNameHash == m_HashFallingBackState;

            // ON ENTER
            if (!m_WasInTeleport && inTeleport)
            {
                // On entry the flag is enabled only when allowed and the game is not over. The
                // state is still tracked below, so a later exit edge will clear it.
                if (m_EnableRootMotionForBaseActions && !m_IsGameOver)
                    m_AllowRootMotion = true;
            }

            if (!m_WasInFallingBack && inFallingBack)
            {
                if (m_EnableRootMotionForBaseActions && !m_IsGameOver)
                    m_AllowRootMotion = true;
            }

            // ON EXIT
            if (m_WasInTeleport && !inTeleport && !inFallingBack)
            {
                m_AllowRootMotion = false;

                if (m_SnapYOnRootMotionEnd)
                    SnapYTo(m_SnapYValue);
            }

            if (m_WasInFallingBack && !inFallingBack && !inTeleport)
            {
                m_AllowRootMotion = false;

                if (m_SnapYOnRootMotionEnd)
                    SnapYTo(m_SnapYValue);
            }

            m_WasInTeleport = inTeleport;
            m_WasInFallingBack = inFallingBack;
        }

        // ---------------------------
        // Public API (non-UI)
        // ---------------------------
        private void OnDestroy()
        {

        }
        /// <summary>
        /// Called by your UI ViewModel each time InputService fires.
        /// Scales animation speed, NOT character speed.
        /// </summary>
        public void SetMoveSpeed01(float moveSpeed01)
        {
            // Stored only; Update reads it next frame, applies the dead zone and damps it into the
            // Animator.
            m_TargetMoveSpeed01 = Mathf.Clamp01(moveSpeed01);
        }

        public void SetMoveVectorXZ(Vector2 moveWorldXZ)
        {
            // Converts a 2D input vector into a [0..1] "movement intensity" value for the Animator.
            // Only magnitude is used here; direction is handled elsewhere.
            m_TargetMoveSpeed01 = Mathf.Clamp01(moveWorldXZ.magnitude);
        }
        [SerializeField] AudioSource AudioEsquive;
        [SerializeField] AudioSource AudioMagicMask;
        [SerializeField] AudioSource AudioPunch;
        [SerializeField] AudioSource AudioMortf;
        /// <summary>
        /// Every trigger method returns at once after game over, so no sound or trigger fires then.
        /// The AudioSource fields must be assigned, because they are played without a null check.
        /// </summary>
        public void TriggerPunch()
        {
            if (m_IsGameOver)
                return;
            AudioPunch.Play();
            FireTrigger(m_HashPunch);
        }

        public void TriggerBlocking()
        {
            if (m_IsGameOver)
                return;
            FireTrigger(m_HashBlocking);
        }

        public void TriggerMask(int maskIndex) //-> trigger animation
        {
            if (m_IsGameOver)
                return;
            AudioMagicMask.Play();
            FireTrigger(m_HashMask);

            if (m_MaskAnimation != null)
                m_MaskAnimation.PlayMask(maskIndex);
        }

        public void TriggerTeleport()
        {
            if (m_IsGameOver)
                return;

            // The smoke effect is optional and starts with its own short delay, while the teleport
            // trigger fires at once.
            if (m_TeleportAnimation != null)
                m_TeleportAnimation.Play();
            AudioEsquive.Play();
            // Keep the Animator RootMotion OFF and rely on OnAnimatorMove gating.
            FireTrigger(m_HashTeleport);
        }

        public void TriggerFallingBack()
        {
            if (m_IsGameOver)
                return;
            AudioMortf.Play();
            FireTrigger(m_HashFallingBack);
            // Unlike the other optional references, m_FaceAnimation is called without a null check
            // here, and also in ResetGame and SetGameOver.
            m_FaceAnimation.SetMaskFalling();
        }
        bool isdead;
        /// <summary>
        /// Runs once per life, guarded by isdead. After 2 seconds InvokeSetSpeed sets the Animator
        /// speed to 0, freezing the current pose. CancelInvoke first keeps only one pending freeze.
        /// </summary>
        public void StayOnTheFloor()
        {
            if (!isdead)
            {
                isdead = true;
                Debug.Log("WEfEW");
                CancelInvoke("InvokeSetSpeed");
                Invoke("InvokeSetSpeed", 2);
            }
        }
        void InvokeSetSpeed()
        {
            m_Animator.speed = 0f;
        }
        public void ResetGame()
        {
            // Cancels a pending freeze before restoring speed; otherwise a freeze scheduled before
            // the reset could still fire afterwards.
            CancelInvoke("InvokeSetSpeed");
            if (m_Animator != null)
                m_Animator.speed = 1f;
            isdead = false;
            m_FaceAnimation.ResetFace();

            m_IsGameOver = false;
            m_TargetMoveSpeed01 = 0f;


            // Clears the root-motion edge state so that the next LateUpdate starts fresh instead
            // of firing an exit snap.
            m_AllowRootMotion = false;
            m_WasInTeleport = false;
            m_WasInFallingBack = false;

            if (m_Animator != null)
            {
                m_Animator.SetBool(m_HashIsGameOver, false);
            }
            // Clears triggers set before the reset so that they do not replay when play resumes.
            ResetAllTriggers();
        }

        public void SetGameOver(GameOverAnim anim)
        {
            // Uses the PlayerId of the nearest PlayerService above this object for the face; with
            // none found, the face is left as it is.
            PlayerService parent = GetComponentInParent<PlayerService>();
            if (parent != null)
                m_FaceAnimation.SetFace(parent.PlayerId);


            m_IsGameOver = true;
            m_TargetMoveSpeed01 = 0f;

            m_AllowRootMotion = false;
            m_WasInTeleport = false;
            m_WasInFallingBack = false;

            // The game-over variant is sent as its enum value (Victory is 1, Bow 2, Crying 3)
            // along with the IsGameOver flag.
            m_Animator.SetInteger(m_HashGameOverState, (int)anim);
            m_Animator.SetBool(m_HashIsGameOver, true);

            // Drops any pending action trigger so that it cannot interrupt the game-over
            // animation.
            ResetAllTriggers();
        }

        public void ClearGameOver()
        {
            // Lighter than ResetGame: only the game-over flag and the Animator parameters are
            // cleared. Triggers, freeze state and root-motion flags are left unchanged.
            m_IsGameOver = false;
            m_Animator.SetBool(m_HashIsGameOver, false);
            m_Animator.SetInteger(m_HashGameOverState, (int)GameOverAnim.None);
        }

        // ---------------------------
        // Internals
        // ---------------------------

        public enum GameOverAnim
        {
            None = 0,
            Victory = 1,
            Bow = 2,
            Crying = 3
        }
        /// <summary>
        /// Forces the Transform's Y position.
        /// Useful right after root-motion dash to solve residual 1-2px desync between script and animation values.
        /// </summary>
        public void SnapYNow(float yValue = 0)
        {
            SnapYTo(yValue);
        }

        /// <summary>
        /// Resetting before setting means a trigger fired again before it was consumed counts once,
        /// not as a queued extra.
        /// </summary>
        private void FireTrigger(int triggerHash)
        {
            // ResetTrigger prevents "queued" triggers (non-deterministic timing and weird replay).
            m_Animator.ResetTrigger(triggerHash);
            m_Animator.SetTrigger(triggerHash);
        }

        private void ResetAllTriggers()
        {
            m_Animator.ResetTrigger(m_HashPunch);
            m_Animator.ResetTrigger(m_HashMask);
            m_Animator.ResetTrigger(m_HashBlocking);
            m_Animator.ResetTrigger(m_HashTeleport);
            m_Animator.ResetTrigger(m_HashFallingBack);
        }

        /// <summary>
        /// Sets world Y, then writes the local position and rotation to zero, so the final pose
        /// follows the parent transform.
        /// </summary>
        private void SnapYTo(float y)
        {
            Vector3 p = transform.position;
            p.y = y;

            transform.position = p;
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
        }
        public void ActivePunch()
        {
            if (m_PunchVM != null)
            {
                m_PunchVM.Active();
            }
        }
        public void DesactivePunch()
        {
            if (m_PunchVM != null)
            {
                m_PunchVM.Desactive();
            }
        }
        public void ShowFace(int playerId)
        {

        }
    }
}
