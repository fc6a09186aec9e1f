/*
 * Loads a comma-separated localisation table from Resources into a static dictionary and answers
 * lookups from it. Awake keeps the object alive across scene loads, picks the column for the
 * system language, clears the dictionary and refills it row by row. GetString reads that shared
 * dictionary without regard to case.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class StringTable : MonoBehaviour
{
    // Key: name of the string,
    // Value: displayed word in current language
    static readonly IDictionary<string, string> m_table = new Dictionary<string, string>();

    void Awake()
    {
        // Need to persist StringTable throughout entire game
        DontDestroyOnLoad(gameObject);
        // Column 0 holds the key and columns 1–5 hold the languages. For example, with French the
        // row "menu_play,Play,Jouer" stores "menu_play" -> "Jouer".
        int currentLanguageIndex = GetCurrentLanguageIndex();

        // clear current language
        m_table.Clear();

        //load a text file (string CSV) from editor master script
        TextAsset textFunction = (TextAsset)Resources.Load("Localisation/Text/StringTable", typeof(TextAsset));
        if (textFunction==null)
        {
            Debug.LogError("String file not found");
            return;
        }

        using (StringReader reader = new StringReader(textFunction.text))
        {
            reader.ReadLine(); // skip title row
            string currentRow = null;
            while ((currentRow=reader.ReadLine())!=null)
            {
                // The split ignores quotes, so a comma inside a text cell shifts the later cells
                // into the wrong columns.
                string[] cells = currentRow.Split(new char[] { ',' });

                // Rows too short for the chosen column are skipped, so a blank line or a missing
                // translation leaves that key absent.
                if (cells.Length > currentLanguageIndex && cells[0] != null && cells[currentLanguageIndex] != null)
                {
                    string key = cells[0].ToLower();

                    // Keys are stored in lowercase; a repeated key logs a warning, and the later
                    // row wins.
                    if (m_table.ContainsKey(key))
                    {
                       Debug.LogWarning(string.Format("Duplicate key '{1}' in language file '{0}' detected.", textFunction.name, cells[0]));
                    }
                    m_table[key] = cells[currentLanguageIndex];
                }
            }
        }
    }

    int GetCurrentLanguageIndex()
    {
        int columnIndex;

        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                columnIndex = 1;
                break;

            case SystemLanguage.French:
                columnIndex = 2;
                break;

            case SystemLanguage.Italian:
                columnIndex = 3;
                break;

            case SystemLanguage.German:
                columnIndex = 4;
                break;

            case SystemLanguage.Spanish:
                columnIndex = 5;
                break;

            default:
                // Any unlisted language falls back to the English column.
                columnIndex = 1;
                break;
        }

        return columnIndex;
    }

    public static string GetString(string stringID)
    {
        // The ID is lowercased to match the stored keys. A missing key returns an error message
        // instead of throwing.
        string lowercaseID = stringID.ToLower();
        string returnString = string.Format("Couldn't find key '{0}' in dictionary.", stringID);

        if (m_table.ContainsKey(lowercaseID))
        {
            returnString = m_table[lowercaseID];
        }

        return returnString;
    }
}
