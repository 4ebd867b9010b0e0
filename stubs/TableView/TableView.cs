// Stand-in for the Tacticsoft TableView asset (a scrolling UI list that recycles its row cells).
// Not its makers' code: written from this project's callers. Setting dataSource shows every row at
// once, stacked by the rows' heights (no scrolling): the shown rows are the table's active
// children, in row order.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tacticsoft
{
    public interface ITableViewDataSource
    {
        int GetNumberOfRowsForTableView(TableView tableView);
        float GetHeightForRowInTableView(TableView tableView, int row);
        TableViewCell GetCellForRowInTableView(TableView tableView, int row);
    }

    /// <summary>
    /// A row; cells with the same reuseIdentifier are recycled for one another.
    /// </summary>
    public class TableViewCell : MonoBehaviour
    {
        public string reuseIdentifier;
    }

    public class TableView : MonoBehaviour
    {
        private readonly List<TableViewCell> m_Shown = new List<TableViewCell>();
        private readonly List<TableViewCell> m_Pool = new List<TableViewCell>();

        /// <summary>
        /// Setting it reloads the rows, also when it is the same source again.
        /// </summary>
        public ITableViewDataSource dataSource
        {
            set { ReloadData(value); }
        }

        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            var cell = m_Pool.FirstOrDefault(c => c.reuseIdentifier == reuseIdentifier);
            m_Pool.Remove(cell);
            return cell;
        }

        private void ReloadData(ITableViewDataSource source)
        {
            // Shown cells leave the table for the pool, so each cell placed below comes after the
            // ones placed before it.
            foreach (var cell in m_Shown)
            {
                cell.gameObject.SetActive(false);
                cell.transform.SetParent(null);
            }
            m_Pool.AddRange(m_Shown);
            m_Shown.Clear();

            var rows = source == null ? 0 : source.GetNumberOfRowsForTableView(this);
            var top = 0f;
            for (var row = 0; row < rows; row++)
            {
                var cell = source.GetCellForRowInTableView(this, row);
                cell.transform.SetParent(transform);
                // Rows stack downwards by the heights the source gives.
                cell.transform.position = new Vector3(0, top, 0);
                top -= source.GetHeightForRowInTableView(this, row);
                cell.gameObject.SetActive(true);
                m_Shown.Add(cell);
            }
        }
    }
}
