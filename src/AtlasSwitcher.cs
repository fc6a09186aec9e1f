/*
 * Holds named groups of atlas replacements and applies or drops them by configuration name.
 * SetConfiguration passes each matching entry's replacement path to its UIAtlas. UnloadAtlas tells
 * those same atlases to unload their replacement.
 */
using System;
using UnityEngine;
 
public class AtlasSwitcher : MonoBehaviour
{
	[Serializable]
	public class AtlasConfiguration
	{
		public UIAtlas m_originalAtlas;
		public string m_configurationName = string.Empty;
		public string m_replacementAtlasPath = string.Empty;
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance() returns null before a switcher has
	/// awoken and after it is destroyed.
	/// </summary>
	private static AtlasSwitcher g_instance = null;
	
	public AtlasConfiguration[] m_atlases;
	
	public static AtlasSwitcher Instance()
	{
		return g_instance;
	}
	
	private void Awake()
	{
		g_instance = this;
	}
	
	private void OnDestroy()
	{
		g_instance = null;
	}
 
	public void SetConfiguration( string configuration )
	{
		// Every entry with a matching name is applied, so several atlases can share one
		// configuration name; an unknown name does nothing.
		foreach( AtlasConfiguration config in m_atlases )
		{
			if( config.m_configurationName == configuration )
			{
				if( BuildSettings.IsRelease() == false )
				{
					Debug.Log("Setting Atlas " + config.m_originalAtlas.name + " to " + config.m_replacementAtlasPath);
				}
				
				config.m_originalAtlas.SetReplacementAtlasPath( config.m_replacementAtlasPath );
			}
		}
	}
	
	public void UnloadAtlas( string configuration )
	{
		foreach( AtlasConfiguration config in m_atlases )
		{
			if( config.m_configurationName == configuration )
			{
				config.m_originalAtlas.UnloadReplacementAtlas();
			}
		}
	}
}
