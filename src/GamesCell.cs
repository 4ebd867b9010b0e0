/*
 * One row of the games table that shows a GameInfo's three text fields; setting IsSelected also
 * colours the row's Image green, or back to white.
 */
using System;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Ui.GamesTableView;

public class GamesCell : TableViewCell
{
    private bool m_Selected;

    private static readonly Color m_SelectItemColor = Color.green;
    private static readonly Color m_StandardItemColor = Color.white;

    public Text Name;
    public Text Players;
    public Text Type;

    public bool IsSelected
    {
        get { return m_Selected; }
        set
        {
            m_Selected = value;

            // Requires an Image on the same GameObject; without one, the colour assignment below
            // throws.
            var item = gameObject.GetComponent<Image>();

            item.color = m_Selected ? m_SelectItemColor : m_StandardItemColor;
        }
    }

    public void SetInfo(GameInfo gi)
    {
        Name.text = gi.Name;
        Players.text = gi.Players;
        Type.text = gi.Type;
    }

    // Use this for initialization
    void Start ()
    {
    
    }
}
