/*
 * Runs a computer-controlled character that each frame, while alive, wanders in a random direction
 * and switches to a random mask, each on its own random timer. Direction changes go out through
 * the DirectionObserver's PropertyChanged event, and mask changes go out through the service's own
 * PropertyChanged event. killCharacter stops both timers and zeroes the direction.
 * DirectionObserver raises its event only when the value really changes, while MaskObserver raises
 * it on every assignment.
 */
using System;
using UnityEngine;
using System.ComponentModel;
using UniRx;
using GLOBALENV;

namespace MaskAttack.Services
{
    /// <summary>
    /// Service bot
    /// </summary>
    public class BotService : MonoBehaviour, ICharacterService
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public GlobalENV.TypeMask targetMask { get; set; }
        public DirectionObserver direction { get; } = new DirectionObserver();
        public bool alive = true;

        float currentActionTime =0f;
        float delayCurrentAction = 0f;

        float delaySwitchDirection = 0;
        float currentDirectionTime = 0f;

        bool SwitchActionBool()
        {
            // Strictly greater, so with both values at 0 the first check fails until some time has
            // been added.
            return currentActionTime > delayCurrentAction ;
        }

        void ChooseRandomMask()
        {
            if (SwitchActionBool())
            {
                currentActionTime = 0f;
                // Int Random.Range excludes its upper bound, so the index is 0 to 3 and only the
                // first four values returned by Enum.GetValues can be drawn.
                GlobalENV.TypeMask targetmask = (GlobalENV.TypeMask)System.Enum.GetValues(typeof(GlobalENV.TypeMask)).GetValue(UnityEngine.Random.Range(0, 4));
                // The timer was reset above, so the next mask draw comes 1 to 3 seconds from now.
                delayCurrentAction = UnityEngine.Random.Range(1f, 3f);

                // Drawing the same mask again still restarts the timer but raises no event.
                if (this.targetMask != targetmask)
                {
                    this.targetMask = targetmask;
                    NotifyMaskChanged();
                }
            }
        

        }

        bool SwitchMovingBool()
        {
            return currentDirectionTime > delaySwitchDirection;
        }

        void ChooseDirection()
        {
            // On the first frame currentDirectionTime is still 0, so no direction is chosen; it is
            // picked on the second frame, after deltaTime has been added.
            if (SwitchMovingBool())
            {
                // start timer
                currentDirectionTime = 0f;

                // get random direction
                Vector3 randVector = UnityEngine.Random.insideUnitCircle;

                // dead zone instead of 0
                Vector3 pos = (randVector.sqrMagnitude > 0.3f) ? randVector: Vector3.zero;

                // set direction
                direction.Direction = new Vector2(pos.x, pos.y);

                // delay
                delaySwitchDirection = UnityEngine.Random.Range(0.5f, 3f);
            }
        }


        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // Once killCharacter clears this flag, neither timer advances and no new direction or
            // mask is drawn.
            if (alive)
            {
                ChooseDirection();

                currentDirectionTime += Time.deltaTime;
                // The mask timer is advanced before the check, so on the first frame it exceeds
                // its zero delay and a mask is picked at once.
                currentActionTime += Time.deltaTime;
                ChooseRandomMask();
            }
        }

        public void NotifyMaskChanged(string propertyName = null)
        {
            // The callers here pass no name, so listeners get a null property name, which by
            // convention means the whole object changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void killCharacter()
        {
            /// set is moving to 0
            alive = false;
            // The Vector3 converts to Vector2.zero, and observers are notified only if the bot was
            // moving.
            direction.Direction = Vector3.zero;
        }
    }




    public class DirectionObserver : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Vector2 DirectionValue = Vector2.zero;

        public Vector2 Direction
        {
            get { return DirectionValue; }
            set
            {
                // The equality check suppresses repeat events, for example when the bot redraws
                // the dead-zone zero twice in a row.
                if (DirectionValue != value)
                {
                    DirectionValue = value; // update the value
                    NotifyPropertyChanged("Direction"); // notify to update UI
                }
            }
        }
    }

    public class MaskObserver : INotifyPropertyChanged
    {
        private GlobalENV.TypeMask targetmaskValue;

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        public GlobalENV.TypeMask TargetMask
        {
            get { return targetmaskValue; }
            set
            {
                    // Unlike Direction, this raises an event even when the same mask is assigned
                    // again.
                    targetmaskValue = value; // update the value
                    NotifyPropertyChanged("TargetMask"); // notify to update UI
            }
        }
    }




}
