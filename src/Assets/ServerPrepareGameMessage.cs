namespace Assets
{
    /// <summary>
    /// Sent every frame between rounds. TimeToStart counts down in seconds while PrepareToStart is
    /// true; WinnerName is the last round's winner, empty if none.
    /// </summary>
    public class ServerPrepareGameMessage
    {
        public int MsgNumber;
        public bool PrepareToStart;
        public float TimeToStart;
        public string WinnerName;
    }
}
