/*
 * Byte-sized join mode codes, explicitly numbered 0 through 3.
 */
namespace ExitGames.Client.Photon
{
    public enum JoinMode : byte
    {
        Default = 0,
        CreateIfNotExists = 1,
        JoinOrRejoin = 2,
        RejoinOnly = 3
    }
}
