using System.Collections.Generic;
using MaskAttack.Core.Services;
using UnityEngine;
using Zenject;

namespace MaskAttack.Core.UI
{
    /// <summary>
    /// The reach of a punch, opened and closed by the punch animation's events. While open, each
    /// character in a sphere in front of the owner is hit once: it loses a life unless it blocks,
    /// falls, and is reported to the gameplay service.
    /// </summary>
    public class PunchVM : MonoBehaviour
    {
        #region Dependencies
        /// <summary>
        /// Bots are cloned without the container, so on them this stays null and hits are not
        /// reported.
        /// </summary>
        [Inject] private IGameplayService m_GameplayService;
        #endregion

        #region Fields
        [Header("Reach")]
        [SerializeField] private float m_Radius = 1f;
        /// <summary>
        /// How far in front of the owner the centre of the sphere is.
        /// </summary>
        [SerializeField] private float m_Distance = 1f;

        private Character m_Owner;
        private bool m_IsActive;
        /// <summary>
        /// Characters already hit by the open punch, so a hit counts once however many frames the
        /// punch stays open.
        /// </summary>
        private readonly HashSet<Character> m_HitCharacters = new HashSet<Character>();
        #endregion

        #region Public methods
        public void Active()
        {
            m_IsActive = true;
            m_HitCharacters.Clear();
        }

        public void Desactive()
        {
            m_IsActive = false;
            m_HitCharacters.Clear();
        }
        #endregion

        #region LifeCycle
        private void Awake()
        {
            m_Owner = GetComponentInParent<Character>();
        }

        private void Update()
        {
            if (!m_IsActive || m_Owner == null)
                return;

            Vector3 center = m_Owner.transform.position + m_Owner.transform.forward * m_Distance;
            Collider[] colliders = Physics.OverlapSphere(center, m_Radius);
            foreach (Collider collider in colliders)
            {
                Character character = collider.GetComponentInParent<Character>();
                if (character == null || character == m_Owner || m_HitCharacters.Contains(character))
                    continue;

                m_HitCharacters.Add(character);
                Hit(character);
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// A character already at 0 lives lies on the floor and cannot be hit again.
        /// </summary>
        private void Hit(Character character)
        {
            if (character.m_Life <= 0)
                return;

            if (!character.m_IsBlocking)
                character.m_Life--;

            character.Falling();

            if (m_GameplayService != null)
                m_GameplayService.ReportCharacterGotPunch(character);
        }
        #endregion
    }
}
