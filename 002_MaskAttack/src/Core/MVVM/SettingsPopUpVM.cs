/*
 * Data-bound settings pop-up that mirrors three options in PlayerPrefs: music on/off under
 * MusicOn, a mask delay text under DelayMask and a lives text under Lives. Start loads whichever
 * keys exist through the property setters, and each setter writes its value straight back to
 * PlayerPrefs, so any change from the view is saved at once. Two fold events swap which panel is
 * visible and interactable.
 */
using ProjectTemplate;
using UnityEngine;
using UnityEngine.Events;
using UnityWeld.Binding;
using Zenject;
using NaughtyAttributes;


namespace MaskAttack.Core.MVVM
{
    [Binding]
    public class SettingsPopUpVM : BaseViewModel
    {
        private void Start()
        {
            // Absent keys leave the field defaults (music on, "1.2", "3") in place without writing
            // them to PlayerPrefs.
            if(PlayerPrefs.HasKey("MusicOn"))
            {
                // Only a stored 1 means on; any other stored int turns music off.
                if(PlayerPrefs.GetInt("MusicOn") == 1)
                {
                    MusicOn = true;
                }
                else
                {
                    MusicOn = false;
                }
            }
            if(PlayerPrefs.HasKey("DelayMask"))
            {
                DelayMaskText = PlayerPrefs.GetString("DelayMask");
            }
            if(PlayerPrefs.HasKey("Lives"))
            {
                LivesText = PlayerPrefs.GetString("Lives");
            }
            
        }

        [Binding]
        public bool MusicOn
        {
            get { return m_MusicOn; }
            private set
            {
                m_MusicOn = value;
                // Stored as an int because PlayerPrefs has no bool type.
                PlayerPrefs.SetInt("MusicOn", value ? 1 : 0);
                OnPropertyChanged("MusicOn");
            }
        }

        [Binding]
        public string DelayMaskText
        {
            get { return m_DelayMaskText; }
            private set
            {
                m_DelayMaskText = value;
                // The text is saved as given, with no parsing or range check.
                PlayerPrefs.SetString("DelayMask", value);
                OnPropertyChanged("DelayMaskText");
            }
        }

        [Binding]
        public string LivesText
        {
            get { return m_LivesText; }
            private set
            {
                m_LivesText = value;
                PlayerPrefs.SetString("Lives", value);
                OnPropertyChanged("LivesText");
            }
        }
        [Binding]
        public float AlphaFolded
        {
            get { return m_AlphaFolded; }
            private set
            {
                m_AlphaFolded = value;
                OnPropertyChanged("AlphaFolded");
            }
        }
        [Binding]
        public float AlphaUnFolded
        {
            get { return m_AlphaUnFolded; }
            private set
            {
                m_AlphaUnFolded = value;
                OnPropertyChanged("AlphaUnFolded");
            }
        }
        [Binding]
        public bool InteractableUnFolded
        {
            get { return m_InteractableUnFolded; }
            private set
            {
                m_InteractableUnFolded = value;
                OnPropertyChanged("InteractableUnFolded");
            }
        }

        #region Binding Properties
        /// <summary>
        /// Values shown until Start finds saved ones.
        /// </summary>
        [BoxGroup("Binded properties")] private bool  m_MusicOn=true;
        [BoxGroup("Binded properties")] private string  m_DelayMaskText="1.2";
        [BoxGroup("Binded properties")] private string  m_LivesText="3";
        [BoxGroup("Binded properties")] private float m_AlphaUnFolded = 0.0f;
        [BoxGroup("Binded properties")] private float m_AlphaFolded = 1.0f;
        [BoxGroup("Binded properties")] private bool m_InteractableUnFolded = false;
        #endregion

        [Binding]
        public void OnFoldedEvent()
        {
            // Hides the folded view and shows the unfolded one, making it interactable;
            // OnUnFoldedEvent sets the exact opposite values.
            AlphaFolded = 0f;
            AlphaUnFolded = 1f;
            InteractableUnFolded = true;
        }
        [Binding]
        public void OnUnFoldedEvent()
        {
            AlphaFolded = 1f;
            AlphaUnFolded = 0f;
            InteractableUnFolded = false;
        }
    }
}
