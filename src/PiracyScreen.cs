/*
 * Full-screen notice drawn with immediate-mode GUI that opens a web page and quits the
 * application, either when its button is pressed or ten seconds after the level loaded.
 */
using UnityEngine;

public class PiracyScreen : MonoBehaviour
{
    public Texture m_backgroundTexture;

    private bool m_quit;

	void Update()
	{
	    // Counts from the scene load, not from when this component became active.
	    if (Time.timeSinceLevelLoad > 10.0f)
	    {
	        Quit();
	    }
	}

    void OnGUI()
    {
        GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), m_backgroundTexture);        
        
        GUILayout.BeginArea(new Rect(Screen.width * 0.25f, Screen.height * 0.3f, Screen.width * 0.5f, Screen.height * 0.95f));
        GUILayout.TextArea("This is a pirated copy of Extraction. \nYour IP has been logged and submitted to Apple.");
        
        if (GUILayout.Button("Click here to legally purchase the game."))
        {
            Quit();            
        }
        
        GUILayout.EndArea();
    }

    void Quit()
    {
        // After the timeout Update calls Quit every frame, so the flag makes sure the page is
        // opened only once.
        if (!m_quit)
        {
            Application.OpenURL("http://www.gamestudio.example");
            Application.Quit();
            m_quit = true;
        }
    }
}
