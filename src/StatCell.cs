/*
 * Table row that shows a player's name and a preformatted score string.
 */
using Tacticsoft;
using UnityEngine.UI;


public class StatCell : TableViewCell
{
    public Text TextName;
    public Text TextScore;


    public void SetInfo(string name, string score)
    {
        TextName.text = name;
        TextScore.text = score;
    }
}
