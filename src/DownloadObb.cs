/*
 * Handles the Google Play expansion (OBB) file. Start registers the singleton, then waits for
 * R2Settings so the downloader can be initialised with its public key. A download is needed only
 * when asset bundles are built, the app is running on Android and no main OBB path can be found.
 * DownloadExpansion runs a coroutine that requests the fetch, polls until the file appears, and
 * reports the result to the callback.
 */
using UnityEngine;
using System.Collections;

public class DownloadObb : MonoBehaviour
{
	string m_mainObbPath = null;

	static DownloadObb g_instance = null;
	IEnumerator Start()
	{		
		g_instance = this;
		
		while( R2Settings.Instance() == null )
			yield return 0;

		GooglePlayDownloader.Init(R2Settings.Instance().PublicKey());
	}
	
	public bool ExpansionNeedsDownloading()
	{
		if( !AssetBundleManager.Instance().m_bundlesBuilt )
			return false;
		
		if( GooglePlayDownloader.RunningOnAndroid() )
		{
			if( GetMainObbPath() == null )
				return true;
		}
		
		return false;
	}
	
	public void DownloadExpansion( DownloadComplete callback )
	{
		StartCoroutine( DoDownload( callback ) );
	}
	
	IEnumerator DoDownload( DownloadComplete callback )
	{
	    if( GooglePlayDownloader.RunningOnAndroid() && ExpansionNeedsDownloading() )
	    {	    	
	        GooglePlayDownloader.FetchOBB();
	
	        // Polls every two seconds with no timeout, so a download that never completes keeps
	        // this coroutine alive.
	        do
	        {
	            yield return new WaitForSeconds(2);
	        }
	        while( ExpansionNeedsDownloading() );
		}
		
		if (callback != null)
		{
			// Also runs when no download was needed; success then simply reports whether the
			// expansion is present.
			callback(!ExpansionNeedsDownloading());
		}
	}
	
	public string GetMainObbPath()
	{
		// Once found, the path is cached. Until then, every call queries the downloader again,
		// which is how the polling loop notices a finished download.
		if( m_mainObbPath == null && GooglePlayDownloader.RunningOnAndroid() )
		{
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			if( expPath != null )
			{
				m_mainObbPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			}
		}
		
		return m_mainObbPath;
	}
	
	public static DownloadObb Instance() { return g_instance; }
	
	public delegate void DownloadComplete(bool success);
}
