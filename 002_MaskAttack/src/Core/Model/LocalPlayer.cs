/*
 * Plain data holder for a player's id, color, name and avatar id.
 */
using UnityEngine;

namespace MaskAttack.Core.Model
{
    public class LocalPlayer
    {
        public string id;              
        public Color color;
        
        public string playerName;
        
        public string avatarId;
    }
}
