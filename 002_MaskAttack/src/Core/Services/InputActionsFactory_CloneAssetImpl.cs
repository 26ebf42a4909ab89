/*
 * Gives each player an independent clone of one template input action asset, named with the player
 * id as a suffix, e.g. _P2, so players' actions share no state.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace MaskAttack.Core.Services
{
    public class InputActionsFactory_CloneAssetImpl : IInputActionsFactory
    {
        private readonly InputActionAsset m_Template;

        public InputActionsFactory_CloneAssetImpl(InputActionAsset template)
        {
            m_Template = template;
        }

        public InputActionAsset CreateForPlayer(int playerId)
        {
            InputActionAsset instance = Object.Instantiate(m_Template);
            instance.name = $"{m_Template.name}_P{playerId}";
            return instance;
        }
    }
}
