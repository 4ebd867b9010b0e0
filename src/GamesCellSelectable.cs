using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Selection is treated as a click, so keyboard or controller focus triggers Click as well.
/// </summary>
public class GamesCellSelectable : Selectable
{
    public EventHandler Click;

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        OnClick();
    }


    void OnClick()
    {
        if (Click != null)
            Click(this, new System.EventArgs());
    }


    // Use this for initialization
    void Start ()
    {
    
    }
	
	// Update is called once per frame
	void Update ()
    {
    
    }
}
