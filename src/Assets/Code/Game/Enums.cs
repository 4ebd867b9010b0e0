namespace Assets.Code.Game
{
    public enum ClientStateEnum
    {
        NotInGame,
        Prepare,
        InGame,
        Spec
    }

    /// <summary>
    /// A zero value means the state was never assigned, since no member maps to it.
    /// </summary>
    public enum PlayerStateEnum
    {
        Live = 1,       //remove 0 because it is possible on init value
        Dying = 2,
        Die = 3
    }

    public enum ServerStateEnum
    {
        NotInGame,
        Prepare,
        InGame
    }
}
