/*
 * Drives a wandering bot on the NavMesh with a two-state loop that alternates between pausing and
 * moving. Start sets up the agent, pulls it onto the NavMesh if needed, begins in a random pause,
 * and subscribes Tick to every frame. Tick counts the state timer down, and EnterMove or
 * EnterPause switch state and reset it. The agent moves the position, while Tick turns the
 * transform toward the agent's desired velocity at a capped rate. The per-frame subscription is
 * held in a disposable group that is released on destroy.
 */
using NaughtyAttributes;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.AI;

namespace MaskAttack.Core.UI
{
    [RequireComponent(typeof(NavMeshAgent))]
    [DisallowMultipleComponent]
    public class BotVM : MonoBehaviour
    {
        [Header("Refs")]
        [SerializeField] private NavMeshAgent m_Agent;

        [Header("Movement")]
        [SerializeField] private float m_MoveSpeed = 3.5f;
        /// <summary>
        /// Largest turn per second; at 540 and 60 frames per second each frame turns at most 9
        /// degrees.
        /// </summary>
        [SerializeField] private float m_RotationSpeedDegPerSec = 540f;

        [Header("Wander")]
        [SerializeField] private float m_WanderRadius = 8f;
        [SerializeField] private float m_ArriveDistance = 0.35f;
        /// <summary>
        /// Min and max seconds passed to RandomRange; a move ends on timeout even if the target is
        /// not reached.
        /// </summary>
        [SerializeField] private Vector2 m_MoveDurationRange = new Vector2(1.5f, 4f);
        [SerializeField] private Vector2 m_PauseDurationRange = new Vector2(0.5f, 2f);

        [Header("NavMesh")]
        [SerializeField] private float m_SnapToNavMeshRadius = 3f;

        private readonly CompositeDisposable m_Disposables = new CompositeDisposable();

        private enum State { Moving, Pausing }

        /// <summary>
        /// Starts as Pausing, but Start calls EnterPause anyway to give the first pause a random
        /// length.
        /// </summary>
        private State m_State = State.Pausing;
        /// <summary>
        /// Seconds left in the current state, lowered by Time.deltaTime in Tick.
        /// </summary>
        private float m_StateTimer;
        private Vector3 m_CurrentTarget;

        private void Awake()
        {
            if (m_Agent == null)
            {
                m_Agent = GetComponent<NavMeshAgent>();
            }
        }

        private void Start()
        {
            ConfigureAgent();
            SnapToNavMeshIfNeeded();

            EnterPause(RandomRange(m_PauseDurationRange));

            Observable
                .EveryUpdate()
                .Subscribe(_ => Tick())
                .AddTo(m_Disposables);
        }

        private void OnDestroy()
        {
            m_Disposables.Dispose();
        }

        /// <summary>
        /// The high acceleration lets the bot reach full speed almost at once. Zero stopping
        /// distance and no auto-braking keep the agent at speed up to the target, so Tick's
        /// m_ArriveDistance check decides arrival.
        /// </summary>
        private void ConfigureAgent()
        {
            m_Agent.speed = m_MoveSpeed;
            m_Agent.acceleration = 80f;
            m_Agent.angularSpeed = 0f;
            m_Agent.stoppingDistance = 0f;
            m_Agent.autoBraking = false;

            // IMPORTANT: we control rotation ourselves for controlled max degrees/sec.
            m_Agent.updateRotation = false;

            // We let the agent drive position via NavMesh movement.
            m_Agent.updatePosition = true;
        }

        /// <summary>
        /// If no NavMesh point lies within m_SnapToNavMeshRadius, the error is logged and the
        /// component is disabled. Tick also returns early while the agent is off the NavMesh.
        /// </summary>
        private void SnapToNavMeshIfNeeded()
        {
            if (m_Agent.isOnNavMesh)
                return;

            if (NavMesh.SamplePosition(transform.position, out var hit, m_SnapToNavMeshRadius, NavMesh.AllAreas))
            {
                m_Agent.Warp(hit.position);
            }
            else
            {
                Debug.LogError("[BotVM] Cannot find NavMesh near bot. Check bake / position / AgentType.");
                enabled = false;
            }
        }

        private void Tick()
        {
            if (!m_Agent.enabled || !m_Agent.isOnNavMesh)
                return;

            m_StateTimer -= Time.deltaTime;

            switch (m_State)
            {
                case State.Pausing:
                {
                    // Zeroing velocity every pausing frame stops any sliding left over from the
                    // move, since ResetPath alone does not brake the agent.
                    m_Agent.velocity = Vector3.zero;

                    if (m_StateTimer <= 0f)
                    {
                        EnterMove(RandomRange(m_MoveDurationRange));
                    }
                    break;
                }

                case State.Moving:
                {
                    // Ends the move on arrival or on timeout, whichever comes first, and returns
                    // so that no new path or rotation is applied in this frame.
                    if (Vector3.Distance(transform.position, m_CurrentTarget) <= m_ArriveDistance || m_StateTimer <= 0f)
                    {
                        EnterPause(RandomRange(m_PauseDurationRange));
                        return;
                    }

                    // Re-issues the destination if the path was lost or replaced, so the bot keeps
                    // heading for the chosen point.
                    if (!m_Agent.hasPath || m_Agent.destination != m_CurrentTarget)
                    {
                        m_Agent.SetDestination(m_CurrentTarget);
                    }

                    Vector3 desiredVel = m_Agent.desiredVelocity;

                    // Turns only when desired speed is above 0.1 (squared 0.01), so the facing
                    // does not jitter when the agent is nearly still.
                    if (desiredVel.sqrMagnitude > 0.01f)
                    {
                        Quaternion targetRot = Quaternion.LookRotation(desiredVel.normalized, Vector3.up);
                        float maxStep = m_RotationSpeedDegPerSec * Time.deltaTime;
                        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, maxStep);
                    }
                    break;
                }
            }
        }

        private void EnterMove(float duration)
        {
            m_State = State.Moving;
            m_StateTimer = duration;

            if (TryPickRandomNavMeshPoint(transform.position, m_WanderRadius, out var point))
            {
                m_CurrentTarget = point;
                m_Agent.SetDestination(m_CurrentTarget);
            }
            else
            {
                // If no point is found, a short 0.25 s pause makes Tick try again soon without
                // changing the timer rules.
                EnterPause(0.25f);
            }
        }

        private void EnterPause(float duration)
        {
            m_State = State.Pausing;
            m_StateTimer = duration;

            // Clears the route so that the agent does not keep walking during the pause.
            if (m_Agent.hasPath)
                m_Agent.ResetPath();
        }

        private static float RandomRange(Vector2 range)
        {
            return UnityEngine.Random.Range(range.x, range.y);
        }

        /// <summary>
        /// Makes up to 12 tries. Each picks a random XZ offset within radius around origin and
        /// keeps the first NavMesh point within 2 units of it. If every try fails, result is set to
        /// origin and false is returned.
        /// </summary>
        private static bool TryPickRandomNavMeshPoint(Vector3 origin, float radius, out Vector3 result)
        {
            for (int i = 0; i < 12; i++)
            {
                Vector2 rnd = UnityEngine.Random.insideUnitCircle * radius;

                Vector3 candidate = origin + new Vector3(rnd.x, 0f, rnd.y);

                if (NavMesh.SamplePosition(candidate, out var hit, 2.0f, NavMesh.AllAreas))
                {
                    result = hit.position;
                    return true;
                }
            }

            result = origin;
            return false;
        }
    }
}
