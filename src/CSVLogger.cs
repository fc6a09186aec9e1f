/*
 * Writes text lines to a file created or truncated at construction. Dispose flushes and closes it,
 * and after that WriteLine silently does nothing.
 */
using System.IO;
using System;

using UnityEngine;

public class CSVLogger : IDisposable
{
    StreamWriter m_writer;

    public CSVLogger(string filename)
    {
        m_writer = File.CreateText(filename);
    }

    public void Dispose()
    {
        if (m_writer != null)
        {
            m_writer.Flush();
            m_writer.Close();
            m_writer = null;
        }
    }

    public void WriteLine(string text)
    {
        if (m_writer != null)
        {
            m_writer.WriteLine(text);
        }
    }
}
