/*
 * Links an injected input service to direct character movement. Start fails fast if no
 * IInputService was injected, then stores each world-space XZ move vector and logs the four action
 * events. Tick runs every frame from a UniRx subscription; it moves through the
 * CharacterController when there is one, or by setting the transform position, and turns toward
 * the move direction at a capped rate. All subscriptions are released together in OnDestroy.
 */
using MaskAttack.Core.Services;
using UniRx;
using UnityEngine;
using Zenject;

namespace MaskAttack.Core.UI
{
    /// <summary>
    /// PlayerVM connects UniRx streams from InputService to gameplay behavior.
    /// In beginner template, keep it simple: subscribe + log (or move transform).
    /// </summary>
    public class PlayerVM : MonoBehaviour
    {
        [Header("Movement")]
        [SerializeField] private float m_Speed = 4.5f;
        [SerializeField] private float m_RotationSpeedDegPerSec = 720f;
        /// <summary>
        /// Inputs with magnitude below this are ignored completely, so the character neither moves
        /// nor turns.
        /// </summary>
        [SerializeField] private float m_Deadzone = 0.15f;

        /// <summary>
        /// Filled by Zenject; Start checks it because injection can leave it null when bindings are
        /// missing.
        /// </summary>
        [Inject] private IInputService m_InputService;

        [Header("Optional")]
        [SerializeField] private CharacterController m_CharacterController;

        private readonly CompositeDisposable m_Disposables = new CompositeDisposable();

        /// <summary>
        /// Latest move vector from the input stream; Tick reads it every frame, so the last value
        /// holds until a new one arrives.
        /// </summary>
        private Vector2 m_MoveWorldXZ;

        private void Awake()
        {
            if (m_CharacterController == null)
            {
                m_CharacterController = GetComponent<CharacterController>();
            }
        }
        private void Start()
        {
            if (m_InputService == null)
            {
                Debug.LogError("[PlayerVM] IInputService not injected. Check Zenject bindings / SceneContext.");
                // Disabling the component and returning before any subscription means no input
                // handling or movement runs.
                enabled = false;
                return;
            }

            // Subscribe to movement vector (already world-space XZ)
            m_InputService.MoveWorldXZ
                .Subscribe(v =>
                {
                    m_MoveWorldXZ = v;
                })
                .AddTo(m_Disposables);

            // Action events
            m_InputService.OnActionRed
                .Subscribe(_ => Debug.Log("[PlayerVM] RED"))
                .AddTo(m_Disposables);

            m_InputService.OnActionBlue
                .Subscribe(_ => Debug.Log("[PlayerVM] BLUE"))
                .AddTo(m_Disposables);

            m_InputService.OnActionGreen
                .Subscribe(_ => Debug.Log("[PlayerVM] GREEN"))
                .AddTo(m_Disposables);

            m_InputService.OnActionYellow
                .Subscribe(_ => Debug.Log("[PlayerVM] YELLOW"))
                .AddTo(m_Disposables);

            // Simple movement loop
            Observable
                .EveryUpdate()
                .Subscribe(_ => Tick())
                .AddTo(m_Disposables);
        }

        private void OnDestroy()
        {
            m_Disposables.Dispose();
        }

        private void Tick()
        {
            if (m_MoveWorldXZ.magnitude < m_Deadzone)
            {
                return;
            }

            Vector3 dir = new Vector3(m_MoveWorldXZ.x, 0f, m_MoveWorldXZ.y);
            // Normalizes only above unit length: keyboard diagonal (1,1) becomes about
            // (0.71,0.71), while a half-pushed stick keeps half speed. At the default 4.5, an
            // input of 0.5 moves 2.25 units per second.
            if (dir.sqrMagnitude > 1f)
                dir.Normalize();

            float dt = Time.deltaTime;

            // Move
            Vector3 delta = dir * (m_Speed * dt);
            if (m_CharacterController != null)
            {
                // CharacterController.Move applies collisions; the fallback writes the position
                // directly and ignores them.
                m_CharacterController.Move(delta);
            }
            else
            {
                transform.position += delta;
            }

            // Rotate
            Quaternion targetRot = Quaternion.LookRotation(dir, Vector3.up);
            // At 720 degrees per second and 60 frames per second, each frame turns at most 12
            // degrees toward the move direction.
            float maxStep = m_RotationSpeedDegPerSec * dt;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, maxStep);
        }
    }
}
