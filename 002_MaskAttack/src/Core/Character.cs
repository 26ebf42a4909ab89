/*
 * Drives one fighter in the arena from an input or bot service. Start picks a PlayerService or
 * BotService component by typeCharacter and listens to its direction and mask events, while the
 * navigation state stream switches gameRunning on and off. Direction events store a flat movement
 * vector, which Update uses each frame to move, turn and time the teleport. Mask events either
 * fire the worn mask's action or switch masks, and both share the timeSinceChange timer as their
 * cooldown.
 */
using UnityEngine;
using System;
using ProjectTemplate;
using System.ComponentModel;
using GLOBALENV;
using MaskAttack.Core.UI;
using UniRx;
using MaskAttack.Core.Services;
using Zenject;
using MaskAttack.Core.Model;

namespace MaskAttack.Core
{
    public class Character : MonoBehaviour
    {
        #region Properties
        /// <summary>
        /// Hit points; the auto-property starts at 0, so IsALive reports false until something
        /// assigns a positive value.
        /// </summary>
        public int m_Life { set; get; }
        /// <summary>
        /// Latest movement input on the ground plane (x and z from the service's 2D direction, y
        /// always 0); read by Move, RotateDirection and Teleport.
        /// </summary>
        [SerializeField] Vector3 direction = Vector3.zero;

        [SerializeField] private CharacterAnimatorViewModel m_CharacterAnimatorViewModel;

        private GlobalENV.TypeMask currentMask; //current mask of the character
        private GlobalENV.TypeMask targetMask;  //ask send by the inputsystem
        /// <summary>
        /// Seconds since the last mask action or switch; grows every frame in Update and is reset
        /// by both, so one timer gates both kinds of request.
        /// </summary>
        private float timeSinceChange;      //with the cooldown

        private float GCD = 1.0f;           //cooldown 

        private MaskAttack.Services.ICharacterService behaviourService;
        [SerializeField] behaviourCharacter typeCharacter;
        private bool animRunning = false;
        /// <summary>
        /// Frames counted since Dash started the teleport animation; Update calls Teleport once it
        /// passes 70, so the delay is counted in frames, not seconds.
        /// </summary>
        private int frametp = 0;
        private bool gameRunning = false; //avoid that the characters run when the game is not engaged
        public bool m_IsBlocking=false;
        [Inject]
        INavigationService navigationService;
        #endregion

        #region MonoBehaviour
        void Awake()
        {
        }
                void Start()
        {
            // Only Player takes PlayerService; every other type, DummyBot included, takes
            // BotService.
            if (typeCharacter == behaviourCharacter.Player) {
            behaviourService= GetComponent<MaskAttack.Services.PlayerService>();
            }
            else
            {
            behaviourService= GetComponent<MaskAttack.Services.BotService>();
            }
            
            // Without a matching service component no input reaches this character, and the death
            // check in Update is skipped as well.
            if (behaviourService != null) {
            behaviourService.direction.PropertyChanged += OnDirectionChanged; 
            behaviourService.PropertyChanged += OnMaskAction;        
            }
            if (navigationService != null)
            {
                // AddTo ties the subscription to this component, so it is disposed when the
                // character's GameObject is destroyed.
                navigationService.State
                    .Subscribe(
                        state =>
                        {

                            StopControl(state);
                        }
                    )
                    .AddTo(this);
            }
            
        }

        void StopControl(NavigationState state) 
        {
            // Entering InGame resets the animator for a new round and enables movement; any other
            // state stops Update's movement, except for DummyBot, which ignores gameRunning.
            if (state == NavigationState.InGame)
            {
                m_CharacterAnimatorViewModel.ResetGame();
            }
            if (state == NavigationState.InGame)
                {
                    gameRunning = true;
                }
            else
                {
                    gameRunning = false;
                }

        }

        public behaviourCharacter GetCharacterType()
        {
            return typeCharacter;
        }

    public float GetDirectionAlignment(Vector3 direction)
        {
            // Near-zero input has no direction to compare, so 0 is returned instead.
            if (direction.sqrMagnitude < 0.0001f)
                return 0f;

            Vector3 targetDir = direction.normalized;
                   float dot = Vector3.Dot(transform.forward.normalized, targetDir);

              // Maps the dot product from [-1, 1] to [0, 1]: facing the target gives 1,
              // perpendicular gives 0.5, facing away gives 0.
              return (dot + 1f) * 0.5f;
        }

