/// <summary>
/// Plain settings holder that defaults to six players and a grid size of 360; its setters store
/// values without checks, so NumberOfPlayers is not bounded by MaxPlayers.
/// </summary>
public class Preferences
{
    public const int MaxPlayers = 6;
    private int m_NumberOfPlayers = 6;
    private float m_GridSize = 360;
    
    public int NumberOfPlayers
    {
        get { return m_NumberOfPlayers; }
        set { m_NumberOfPlayers = value; }
    }

    public float GridSize
    {
        get { return m_GridSize; }
        set { m_GridSize = value; }
    }

    public float Speed { get; set; }

    public int PlayerColourIndex { get; set; }
}
