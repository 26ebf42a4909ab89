/*
 * Plays a smoke particle burst for a teleport, started through a short DOTween sequence. Play
 * kills any sequence still running, waits m_DelayBeforePlay, then clears, activates and replays
 * the particles. If m_StopAfterSeconds is above zero, it then stops emitting and hides them. The
 * particle object starts hidden, and the sequence is killed when the component is disabled.
 */
using DG.Tweening;
using UnityEngine;

namespace MaskAttack.Core.UI
{
    public sealed class TeleportAnimation : MonoBehaviour
    {
        [Header("Timing")]
        [SerializeField] private float m_DelayBeforePlay = 0.05f;

        [Header("Particles")]
        [SerializeField] private ParticleSystem m_SmokeExplosion;

        [Header("Optional - Stop After (0 = no stop)")]
        [SerializeField] private float m_StopAfterSeconds = 0f;

        private Sequence m_Seq;

        private void Awake()
        {
            if (m_SmokeExplosion != null)
                m_SmokeExplosion.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            m_Seq?.Kill();
        }

        public void Play()
        {
            // Without particles assigned, Play does nothing.
            if (m_SmokeExplosion == null)
                return;

            // A chaque appel, on relance proprement
            m_Seq?.Kill();

            m_Seq = DOTween.Sequence()
                .AppendInterval(m_DelayBeforePlay)
                .AppendCallback(() =>
                {
                    // reset propre
                    m_SmokeExplosion.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                    m_SmokeExplosion.gameObject.SetActive(true);
                    m_SmokeExplosion.Play(true);
                });

            if (m_StopAfterSeconds > 0f)
            {
                m_Seq.AppendInterval(m_StopAfterSeconds)
                    .AppendCallback(() =>
                    {
                        if (m_SmokeExplosion != null)
                        {
                            // StopEmitting lets existing particles finish, but deactivating the
                            // object right after hides them at once.
                            m_SmokeExplosion.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                            m_SmokeExplosion.gameObject.SetActive(false);
                        }
                    });
            }
        }
    }
}