        void OnDirectionChanged(object sender, PropertyChangedEventArgs e)
        {
            MaskAttack.Services.DirectionObserver playerDirection = sender as MaskAttack.Services.DirectionObserver;
            if (playerDirection != null) {
                // The service's 2D x/y becomes x/z on the ground; e.g. input (0, 1) moves along
                // world +z.
                direction=new Vector3(playerDirection.Direction.x, 0, playerDirection.Direction.y);
            } 
        }
        private bool DirectionNotNull()
        {
            // Dead zone: input of length 0.15 or less counts as no input for moving and turning.
            return (direction.magnitude>0.15f);
        }
        private void Move()
        {
            float dt = Time.deltaTime;
            Vector3 offset=Vector3.zero;
            if (DirectionNotNull())
            {
                // Speed is 3 units per second scaled by input length, e.g. length 0.5 at dt 0.02
                // moves 0.03 units.
                offset = 3 * dt * direction;
            }
            transform.position += offset;
            m_CharacterAnimatorViewModel.SetMoveSpeed01(direction.magnitude);

        }

        private void RotateDirection()
        {
            if (DirectionNotNull())
            {
                Quaternion toRotation = Quaternion.LookRotation(direction, Vector3.up); 
                 transform.rotation = toRotation;   
            }
        }
        void OnMaskAction(object sender, PropertyChangedEventArgs e)
        {
            MaskAttack.Services.ICharacterService characterService = sender as MaskAttack.Services.ICharacterService;
            if (characterService != null) {
                if (gameRunning||typeCharacter==behaviourCharacter.DummyBot) {
                // targetMask must be stored before ActionMask, because SwitchMask reads this field
                // rather than ActionMask's parameter.
                targetMask=characterService.targetMask;
                ActionMask(targetMask);
                }
            }
            
        }

        private void ActionMask(GlobalENV.TypeMask  targetmask)
        {
            // Acting needs the requested mask to be already worn and its ActionTime cooldown
            // passed; e.g. wearing Red with timeSinceChange 1.5 does nothing, since Red needs more
            // than 2 seconds.
            if ( (timeSinceChange > ActionTime.GetTime(targetmask))&& targetmask==currentMask) //time action for the mask (cd)
              { timeSinceChange = 0.0f;
                switch (targetmask)
                {
                    case GlobalENV.TypeMask.Red : Attack();break;
                    case GlobalENV.TypeMask.Green : Block();break; 
                    case GlobalENV.TypeMask.Yellow : Dash();break; 
                } 
              } 
            else { if (targetmask != currentMask)  //if different -> do switch action cd
                    {
                        // A different mask is a switch request; SwitchMask applies it only after
                        // GCD has passed, and an early request is not queued.
                        SwitchMask();
                    }
            }

        }

        void Dash()
        {
            // Ignored while a teleport is pending, so repeated Yellow actions cannot stack jumps.
            if (animRunning == false) {
                m_CharacterAnimatorViewModel.TriggerTeleport();
                animRunning = true;
                frametp = 0;
            }
        }

        void Teleport() //Called to teleport at the dedicated moment of the anim
        {
              // Jumps 2 units along the current input; with zero input the normalized vector is
              // zero and the character stays put.
              Vector3 TPoffset =  direction.normalized * 2;
              transform.position += TPoffset;
              animRunning = false;
              frametp = 0;
        }
        void Attack()
        {
            m_CharacterAnimatorViewModel.TriggerPunch();
        }

        void Block()
        {
            m_IsBlocking = true;
            // Cancelling first makes repeated blocks restart the 2-second window instead of ending
            // early through an older pending call.
            CancelInvoke("OnBlockingEnding");
            Invoke("OnBlockingEnding", 2.0f);
            m_CharacterAnimatorViewModel.TriggerBlocking();
        }

        public void Falling()
        {            
            m_CharacterAnimatorViewModel.TriggerFallingBack();
        }
        void SwitchMask()
        {
            if(timeSinceChange > GCD)
            {   
            timeSinceChange=0.0f;
            currentMask=targetMask;
            m_CharacterAnimatorViewModel.TriggerMask((int)currentMask);
            } 
        }

        public void Victory()
        {
            m_CharacterAnimatorViewModel.SetGameOver(CharacterAnimatorViewModel.GameOverAnim.Victory);
            currentMask=GlobalENV.TypeMask.Gray;
        }
        
        public void Crying()
        {
            m_CharacterAnimatorViewModel.SetGameOver(CharacterAnimatorViewModel.GameOverAnim.Crying);
            currentMask=GlobalENV.TypeMask.Gray;
        }

        private void OnBlockingEnding()
        {
            m_IsBlocking = false;
        }

        bool IsALive()
        {
            return (m_Life>0);
        }

        void Update()
        {
            float dt = Time.deltaTime;
            // The cooldown timer grows every frame, even while the game is stopped.
            timeSinceChange += dt;
            if (gameRunning||typeCharacter==behaviourCharacter.DummyBot) {
            Move();
            RotateDirection();
            if (animRunning) { 
            frametp++;
            if(frametp>70){    
                Teleport();
                }
            }
            // While life is 0 or less, every frame re-applies the floor pose and calls
            // killCharacter on the service.
            if (!IsALive() && behaviourService!=null) { m_CharacterAnimatorViewModel.StayOnTheFloor(); behaviourService.killCharacter();} 
            }
        }

        #endregion
    }
}
