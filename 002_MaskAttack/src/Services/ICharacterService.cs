using System.ComponentModel;
using GLOBALENV;

namespace MaskAttack.Services
{
    /// <summary>
    /// What a Character listens to: PropertyChanged tells that a mask was asked for, and direction
    /// tells where to move.
    /// </summary>
    public interface ICharacterService : INotifyPropertyChanged
    {
        GlobalENV.TypeMask targetMask { get; }
        DirectionObserver direction { get; }

        /// <summary>
        /// Called by the Character every frame while it has no life left.
        /// </summary>
        void killCharacter();
    }
}
