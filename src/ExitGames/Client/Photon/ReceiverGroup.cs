namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Lite defines target groups for RaiseEvent. Target groups can be Others, All or MasterClient.
    /// </summary>
    public enum ReceiverGroup : byte
    {
        /// <summary>
        /// Default value (not sent). Anyone else gets my event.
        /// </summary>
        Others = 0,

        /// <summary>
        /// Everyone gets my event, including me.
        /// </summary>
        All = 1,

        /// <summary>
        /// The MasterClient only gets my event.
        /// </summary>
        MasterClient = 2,
    }
}
