/*
 * Gives a TableView one row per stored message. Every row has the template cell's height, and
 * cells come from the table's reuse pool, with the template cloned only when none is free.
 */
using System.Collections.Generic;
using Tacticsoft;
using UnityEngine;
using Object = UnityEngine.Object;

public class ConsoleTableDataSource : ITableViewDataSource
{
    private ConsoleCell m_Cell;

    private readonly List<string> m_List = new List<string>();

    public ConsoleTableDataSource(ConsoleCell cell)
    {
        m_Cell = cell;
    }
    
    void Start()
    {
    }

    void Update()
    {

    }

    public void AddMessage(string str)
    {
        m_List.Add(str);
    }

    public int GetNumberOfRowsForTableView(TableView tableView)
    {
        return m_List.Count;
    }

    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        // Every row takes the template's RectTransform height, so the template must sit under a
        // RectTransform.
        return (m_Cell.transform as RectTransform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        var cell = tableView.GetReusableCell(m_Cell.reuseIdentifier) as ConsoleCell;

        if (cell == null)
        {
            // When no free cell with the template's reuse identifier exists, a new copy of the
            // template is created.
            cell = Object.Instantiate(m_Cell);
        }

        cell.SetInfo(m_List[row]);
        return cell;
    }
}
