/*
 * Inspector-editable asset listing the avatar sprites and player colors offered at selection. Both
 * lists are exposed read-only, and their counts report 0 when a list is null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MaskAttack.Core.Model
{
    [CreateAssetMenu(
        menuName = "MaskAttack/Players/Player Selection Config",
        fileName = "PlayerSelectionConfig")]
    public class PlayerSelectionConfig : ScriptableObject
    {
        [Header("Available avatar previews (sprites)")]
        [SerializeField] private List<Sprite> m_AvatarPreviews = new List<Sprite>();

        [Header("Available player colors")]
        [SerializeField] private List<Color> m_PlayerColors = new List<Color>();

        public IReadOnlyList<Sprite> AvatarPreviews => m_AvatarPreviews;
        public IReadOnlyList<Color> PlayerColors => m_PlayerColors;

        /// <summary>
        /// A null list counts as zero entries instead of throwing.
        /// </summary>
        public int AvatarCount => m_AvatarPreviews?.Count ?? 0;
        public int ColorCount => m_PlayerColors?.Count ?? 0;
    }
}
