/*
 * Gives a TableView one row per player in a GameStat, reusing or cloning the StatCell template,
 * with each score shown as wins/losses.
 */
using Assets.Code.Net;
using Tacticsoft;
using UnityEngine;
using Object = UnityEngine.Object;

public class StatTableDataSource : ITableViewDataSource
{
    private StatCell m_Cell;
    private GameStat m_Data;

    public StatTableDataSource(GameStat st, StatCell cell)
    {
        m_Data = st;
        m_Cell = cell;
    }

    public int GetNumberOfRowsForTableView(TableView tableView)
    {
        // The count is read from the same GameStat object on every call.
        return m_Data.Stats.Count;
    }

    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        return (m_Cell.transform as RectTransform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        var cell = tableView.GetReusableCell(m_Cell.reuseIdentifier) as StatCell;

        if (cell == null)
        {
            cell = Object.Instantiate(m_Cell);
        }

        var item = m_Data.Stats[row];

        // Example: 2 wins and 1 loss show as "2/1".
        cell.SetInfo(item.Name, string.Format("{0}/{1}", item.Win, item.Lose));
        return cell;
    }
}
