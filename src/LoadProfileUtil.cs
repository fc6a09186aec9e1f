using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Reads profile values back from the SerializationInfo that DataSerialisationTool hands over while
/// it loads, under the same key paths that SaveProfileUtil wrote. A value that is missing (an older
/// profile, or data never saved) leaves the caller's value as it was.
/// </summary>
public class LoadProfileUtil : BaseSerialiseProfileUtil
{
    private SerializationInfo   m_info;

    private HashSet<string>     m_keys = new HashSet<string>();

    public LoadProfileUtil(SerializationInfo info)
    {
        m_info = info;

        foreach (SerializationEntry entry in info)
        {
            m_keys.Add(entry.Name);
        }
    }

    /// <summary>
    /// The value under name converted to type, or defaultValue when there is none or it cannot be
    /// converted. With no defaultValue a value type gives its zero value, so a cast of the result
    /// never meets null.
    /// </summary>
    public object GetValue(string name, Type type, object defaultValue = null)
    {
        string key = m_completePath + name;

        if (m_keys.Contains(key))
        {
            try
            {
                return m_info.GetValue(key, type);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Profile value " + key + " could not be read as " + type.Name + ": " + e.Message);
            }
        }

        if (defaultValue == null && type.IsValueType)
        {
            return Activator.CreateInstance(type);
        }

        return defaultValue;
    }

    public int GetInt(string name, int defaultValue)
    {
        return (int)GetValue(name, typeof(int), defaultValue);
    }

    public string GetString(string name, string defaultValue = "")
    {
        return (string)GetValue(name, typeof(string), defaultValue);
    }

    /// <summary>
    /// The loading half of the pair: value takes the saved value when there is one and keeps its
    /// current value otherwise.
    /// </summary>
    public void SerialiseValue<T>(string name, ref T value)
    {
        string key = m_completePath + name;

        if (m_keys.Contains(key))
        {
            value = (T)GetValue(name, typeof(T), value);
        }
    }
}
