/*
 * Table row that shows one console message in its Text label.
 */
using Tacticsoft;
using UnityEngine.UI;

public class ConsoleCell : TableViewCell
{
    public Text Text;

    public void SetInfo(string str)
    {
        Text.text = str;
    }
}
