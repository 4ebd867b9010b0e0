using System;
using Assets.Code.Enums;

namespace Assets.Code.Game
{
    /// <summary>
    /// A match's settings, read from the room: its player limit and the create screen's choices,
    /// with the arena size and the base speed in world units.
    /// </summary>
    public class GameProps
    {
        /// <summary>
        /// The room property keys that CreateGameController writes.
        /// </summary>
        private const string s_BotsKey = "BotsKey";
        private const string s_SizeKey = "SizeKey";
        private const string s_SpeedKey = "SpeedKey";

        /// <summary>
        /// Arena side for Small, Medium and Large. For example, Medium at base speed 20 takes 18 s
        /// to cross.
        /// </summary>
        private static readonly float[] s_Sizes = { 240f, 360f, 480f };
        /// <summary>
        /// Base speed for Low, Medium and High. Beside a wall a rider reaches about twice it, so
        /// speeds stay within 10 to 50.
        /// </summary>
        private static readonly float[] s_Speeds = { 10f, 20f, 25f };

        public int MaxPlayers;
        public BotsType BotsType;
        public float Size;
        public float Speed;

        public static GameProps GetProps(Room room)
        {
            var props = room.customProperties;
            return new GameProps
            {
                MaxPlayers = room.maxPlayers,
                // The values are the enums that CreateGameController gives, or the numbers SetProps
                // writes; a missing one reads as 0.
                BotsType = (BotsType) Convert.ToInt32(props[s_BotsKey]),
                Size = s_Sizes[Convert.ToInt32(props[s_SizeKey])],
                Speed = s_Speeds[Convert.ToInt32(props[s_SpeedKey])]
            };
        }

        public static void SetProps(Room room, BotsType bType, ArenaSizeType size, SpeedType speed)
        {
            var h = new ExitGames.Client.Photon.Hashtable();
            h[s_BotsKey] = (int) bType;
            h[s_SizeKey] = (int) size;
            h[s_SpeedKey] = (int) speed;
            room.SetCustomProperties(h);
        }
    }
}
