using UnityEngine.InputSystem;

namespace MaskAttack.Core.Services {
    /// <summary>
    /// Makes the action asset that one player's input and UI read.
    /// </summary>
    public interface IInputActionsFactory {
        InputActionAsset CreateForPlayer(int playerId);
    }
}
