/*
 * Keeps a stack of path segments and mirrors it in m_completePath, with a slash after each
 * segment; pushing "a" then "b" gives "a/b/", and a pop rebuilds it as "a/".
 */
using System.Collections.Generic;

public class BaseSerialiseProfileUtil
{
    private List<string>    m_pathSegments = new List<string>(64);
    
    protected string        m_completePath = string.Empty;

    public void PushPath(string name)
    {
        m_pathSegments.Add(name);
        m_completePath += name + "/";
    }

    public void PopPath()
    {
        int lastIndex = m_pathSegments.Count - 1;
        m_pathSegments.RemoveAt(lastIndex);

        m_completePath = string.Empty;
        foreach (string segment in m_pathSegments)
        {
            m_completePath += segment + "/";
        }
    }  
}
