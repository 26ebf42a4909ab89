namespace MaskAttack.Core.Model
{
    /// <summary>
    /// The screens of the game, in the order GoNext walks them.
    /// </summary>
    public enum NavigationState
    {
        Intro,
        PlayersSelection,
        InGame,
        GameOver
    }
}
