/*
 * Owns the local players' characters and the round flow. Each added player gets a character built
 * through the container, an input service bound to their primary device, and a spawn point indexed
 * by player id. Removed players are destroyed. Entering the in-game state resets lives and
 * positions and activates the characters, while intro and players-selection deactivate them. After
 * every punch it counts living players, and when exactly one remains it records the winner, plays
 * its victory and moves to game over.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;
using NaughtyAttributes;
using MaskAttack.Core.Services;
using MaskAttack.Core.Model;
using MaskAttack.Services;
using System.Collections.Generic;

namespace MaskAttack.Core.Manager
{
    public class GameplayManager : MonoBehaviour
    {
        [SerializeField] private GameObject m_LocalPlayerPrefab;

        #region Dependencies

        [Inject] private ILocalPlayerService m_LocalPlayerService;
        [Inject] private INavigationService m_NavigationService;
        [Inject] private IGameplayService m_GameplayService;

        [Inject]  private DiContainer m_Container;
        /// <summary>
        /// Creates a separate input service per player, so each character reads only its own
        /// device.
        /// </summary>
        [Inject] private InputService_MainImpl.Factory _inputFactory;
        #endregion

        #region Fields
        /// <summary>
        /// Created lazily when the first player is added, and null until then, which StopGame
        /// checks for.
        /// </summary>
        private List<PlayerService> localPlayers;
        #endregion
        #region LifeCycle

        private void Start()
        {
            m_NavigationService.State.Subscribe(state => ManageState(state)).AddTo(this);
            m_LocalPlayerService.OnPlayerAdded.Subscribe(playerInfo => AddPlayer(playerInfo)).AddTo(this);
            m_LocalPlayerService.OnPlayerRemoved.Subscribe(playerInfo => RemovePlayer(playerInfo)).AddTo(this);
            m_GameplayService.OnCharacterGotPunch.Subscribe(character => {
                PlayerService playerService = character.GetComponent<PlayerService>();
                CheckPlayersAlive();
                if (character.m_Life <= 0 && playerService!=null)
                {
                    UnityEngine.Debug.Log("REMOVE PLAYER ! ");
                }
            }).AddTo(this);

            // Players registered before this point get their characters here. Later ones arrive
            // through OnPlayerAdded.
            foreach (LocalPlayerInfo playerInfo in m_LocalPlayerService.Players)
                AddPlayer(playerInfo);
            
        }
        #endregion


        #region  Actions
        /// <summary>
        /// GameOver falls to the default case, so characters stay active and in place while the
        /// game-over screen shows.
        /// </summary>
        private void ManageState(NavigationState state)
        {
            switch (state)
            {
                case NavigationState.InGame:
                    StartGame();
                    break;
                case NavigationState.Intro:
                    StopGame();
                    break;
                    case NavigationState.PlayersSelection:
                    StopGame();
                    break;
                default:
                    break;
            }
        }
        private void StartGame(){
            // Each round restarts at 3 lives and the player's spawn point, e.g. PlayerId 1 takes
            // SpawnPositions[1]. The list needs an entry for every id in play.
            foreach(PlayerService p in localPlayers)
            {
                p.GetComponent<Character>().m_Life = 3;
                p.transform.position =SpawnPositions[p.PlayerId];
                
                p.gameObject.SetActive(true);
                
            }
        }
        private void StopGame(){
            if(localPlayers==null)
                return;
             foreach(PlayerService p in localPlayers)
            {
                p.gameObject.SetActive(false);
                
            }
        }
        /// <summary>
        /// Spawn points indexed by PlayerId, used both when a character is created and at every
        /// round start.
        /// </summary>
        public List<Vector3> SpawnPositions; 

            private void AddPlayer(LocalPlayerInfo localPlayerInfo)
            {
                GameObject playerObj = m_Container.InstantiatePrefab(m_LocalPlayerPrefab);
                

                playerObj.name = $"LocalPlayer_P{localPlayerInfo.PlayerId}";

                // Get PlayerService and set index
                PlayerService p = playerObj.GetComponent<PlayerService>();
                if (p != null)
                {
                    p.SetPlayerId(localPlayerInfo.PlayerId);
                }

                // Create an input service instance per player (NOT base PlayerService)
                InputService_MainImpl inputService = _inputFactory.Create();
                
                
                // The input service is initialized before its device is set and input is enabled.
                // It is then handed to the character's PlayerService.
                inputService.Initialize();
                
                ((IInputService)inputService).SetDevice(localPlayerInfo.PrimaryDevice);
                ((IInputService)inputService).SetEnabled(true);
                p.SetInput(inputService);
                p.SetInput(inputService);

                if(localPlayers==null)
                    localPlayers = new List<PlayerService>();
                localPlayers.Add(p);
                // A new character starts with 3 lives at its spawn point, the same values
                // StartGame applies.
                playerObj.GetComponent<Character>().m_Life = 3;
                
                playerObj.transform.position = SpawnPositions[localPlayerInfo.PlayerId];
                
            }
        private void RemovePlayer(LocalPlayerInfo localPlayerInfo){
            // Finds the character by player id, destroys its GameObject, then drops it from the
            // list.
            PlayerService playerService = localPlayers.Find(p=>p.PlayerId==localPlayerInfo.PlayerId);
            Destroy(playerService.gameObject);
            localPlayers.Remove(playerService);
        }
        /**
        * this method will be called in every punch, if the leftPlayers is 1 that will be the winner
        */
        private void CheckPlayersAlive()
        {
            // Counts characters above zero lives and keeps the last one seen as the winner. For
            // example, lives 2, 0, 0 give a count of 1 and player 0 wins. A count of 0 or of 2 or
            // more sets no winner.
            int numPlayersAlive = 0;
            UnityEngine.Debug.Log("localPlayers " + localPlayers.Count.ToString());
            PlayerService winner = null;
            for(int i=0;i<localPlayers.Count;i++){
                Character c = localPlayers[i].GetComponent<Character>();
                UnityEngine.Debug.Log("player " + i.ToString() +" life " + c.m_Life.ToString());
                if(c.m_Life>0){
                    winner= localPlayers[i];
                    numPlayersAlive++;
                }
            }
            if(numPlayersAlive==1){
                m_GameplayService.SetWinner(winner.PlayerId);
                winner.GetComponent<Character>().Victory();
                m_NavigationService.SetState(NavigationState.GameOver);                  
            }
        }
        #endregion
      
    }
}
