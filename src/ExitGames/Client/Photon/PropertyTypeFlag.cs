using System;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Sets which property-types will be fetched (Game or Actors/Players).
    /// </summary>
    [Flags]
    public enum PropertyTypeFlag : byte
    {
        /// <summary>No properties.</summary>
        None = 0x00,
        /// <summary>Room (AKA game) properties are fetched (or deleted).</summary>
        Game = 0x01,
        /// <summary>Player (AKA actor) properties are fetched (or deleted).</summary>
        Actor = 0x02,
        /// <summary>Room (AKA game) and player (AKA actor) properties are fetched (or deleted).</summary>
        GameAndActor = Game | Actor,
    }
}
