/*
 * Adds bots to a match's player list and drives them through a ComputerAi. InitBots reads the bot
 * mode and player limit from PhotonMy's game properties, appends bots, records their list indices
 * and builds the AI over all players and walls. DoComputer uses that AI, so InitBots must run
 * first.
 */
using System.Collections.Generic;
using Assets.Code.Enums;

namespace Assets.Code.Game
{
    // ReSharper disable once InconsistentNaming
    public class BotsManager
    {
        private ComputerAi m_Ai;
        /// <summary>
        /// A rotating player index kept across DoComputer calls. It advances once per bot and wraps
        /// to 0 past the last player index.
        /// </summary>
        private int m_AiCount;

        private readonly List<BotInfo> m_Infos = new List<BotInfo>
        {
            new BotInfo {Id = 2147483646, Name = "Bot1"},
            new BotInfo {Id = 2147483645, Name = "Bot2"},
            new BotInfo {Id = 2147483644, Name = "Bot3"},
            new BotInfo {Id = 2147483643, Name = "Bot4"},
            new BotInfo {Id = 2147483642, Name = "Bot5"},
            new BotInfo {Id = 2147483641, Name = "Bot6"},
        };

        private readonly PhotonMy m_PhotonMy;

        private readonly List<int> m_BotInds;

        public BotsManager(PhotonMy p)
        {
            m_BotInds = new List<int>();
            m_PhotonMy = p;
        }

        public void DoComputer(List<PlayerMoto> plList, float curTime)
        {
            foreach (var id in m_BotInds)
            {
                // A bot is skipped only when its index equals the counter. With four players and
                // bots at 1–3, a pass starting at 0 runs all three and ends at 3.
                if (id != m_AiCount)
                    m_Ai.DoComputer(id, m_AiCount, curTime);
                m_AiCount++;
                if (m_AiCount > plList.Count - 1)
                    m_AiCount = 0;
            }
        }

        public void InitBots(List<PlayerMoto> plList, Segment[] walls)
        {
            m_BotInds.Clear();
            var props = m_PhotonMy.GetGameProps();
            var maxP = props.MaxPlayers;
            var botsType = props.BotsType;

            if (botsType == BotsType.BotsClearIfPlayerConnect)
            {
                if (plList.Count == 1)
                {
                    // Only a lone player gets bots, MaxPlayers − 1 of them, so a limit of 4 gives
                    // 3 bots.
                    for (int i = 0; i < maxP - 1; i++)
                        AddBot(props, plList, i);
                }
            }

            if (botsType == BotsType.PlayerReplaceBot)
            {
                // Fills the free seats: a limit of 4 with 2 players adds 2 bots. A full list adds
                // none.
                var count = maxP - plList.Count;
                for (int i = 0; i < count; i++)
                    AddBot(props, plList, i);
            }

            m_Ai = new ComputerAi(props, walls, plList.ToArray(), null);
        }

        private class BotInfo
        {
            public string Name;
            public int Id;
        }

        private void AddBot(GameProps props, List<PlayerMoto> plList, int botInd)
        {
            var count = plList.Count;
            m_BotInds.Add(count);
            // The bot's index is its position in plList. Its id and name come from the botInd-th
            // entry of m_Infos.
            var bot = new PlayerMoto(props, count, m_Infos[botInd].Id)
            {
                Name = m_Infos[botInd].Name,
                IsBot = true
            };
            
            plList.Add(bot);
        }
    }
}
