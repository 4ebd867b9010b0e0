/*
 * Shows a stack of short messages in TextMsg, each removed five seconds after it was added.
 * AddNoteText appends a message and redraws at once. Update counts each timer down by the frame
 * time and redraws only when at least one message has expired.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MessagesController : MonoBehaviour
{
    public Text TextMsg;
    private class StringElement
    {
        public string Text;
        public float Timer;
    }

    private readonly List<StringElement> m_NoteElements = new List<StringElement>();

    void Start()
    {
    }


    void Update()
    {
        var needRemove = false;
        // Iterates backwards so removals do not shift items not yet visited.
        for (var i = m_NoteElements.Count - 1; i >= 0; i--)
        {
            m_NoteElements[i].Timer -= Time.deltaTime;
            if (m_NoteElements[i].Timer < 0)
            {
                m_NoteElements.RemoveAt(i);
                needRemove = true;
            }
        }
        if (needRemove)
        {
            PrintNoteText();
        }
    }


    private void PrintNoteText()
    {
        var sb = new StringBuilder();
        for (var i = 0; i < m_NoteElements.Count; i++)
        {
            sb.AppendLine(m_NoteElements[i].Text);
        }
        TextMsg.text = sb.ToString();
    }

    public void AddNoteText(string str)
    {
        m_NoteElements.Add(new StringElement()
                           {
                               Text = str,
                               Timer = 5
                           });
        PrintNoteText();
    }
}
