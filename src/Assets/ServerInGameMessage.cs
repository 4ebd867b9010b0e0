using Assets.Code.Game;

namespace Assets
{
    /// <summary>
    /// The race as the server sees it, sent every frame of a round.
    /// </summary>
    public class ServerInGameMessage
    {
        public int MsgNumber;
        public ServerPlayerData[] Players;

        public class ServerPlayerData
        {
            public int Id;
            public string Name;
            public int Direction;
            public int ColorIndex;
            public PlayerStateEnum State;
            public float Speed;
            /// <summary>
            /// The trail's start point, then the end of each segment; the last one is the rider.
            /// </summary>
            public Position[] Positions;
        }

        public struct Position
        {
            public float X;
            public float Y;
        }
    }
}
