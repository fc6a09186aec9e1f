/*
 * Collects text for a caller and returns it through a callback. Enter activates the object and, on
 * device, opens the platform touch-screen keyboard. Update then polls that keyboard each frame, or
 * in the editor reads typed characters through ProcessKeyboard. Exit closes the keyboard, hides
 * the object and passes m_text, which carries the text between these steps, to the callback. OnGUI
 * draws the current text only in the editor.
 */
using UnityEngine;
using System;
using System.Text;

public class FrontEndTextEntryPopup : MonoBehaviour
{
    public TouchScreenKeyboardType m_type;
    public bool m_autoCorrect;
    public bool m_multiline;
    public bool m_secure;
    public bool m_alert;    

    private string m_text;
    private int m_insertionPoint;
    private OnTextEnteredCallback m_textEntryCallback;
    private bool m_keyboardVisible;
    private TouchScreenKeyboard m_iKeyboard;
    private StringBuilder m_stringBuilder = new StringBuilder();
    
    void Start()
    {
        // Start hides the popup; no callback exists yet, so nothing is reported.
        Exit();        
    }

    void Update()
    {        
        if (!Application.isEditor)
        {
            if (m_iKeyboard == null)
            {
                return;
            }

            // Latches true once the keyboard has first appeared, so a later hide can be told apart
            // from a keyboard that has not shown yet.
            if (!m_keyboardVisible)
            {
                m_keyboardVisible = TouchScreenKeyboard.visible;
            }

            if (m_iKeyboard.done)
            {
                m_text = m_iKeyboard.text;
                Exit();
            }
            else if (m_keyboardVisible && !TouchScreenKeyboard.visible)
            {
                // Hiding the keyboard without finishing counts as a cancel, and the callback
                // receives an empty string.
                m_text = String.Empty;
                Exit();
            }
            else if (m_text != m_iKeyboard.text)
            {
                m_text = m_iKeyboard.text;
            }
        }
        else
        {
            ProcessKeyboard();
        }
    }

    public void Enter(OnTextEnteredCallback callback)
    {        
        gameObject.SetActive(true);
        enabled = true;
        m_keyboardVisible = false;
        m_textEntryCallback = callback;
        m_text = String.Empty;
        
        if (!Application.isEditor)
        {
            m_iKeyboard = TouchScreenKeyboard.Open(
                m_text, 
                m_type, 
                m_autoCorrect, 
                m_multiline, 
                m_secure, 
                m_alert, 
                m_text);
            m_iKeyboard.text = m_text;
        }

        m_insertionPoint = 0;
        // Resets the builder's contents to m_text, which is empty here.
        if (m_stringBuilder.Length > 0)
        {
            m_stringBuilder.Replace(m_stringBuilder.ToString(), m_text);
        }
        else
        {
            m_stringBuilder.Append(m_text);
        }
    }    

    public void Exit()
    {
        if (m_iKeyboard != null)
        {
            m_iKeyboard.active = false;
            m_iKeyboard = null;
        }

        gameObject.SetActive(false);
        enabled = false;

        if (m_textEntryCallback != null)
        {
            // Trim extra new lines
            m_text = m_text.Trim(new char[] { '\n' });


            // Once a callback is set it is kept, so every later Exit, including the cancel path,
            // calls it again.
            m_textEntryCallback(m_text);

        }
    }

    public String GetText()
    {
        return m_text;
    }

    void ProcessKeyboard()
    {
        if (Input.inputString.Length == 0)
        {
            return;
        }        

        // Keeps the insertion point inside the text in case m_text has become shorter since the
        // last edit.
        m_insertionPoint = Mathf.Clamp(m_insertionPoint, 0, m_text.Length);

        if (m_stringBuilder.Length > 0)
        {
            m_stringBuilder.Replace(m_stringBuilder.ToString(), m_text);
        }
        else
        {
            m_stringBuilder.Append(m_text);
        }

        foreach (char c in Input.inputString)
        {
            if (c == '\b')
            {
                // Example: "ab" with the insertion point at 2 moves the point to 1 and removes
                // 'b'.
                m_insertionPoint = Mathf.Max(0, m_insertionPoint - 1);
                if (m_insertionPoint < m_stringBuilder.Length)
                {
                    m_stringBuilder.Remove(m_insertionPoint, 1);
                }
            }
            else
            {
                m_stringBuilder.Insert(m_insertionPoint, new char[] { c });
                ++m_insertionPoint;
            }
        }

        m_text = m_stringBuilder.ToString();

        // A held Return key ends entry, and Exit then trims any newlines at either end.
        if (Input.GetKey(KeyCode.Return))
        {
            Exit();
        }
    }

    void OnGUI()
    {
        // Only the editor draws this fallback box; on device the system keyboard shows the text.
        if (!Application.isEditor)
        {
            return;
        }

        GUI.Box(
            new Rect(Screen.width * 0.35f, Screen.height * 0.4f, Screen.width * 0.3f, Screen.height * 0.2f),
            "Enter text");

        GUI.Label(
            new Rect(Screen.width * 0.38f, Screen.height * 0.45f, Screen.width * 0.24f, Screen.height * 0.15f),
            m_text);
    }
}
