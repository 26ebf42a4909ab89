/*
 * Builds the in-round HUD. On start it instantiates one panel per registered local player under a
 * shared parent and hands each panel its player. Afterwards it forwards each punched character's
 * remaining lives to every panel, and each panel filters by player id. Pressing N moves navigation
 * to the game-over state.
 */
using DG.Tweening;
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using NaughtyAttributes;
using UniRx;
using UnityEngine;
using UnityWeld.Binding;
using Zenject;
using ProjectTemplate;


namespace MaskAttack.Core.MVVM
{
    [Binding]
    public class InGameScreen : BaseScreenViewModel
    {
        #region Dependencies
        [Inject] private INavigationService m_NavigationService;
        [Inject] private IGameplayService m_GameplayService;
        #endregion

        #region Fields

        [SerializeField] private Transform m_PlayerUiParent;
        [SerializeField] private PlayerInGameUIElement m_PlayerInGameUiPrefab;
        [Inject] private ILocalPlayerService m_LocalPlayerService;
        [Inject] private DiContainer m_Container;
        #endregion
        

        #region  Actions
        private void Start()
        {
           
            // Panels are created only in this loop. Nothing here subscribes to player additions,
            // so a player who joins later gets no panel.
            foreach (LocalPlayerInfo player in m_LocalPlayerService.Players)
                SpawnForPlayer( player);
            // Each punch sends the hit character's lives to the panels.
            m_GameplayService.OnCharacterGotPunch.Subscribe(character => UpdateLives(character)).AddTo(this);
        }
        private void Update(){
             // Polled every frame. Pressing N goes straight to the game-over state, and nothing on
             // this path sets a winner.
             if (Input.GetKeyDown(KeyCode.N)){
                OnGameOverScreen();
            }
        }


        private void SpawnForPlayer( LocalPlayerInfo player)
        {
            // Instantiating through the container instead of plain Instantiate fills the panel's
            // injected fields.
            PlayerInGameUIElement instance = m_Container.InstantiatePrefabForComponent<PlayerInGameUIElement>(
                m_PlayerInGameUiPrefab,
                m_PlayerUiParent
            );

            // The name carries the player id, e.g. PlayerInGameUI_P0 for the first player.
            instance.name = $"PlayerInGameUI_P{player.PlayerId}";

           instance.SetLocalPlayer(player);
        }




        /// <summary>
        /// Only characters with a PlayerService have a panel; only the panel with that PlayerId
        /// applies the lives.
        /// </summary>
        private void UpdateLives(Character character)
        {
            MaskAttack.Services.PlayerService playerService = character.GetComponent<MaskAttack.Services.PlayerService>();
            if (playerService == null)
                return;
            // Panels are looked up under the parent on every hit rather than kept in a map. A
            // panel removed from the parent simply stops receiving updates.
            foreach (PlayerInGameUIElement element in m_PlayerUiParent.GetComponentsInChildren<PlayerInGameUIElement>())
                element.SetLivesByPlayerId(playerService.PlayerId, character.m_Life);
        }

        private void OnGameOverScreen()
        {
            
             m_NavigationService.SetState(NavigationState.GameOver);
        }

        #endregion

        #region  Callbacks

        [Binding]
        public void OnLocalButtonEvent()
        {
        }
        #endregion
    }
}
