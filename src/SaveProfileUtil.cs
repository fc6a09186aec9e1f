using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Writes profile values into the SerializationInfo that DataSerialisationTool hands over while it
/// saves. Each value is stored under the current key path (see PushPath) followed by its name, so
/// "Helicopter0/helicopterEquipID" for a name pushed under "Helicopter0".
/// </summary>
public class SaveProfileUtil : BaseSerialiseProfileUtil
{
    private SerializationInfo   m_info;

    private HashSet<string>     m_writtenKeys = new HashSet<string>();

    public SaveProfileUtil(SerializationInfo info)
    {
        m_info = info;
    }

    /// <summary>
    /// A key written twice keeps its first value: SerializationInfo refuses duplicates, and a
    /// single clash must not lose the whole save.
    /// </summary>
    public void AddValue<T>(string name, T value)
    {
        string key = m_completePath + name;

        if (!m_writtenKeys.Add(key))
        {
            Debug.LogWarning("Profile value saved twice, keeping the first: " + key);
            return;
        }

        m_info.AddValue(key, value, typeof(T));
    }

    public void AddInt(string name, int value)
    {
        AddValue<int>(name, value);
    }

    public void AddString(string name, string value)
    {
        AddValue<string>(name, value);
    }

    /// <summary>
    /// The saving half of the pair that LoadProfileUtil.SerialiseValue reads back, so one list of
    /// calls serves both directions.
    /// </summary>
    public void SerialiseValue<T>(string name, ref T value)
    {
        AddValue<T>(name, value);
    }
}
