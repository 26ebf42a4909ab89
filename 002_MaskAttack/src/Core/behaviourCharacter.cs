namespace MaskAttack.Core
{
    /// <summary>
    /// Who drives a Character: a local player through its PlayerService, or a bot through its
    /// BotService.
    /// </summary>
    public enum behaviourCharacter
    {
        Player,
        DummyBot
    }
}
