/*
 * Connects a human player's input to a character. SetInput subscribes to one movement stream and
 * four action streams. Movement values go into the DirectionObserver, and each action sets a fixed
 * mask and raises PropertyChanged with a null property name. AddTo(this) ties every subscription
 * to this component, so UniRx disposes them when the GameObject is destroyed.
 */
using System;
using UnityEngine;
using System.ComponentModel;
using UniRx;
using MaskAttack.Core.Services;
using GLOBALENV;

namespace MaskAttack.Services
{
    /// <summary>
    /// Service player
    /// </summary>
    public class PlayerService : MonoBehaviour, ICharacterService
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int PlayerId;
        public GlobalENV.TypeMask targetMask { get; set; }

        public DirectionObserver direction { get; } = new DirectionObserver();

        IInputService m_Input;

        public void SetPlayerId(int playerId)
        {
            PlayerId = playerId;
        }

        public void SwitchMask(GlobalENV.TypeMask mask)
        {
            // update maks
            targetMask = mask;
            // Raises the event on every call, even when the chosen mask is unchanged.
            NotifyMaskChanged();
        }

        public void SetInput(IInputService input)
        {
            m_Input = input;

            // Each value from the move stream is written straight through, and DirectionObserver
            // drops repeats of the same vector.
            m_Input.Move.Subscribe(v =>
            {
                direction.Direction = v;
            }).AddTo(this);

            m_Input.OnActionRed.Subscribe(_ =>
            {
                SwitchMask(GlobalENV.TypeMask.Red);
            }).AddTo(this);

            m_Input.OnActionBlue.Subscribe(_ =>
            {
                SwitchMask(GlobalENV.TypeMask.Gray);
            }).AddTo(this);

            m_Input.OnActionYellow.Subscribe(_ =>
            {
                SwitchMask(GlobalENV.TypeMask.Yellow);
            }).AddTo(this);

            m_Input.OnActionGreen.Subscribe(_ =>
            {
                SwitchMask(GlobalENV.TypeMask.Green);
            }).AddTo(this);
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void NotifyMaskChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Only logs the death; the direction and subscriptions stay as they were, unlike
        /// BotService, which stops and zeroes its movement.
        /// </summary>
        public void killCharacter()
        {
            Debug.Log("player dead");
        }
    }

}
