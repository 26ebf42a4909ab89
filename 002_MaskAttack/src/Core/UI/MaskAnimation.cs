/*
 * Plays a mask-change effect on a character and keeps one static mask shown with a matching helmet
 * colour. PlayMask resets everything, then runs a DOTween sequence: delay, scale the animated mask
 * up, hold, swap the static mask and helmet colour, scale down, then hide it. ResetAll kills the
 * running sequence, hides the animated masks and shows only the static mask at currentIndex.
 * PlayColorTween fades the helmet material to a colour and replaces any fade already running.
 * m_AnimatedMasks, m_Masks and m_Colors are indexed by the same mask index.
 */
using DG.Tweening;
using UnityEngine;

namespace MaskAttack.Core.UI
{
    public sealed class MaskAnimation : MonoBehaviour
    {
        [Header("Mask Objects (size = 4)")]
        [SerializeField] private GameObject[] m_AnimatedMasks;
        [SerializeField] private GameObject[] m_Masks;
        [SerializeField] private Color[] m_Colors;
        [SerializeField] private MeshRenderer m_MeshRendererHelmet;
        
        [Header("Animation Settings")]
        [SerializeField] private float m_DelayDuration = 0.35f;
        [SerializeField] private float m_ScaleUpDuration = 0.35f;
        [SerializeField] private float m_HoldDuration = 1.0f;
        [SerializeField] private float m_ScaleDownDuration = 0.25f;

        [SerializeField] private Ease m_EaseUp = Ease.OutBack;
        [SerializeField] private Ease m_EaseDown = Ease.InBack;
        /// <summary>
        /// Target scale the animated mask grows to; it is a public field with no default, so 0
        /// leaves the mask invisible.
        /// </summary>
        public float scaleFactor;
        [SerializeField] float _duration = 0.5f;
        private Tween m_CurrentTween;
        /// <summary>
        /// Last index set by the sequence callback; starts at 0, so ResetAll in Awake shows static
        /// mask 0.
        /// </summary>
        int currentIndex;
        private string HelmetColorTweenId
        {
            get
            {
                // Adding the instance ID makes the tween ID unique per component, so killing one
                // character's colour fade leaves the others running.
                return $"HelmetColor_{gameObject.GetInstanceID()}";
            }
        }
        private void Awake()
        {
            ResetAll();
        }

        public void HideMasks()
        {
            foreach(GameObject animatedMask in m_AnimatedMasks)
                animatedMask.SetActive(false);
            for(int i = 0; i < m_Masks.Length; i++)
                m_Masks[i].SetActive(false);
        }
        public void PlayMask(int index)
        {
            // Only m_AnimatedMasks bounds the index here; ActiveColor and ActiveMask check their
            // own arrays when the callback runs.
            if (index < 0 || index >= m_AnimatedMasks.Length)
            {
                Debug.LogWarning($"[MaskAnimation] Invalid mask index {index}");
                return;
            }

            ResetAll();
            var mask = m_AnimatedMasks[index];

            mask.SetActive(true);
            mask.transform.localScale = Vector3.zero;

            // ResetAll above has already killed the previous sequence, so this kill only matters
            // if something was stored in between.
            m_CurrentTween?.Kill();

            // With the default timings the swap callback runs at 1.7 s (0.35 delay, 0.35 scale up,
            // 1.0 hold) and the mask is hidden at 1.95 s.
            m_CurrentTween = DOTween.Sequence()
                .AppendInterval(m_DelayDuration)
                .Append(mask.transform
                    .DOScale(scaleFactor, m_ScaleUpDuration)
                    .SetEase(m_EaseUp))
                .AppendInterval(m_HoldDuration)
                .AppendCallback(() =>
                {
                    ActiveColor(index);
                    ActiveMask(index);
                    currentIndex = index;
                })
                .Append(mask.transform
                    .DOScale(0f, m_ScaleDownDuration)
                    .SetEase(m_EaseDown))
                .OnComplete(() =>
                {
                    mask.SetActive(false);
                });
        }
        public void PlayColorTween(Color targetColor)
        {
            if (m_MeshRendererHelmet == null)
                return;

            // Kill any existing tween on this renderer
            DOTween.Kill(HelmetColorTweenId);

            // Renderer.material gives this renderer its own material instance, so the fade changes
            // only this helmet.
            var mat = m_MeshRendererHelmet.material;

            // Extra safety: kill any tween targeting this material instance
            DOTween.Kill(mat);

            mat
                .DOColor(targetColor, _duration)
                .SetTarget(mat)          // important for DOTween.Kill(target)
                .SetId(HelmetColorTweenId)
                .SetEase(Ease.Linear);
        }
        private void ActiveColor(int index)
        {
            if (index < 0 || index >= m_Colors.Length)
            {
                Debug.LogWarning($"[MaskAnimation] Invalid color index {index}");
                return;
            }
            if(m_MeshRendererHelmet != null)
                PlayColorTween(m_Colors[index]);
        }
        private void ActiveMask(int index)
        {
            if (index < 0 || index >= m_Masks.Length)
            {
                Debug.LogWarning($"[MaskAnimation] Invalid mask index {index}");
                return;
            }

            for (int i = 0; i < m_Masks.Length; i++) 
            {
                // Exactly one static mask stays active: the one at index.
                m_Masks[i].SetActive(i == index);
            }
        }
        private void ResetAll()
        {
            m_CurrentTween?.Kill();

            foreach (var mask in m_AnimatedMasks)
            {
                if (mask == null) continue;

                mask.transform.localScale = Vector3.zero;
                mask.SetActive(false);
            }

            for (int i = 0; i < m_Masks.Length; i++) 
            {
                // Keeps the mask already earned visible across resets; only the animated overlays
                // are hidden.
                if(i == currentIndex)
                    m_Masks[i].SetActive(true);
                else
                    m_Masks[i].SetActive(false);
            }
        }
    }
}
