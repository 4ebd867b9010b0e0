/*
 * Plain text fields for one row of the games table, which GamesCell.SetInfo copies into its
 * labels.
 */
using System;

namespace Assets.Code.Ui.GamesTableView
{
    public class GameInfo
    {
        public string Name;
        public string Players;
        public string Type;
    }
}
