/*
 * Keeps one message list as the table's data source and shows messages as they are added.
 */
using UnityEngine;

public class ConsoleController : MonoBehaviour
{
    public Tacticsoft.TableView Table;
    public ConsoleCell Cell;

    private ConsoleTableDataSource m_DataSource;

    public void AddMessage(string str)
    {
        var ds = GetDataSource();
        ds.AddMessage(str);

        if (Table != null)
        {
            Table.dataSource = ds;   
        }
    }

    private ConsoleTableDataSource GetDataSource()
    {
        if (m_DataSource == null)
        {
            // Created on first use, so AddMessage works even before Start runs; Cell must be
            // assigned by then, because the data source uses it for row heights and clones.
            m_DataSource = new ConsoleTableDataSource(Cell);
        }

        return m_DataSource;
    }

    // Use this for initialization
    void Start()
    {
        Table.dataSource = GetDataSource();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
