namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Used by OpJoinRandom to set CreateOptions for randomly found or created rooms.
    /// </summary>
    public enum MatchmakingMode : byte
    {
        /// <summary>Fills up rooms (oldest first) to get players together as fast as possible. Default.</summary>
        FillRoom = 0,
        /// <summary>Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.</summary>
        SerialMatching = 1,
        /// <summary>Joins a (fully) random room. Expected properties must be set InOpJoinRandom. Unless a max-players value is specified, will find any available room.</summary>
        RandomMatching = 2
    }
}
