/*
 * Fills the join screen's game list from PhotonMy whenever the lobby is joined or the game list
 * changes. Clicking the join button joins the game selected in that list. The button starts
 * disabled and is enabled only while GamesTableViewDataSource reports a selection.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Enums;
using UnityEngine;
using UnityEngine.UI;

public class JoinScreenController : MonoBehaviour
{
    public GamesTableViewDataSource JoinSource;
    public PhotonMy PhotonMy;
    public Button ButtonJoin;

    void Start()
    {
        PhotonMy.GameListUpdateHandler += OnGameListUpdate;
        PhotonMy.JoinLobbyHandler += JoinLobby;
        JoinSource.Selected += Selected;
        ButtonJoin.enabled = false;
        ButtonJoin.onClick.AddListener(JoinClick);
    }

    void JoinClick()
    {
        var game = JoinSource.GetSelected();
        if (game == null)
        {
            return;
        }
        PhotonMy.JoinGame(game.Name);
    }

    void Selected(object sender, EventArgs eventArgs)
    {
        var game = JoinSource.GetSelected();
        ButtonJoin.enabled = game != null;
    }

    void JoinLobby(object sender, EventArgs eventArgs)
    {
        UpdateGameList();
    }

    void OnGameListUpdate(object sender, EventArgs eventArgs)
    {
        UpdateGameList();
    }

    void UpdateGameList()
    {
        var games = PhotonMy.GetGames();
        var lst = new List<Assets.Code.Ui.GamesTableView.GameInfo>();
        foreach (var gameInfo in games)
        {
            // Each room becomes a row. Its player count is shown as current/max, such as 3/8, and
            // its type is built from the size, speed and bots enum values stored as ints in its
            // custom properties.
            lst.Add(new Assets.Code.Ui.GamesTableView.GameInfo()
                    {
                        Name = gameInfo.name,
                        Players = string.Format("{0}/{1}", gameInfo.playerCount, gameInfo.maxPlayers),
                        Type = string.Format("{0}, {1}, {2}", (ArenaSizeType)(int)gameInfo.customProperties["SizeKey"],
                            (SpeedType)(int)gameInfo.customProperties["SpeedKey"],
                            (BotsType)(int)gameInfo.customProperties["BotsKey"])
                    });
        }
        JoinSource.UpdateData(lst);
        // Selecting the first row fires Selected, which enables the join button. An empty list
        // leaves the selection cleared by UpdateData.
        if (lst.Count > 0)
        {
            JoinSource.Select(0);
        }
    }

    void Update()
    {
    }
}
