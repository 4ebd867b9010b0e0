// Stand-in for the ComboBox UI asset (a drop-down list of captioned items). Not its makers' code:
// written from this project's callers (the create and settings screens); it draws nothing.
using System;
using System.Linq;
using UnityEngine;

public class ComboBox : MonoBehaviour
{
    private int m_SelectedIndex = -1;

    public event Action<int> OnSelectionChanged;

    public ComboBoxItem[] Items { get; private set; } = new ComboBoxItem[0];

    /// <summary>
    /// -1 when nothing is selected; a change raises OnSelectionChanged, ClearItems' reset does not.
    /// </summary>
    public int SelectedIndex
    {
        get { return m_SelectedIndex; }
        set
        {
            if (value < -1 || value >= Items.Length)
            {
                throw new ArgumentOutOfRangeException("value", value, "no such item");
            }
            if (value != m_SelectedIndex)
            {
                m_SelectedIndex = value;
                if (OnSelectionChanged != null)
                {
                    OnSelectionChanged(value);
                }
            }
        }
    }

    public void ClearItems()
    {
        Items = new ComboBoxItem[0];
        m_SelectedIndex = -1;
    }

    public void AddItems(params object[] items)
    {
        Items = Items.Concat(items.Cast<ComboBoxItem>()).ToArray();
    }
}

public class ComboBoxItem
{
    public ComboBoxItem(string caption)
    {
        Caption = caption;
    }

    public string Caption { get; private set; }
    public object Tag { get; set; }
}
