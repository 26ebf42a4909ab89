/*
 * Fills the arena with bots while navigation is in the in-game state and removes them otherwise.
 * On each state emission it runs either StartGame or StopGame. StartGame instantiates the
 * configured number of bots at random positions, facing random horizontal directions, each with
 * one life. StopGame destroys and forgets every tracked bot.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;
using NaughtyAttributes;
using MaskAttack.Core.Services;
using MaskAttack.Core.Model;
using Random = UnityEngine.Random;
using System.Collections.Generic;

namespace MaskAttack.Core.Spawner
{
    public class BotSpawner: MonoBehaviour
    {
        
        #region Dependencies

        [Inject]private INavigationService m_NavigationService;
        #endregion

        #region Fields

        [SerializeField] private int numberToSpawn=10;
        [SerializeField] private GameObject objectToSpawn;
        private List<GameObject> ListObjects;
        #endregion
        #region LifeCycle
        
        /// <summary>
        /// X is drawn from -10 to 6 and Z from -8 to 4, with Y fixed at 0.1.
        /// </summary>
        private Vector3 getRandomPosition(){
            float posX = Random.Range(-10f, 6f);
            float posZ = Random.Range(-8f, 4f);

            return new Vector3(posX, .1f, posZ);
        
        }
        private void Start()
        {
            m_NavigationService.State.Subscribe(state => ManageState(state)).AddTo(this);
        }
        private void ManageState(NavigationState state)
        {
            // Every other state, GameOver included, removes the bots.
            if (state == NavigationState.InGame)
            {
                StartGame();
            }
            else
            {
                StopGame();
            }
        }
        private void StartGame()
        {
            for (int i = 0; i < numberToSpawn; i++) {
                // A random point in the unit circle becomes a flat XZ direction, so bots face any
                // horizontal way without tilting.
                Vector2 randomDirection = Random.insideUnitCircle;
                Quaternion randomRotation = Quaternion.LookRotation(new Vector3(randomDirection.x, 0f, randomDirection.y), Vector3.up);
                GameObject bot = Instantiate(objectToSpawn, getRandomPosition(),randomRotation);
                bot.GetComponent<Character>().m_Life = 1;
                // The list is created lazily, so StopGame before any spawn finds it null and does
                // nothing.
                if(ListObjects==null){
                    ListObjects = new List<GameObject>();
                }
                ListObjects.Add(bot);
            }
        }
        private void StopGame()
        {
            if(ListObjects!=null){
                foreach(GameObject bot in ListObjects){
                    Destroy(bot);
                }
                ListObjects.Clear();
            }
        }
        #endregion
      
    }
}
