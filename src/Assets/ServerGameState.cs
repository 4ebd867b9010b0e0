using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Game;
using Assets.Code.Messages;
using Assets.Code.Net;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets
{
    /// <summary>
    /// Runs the match on the master client: the countdown, the riders and bots, crashes and the
    /// stats. Every message goes to the other clients through PhotonMy and straight to this
    /// client's ClientGameState.
    /// </summary>
    public class ServerGameState : MonoBehaviour
    {
        private const float s_TimeToStart = 3.0f;

        /// <summary>
        /// One is picked at random for each round's floor and walls.
        /// </summary>
        private static readonly Color[] s_LevelColors =
        {
            new Color(0.6f, 0.8f, 1f),
            new Color(1f, 0.7f, 0.55f),
            new Color(0.65f, 1f, 0.65f),
            new Color(1f, 1f, 0.6f),
            new Color(0.85f, 0.65f, 1f),
        };

        public PhotonMy PhotonMy;

        private ServerStateEnum m_State;
        private float m_TimeToStart;
        private int m_MsgNumber;
        private string m_WinnerName;
        private GameProps m_Props;
        private BotsManager m_Bots;
        private List<PlayerMoto> m_Players;

        void Start()
        {
            PhotonMy.ClientTurnHandler += ClientTurnHandler;
            PhotonMy.PlayerDisconnectedHandler += PlayerDisconnectedHandler;
            PhotonMy.ServerSwitchedHandler += ServerSwitchedHandler;
        }

        /// <summary>
        /// Starts serving the room this client is master of, from the countdown.
        /// </summary>
        public void StartPrepareGame()
        {
            m_Props = PhotonMy.GetGameProps();
            m_Bots = new BotsManager(PhotonMy);
            m_Players = null;
            m_WinnerName = null;
            m_MsgNumber = 0;
            m_TimeToStart = s_TimeToStart;
            m_State = ServerStateEnum.Prepare;
        }

        public void LeaveMatch()
        {
            m_State = ServerStateEnum.NotInGame;
            m_Players = null;
            // PhotonMy keeps sending its last message until given another.
            PhotonMy.MessageToClients(null);
        }

        void Update()
        {
            if (m_State == ServerStateEnum.NotInGame || !PhotonMy.IsServer())
            {
                return;
            }

            if (m_State == ServerStateEnum.Prepare)
            {
                DoPrepare();
            }
            else
            {
                DoInGame();
            }
        }

        private void DoPrepare()
        {
            // The riders are made each frame, bots included, to see whether there are enough for
            // a race; the last ones made start the round.
            var riders = CreateRiders();
            var isReady = riders.Count >= 2;
            m_TimeToStart = isReady ? m_TimeToStart - Time.deltaTime : s_TimeToStart;

            SendToClients(new ServerPrepareGameMessage
            {
                MsgNumber = ++m_MsgNumber,
                PrepareToStart = isReady,
                TimeToStart = Mathf.Max(m_TimeToStart, 0),
                WinnerName = m_WinnerName
            });

            if (isReady && m_TimeToStart <= 0)
            {
                // The colour is set before the round's first message, which makes clients apply it.
                PhotonMy.SetLevelColor(s_LevelColors[Random.Range(0, s_LevelColors.Length)]);
                m_Players = riders;
                m_State = ServerStateEnum.InGame;
            }
        }

        /// <summary>
        /// One rider per player in PhotonMy.GetPlayers() order, which clients use to find their own,
        /// then the bots.
        /// </summary>
        private List<PlayerMoto> CreateRiders()
        {
            var riders = PhotonMy.GetPlayers()
                                 .Select((p, i) => new PlayerMoto(m_Props, i, p.ID) {Name = p.name})
                                 .ToList();
            m_Bots.InitBots(riders, ClientGameState.Walls);
            return riders;
        }

        private void DoInGame()
        {
            // The arena border is the one this client's ClientGameState built from the first
            // prepare message, from the same props.
            var walls = ClientGameState.Walls;
            var riders = m_Players.ToArray();
            m_Bots.DoComputer(m_Players, Time.time);
            foreach (var pl in riders)
            {
                pl.ProcessSpeed(walls, riders);
                pl.DoMovement(walls, riders, true);
                pl.ProcessDie();
            }

            SendToClients(new ServerInGameMessage
            {
                MsgNumber = ++m_MsgNumber,
                Players = riders.Select(p => new ServerInGameMessage.ServerPlayerData
                {
                    Id = p.Id,
                    Name = p.Name,
                    Direction = p.Direction,
                    ColorIndex = p.PlayerColourIndex,
                    State = p.State,
                    Speed = p.Speed,
                    Positions = GetPositions(p)
                }).ToArray()
            });

            var live = riders.Where(p => p.State == PlayerStateEnum.Live).ToArray();
            if (live.Length <= 1)
            {
                EndRound(live.FirstOrDefault());
            }
        }

        /// <summary>
        /// The trail's start, then the end of each segment. For example, a rider that turned once
        /// gives three points.
        /// </summary>
        private static ServerInGameMessage.Position[] GetPositions(PlayerMoto pl)
        {
            var res = new ServerInGameMessage.Position[pl.TrailOffset + 2];
            res[0] = new ServerInGameMessage.Position {X = pl.Trails[0].VecStart.x, Y = pl.Trails[0].VecStart.y};
            for (var i = 0; i <= pl.TrailOffset; i++)
            {
                var end = pl.Trails[i].VecStart + pl.Trails[i].VecDirection;
                res[i + 1] = new ServerInGameMessage.Position {X = end.x, Y = end.y};
            }
            return res;
        }

        /// <summary>
        /// The winner, if any, gets a win and every other rider a loss, bots included.
        /// </summary>
        private void EndRound(PlayerMoto winner)
        {
            var stat = PhotonMy.GetGameStat();
            foreach (var pl in m_Players)
            {
                var plStat = stat.Stats.FirstOrDefault(s => s.Id == pl.Id);
                if (plStat == null)
                {
                    plStat = new GameStat.PlayerStat {Id = pl.Id};
                    stat.Stats.Add(plStat);
                }
                plStat.Name = pl.Name;
                if (pl == winner)
                {
                    plStat.Win++;
                }
                else
                {
                    plStat.Lose++;
                }
            }
            PhotonMy.SetGameStat(stat);

            m_WinnerName = winner != null ? winner.Name : null;
            m_Players = null;
            m_TimeToStart = s_TimeToStart;
            m_State = ServerStateEnum.Prepare;
        }

        /// <summary>
        /// The direction is relative (PlayerMoto.TurnLeft or TurnRight); anything else is ignored.
        /// </summary>
        private void ClientTurnHandler(object sender, PhotonMy.TurnEventArg e)
        {
            if (m_State != ServerStateEnum.InGame ||
                (e.Direction != PlayerMoto.TurnLeft && e.Direction != PlayerMoto.TurnRight))
            {
                return;
            }
            var pl = m_Players.FirstOrDefault(p => !p.IsBot && p.Id == e.PlayerId);
            if (pl != null && pl.State == PlayerStateEnum.Live)
            {
                pl.DoTurn(e.Direction, Convert.ToInt64(Time.time * 1000));
            }
        }

        private void PlayerDisconnectedHandler(object sender, PhotonMy.PlayerArgs e)
        {
            if (m_State != ServerStateEnum.InGame)
            {
                return;
            }
            var pl = m_Players.FirstOrDefault(p => !p.IsBot && p.Id == e.Player.ID);
            if (pl != null && pl.State == PlayerStateEnum.Live)
            {
                pl.Crash();
            }
        }

        /// <summary>
        /// This client takes over when it becomes master and stops serving when another does.
        /// </summary>
        private void ServerSwitchedHandler(object sender, PhotonMy.PlayerArgs e)
        {
            if (e.Player.ID == PhotonMy.GetOwnPlayer().ID)
            {
                StartPrepareGame();
            }
            else if (m_State != ServerStateEnum.NotInGame)
            {
                LeaveMatch();
            }
        }

        private void SendToClients(object msg)
        {
            PhotonMy.MessageToClients(msg);
            MessageManagerSingleton.Instance.DeliverMessage(msg);
        }
    }
}
