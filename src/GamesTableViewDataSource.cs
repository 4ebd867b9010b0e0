/*
 * Feeds a list of GameInfo rows to a TableView, creates or reuses GamesCell instances for visible
 * rows, and tracks one selected row. UpdateData replaces the list, resets the selection and both
 * cell maps, and then reassigns itself as the table's data source. The two maps link cells and
 * rows in both directions. A click on a cell becomes a row index, and a selection change can
 * highlight the cell last given that row. Selected fires after every Select call.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Ui.GamesTableView;
using Tacticsoft;
using UnityEngine;

public class GamesTableViewDataSource : MonoBehaviour, ITableViewDataSource
{
    public TableView TableView;
    public GamesCell CellPrefab;
    public EventHandler Selected;

    /// <summary>
    /// A value of -1 means no row is selected.
    /// </summary>
    private int m_SelectedIndex = -1;
    private List<GameInfo> m_List = new List<GameInfo>();
    private readonly Dictionary<GamesCell, int> m_CellIndMap = new Dictionary<GamesCell, int>();
    private readonly Dictionary<int, GamesCell> m_IndCellMap = new Dictionary<int, GamesCell>();

    void Start()
    {
    }

    public void UpdateData(List<GameInfo> data)
    {
        m_List = data;
        m_SelectedIndex = -1;
        m_CellIndMap.Clear();
        m_IndCellMap.Clear();
        TableView.dataSource = this;
    }

    public GameInfo GetSelected()
    {
        if (m_SelectedIndex >= 0)
        {
            return m_List[m_SelectedIndex];
        }

        return null;
    }

    public int GetNumberOfRowsForTableView(TableView tableView)
    {
        return m_List.Count;
    }

    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        // Every row takes the height of the prefab's RectTransform.
        return ((RectTransform) CellPrefab.transform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        var cell = tableView.GetReusableCell(CellPrefab.reuseIdentifier) as GamesCell;
        if (cell == null)
        {
            // The click handler is hooked only when a cell is created, so a reused cell is never
            // subscribed twice.
            cell = Instantiate(CellPrefab);
            cell.gameObject.GetComponent<GamesCellSelectable>().Click += Click;
        }
        // Both maps are overwritten on each request, so a cell's entry in m_CellIndMap always
        // names the row it shows now.
        m_CellIndMap[cell] = row;
        m_IndCellMap[row] = cell;
        cell.SetInfo(m_List[row]);
        // A reused cell may still carry a highlight from an earlier row, so the flag is set
        // explicitly either way.
        cell.IsSelected = row == m_SelectedIndex;
        return cell;
    }

    void Click(object sender, EventArgs eventArgs)
    {
        var selectable = (GamesCellSelectable) sender;
        var cell = selectable.gameObject.GetComponent<GamesCell>();
        // The cell is mapped to the row it shows, so selecting that row highlights this cell.
        Select(m_CellIndMap[cell]);
    }

    public void Select(int ind)
    {
        if (m_SelectedIndex != -1 && m_IndCellMap.ContainsKey(m_SelectedIndex))
        {
            // Clears the highlight on the cell last mapped to the old row, if it has one.
            m_IndCellMap[m_SelectedIndex].IsSelected = false;
        }
        m_SelectedIndex = ind;
        if (m_IndCellMap.ContainsKey(ind))
        {
            m_IndCellMap[ind].IsSelected = true;
        }
        if (Selected != null)
        {
            Selected.Invoke(this, new EventArgs());
        }
    }
}
