/*
 * Keeps two on-screen text areas. The first is a debug log that grows by appended lines only while
 * IsDebug is set and is copied to DebugText on every GUI pass. The second holds timed notes that
 * each stay five seconds and are redrawn into NoteText whenever one is added or expires. Start
 * hands this component to DebugTextSingleton.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Code.Tests;
using UnityEngine;
using UnityEngine.UI;

public class GameConsole : MonoBehaviour
{
    private string m_DebugText;
    public Text DebugText;
    public Text NoteText;

    private class StringElement
    {
        public string Text;
        public float Timer;
    }

    public bool IsDebug;

    private readonly List<StringElement> m_NoteElements = new List<StringElement>();

    void Start()
    {
        DebugTextSingleton.Instance.SetConsole(this);
    }


    void Update()
    {
        var needRemove = false;
        // Walks backwards so RemoveAt does not shift elements that are still to be visited.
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
        NoteText.text = sb.ToString();
    }

    public void AddDebugText(string str)
    {
        if (!IsDebug)
        {
            return;
        }
        // The first entry starts with a newline, because m_DebugText begins as null and null
        // concatenates as an empty string.
        m_DebugText = m_DebugText + Environment.NewLine + str;
    }

    public void AddNoteText(string str)
    {
        m_NoteElements.Add(new StringElement()
                           {
                               Text = str,
                               Timer = 5f
                           });
        PrintNoteText();
    }

    void OnGUI()
    {
        DebugText.text = m_DebugText;
    }

}
