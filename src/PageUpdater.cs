/*
 * Keeps a copy of a named page under persistent storage and refreshes it from remoteURL.
 * UpdatePage first seeds a missing local copy from StreamingAssets, then both paths end in
 * RefreshPage, which downloads the page and overwrites the local file. The result goes upward as
 * an OnPageUpdated message carrying true or false.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class PageUpdater : MonoBehaviour
{
	public string pageName;
	public string remoteURL;
	private string localPath;
	
	public string LocalPath
	{
		get {
			return Path.Combine (Application.persistentDataPath, this.pageName);
		}
	}

	private IEnumerator RefreshPage()
	{
		// The page URL is remoteURL and pageName joined by Path.Combine.
		WWW request = new WWW( Path.Combine(this.remoteURL, this.pageName) );
		yield return request;
		
		if( !string.IsNullOrEmpty(request.error) )
		{
			Debug.LogError( string.Format("Error loading URL: {0}\n{1}", Path.Combine(this.remoteURL, this.pageName), request.error) );
			this.PageUpdated(false);
			
			yield break;
		}

		// Success needs a non-empty body; its bytes overwrite the local copy.
		if( !string.IsNullOrEmpty(request.text) )
		{
			try
			{
				File.WriteAllBytes(this.LocalPath, request.bytes);
				
				this.PageUpdated(true);
				
				yield break;
			}
			catch(System.Exception e)
			{
				Debug.LogError(e.ToString());
				
				this.PageUpdated(false);
				yield break;
			}
		}
		
		// Reached when no error was reported yet the body is empty.
		Debug.LogError("Both request.error and request.text are null or empty...");
		this.PageUpdated(false);
	}
	
	private void CopyDefaultPage()
	{
		// Check whether or not we have a pre-installed, updated version of the page
		if( !File.Exists(this.LocalPath) )
		{
			// If we don't, copy the pre-installed version from the Streaming Assets folder
			string path = Path.Combine(Application.streamingAssetsPath, this.pageName);
			this.StartCoroutine(this.GetFile(path));
		}
		else
		{
			// Otherwise refresh the existing version again
			this.StartCoroutine("RefreshPage");
		}
	}
	
	private IEnumerator GetFile(string path)
	{
		string error = null;
		byte[] bytes = null;
		
		// URL-style paths must be loaded through WWW; plain paths are read straight from disk.
		if( path.Contains("://") )
		{
			WWW www = new WWW(path);
			yield return www;

			error = www.error;
			bytes = www.bytes;
		}
		else
		{
			try
			{
				bytes = File.ReadAllBytes(path);
			}
			catch(System.Exception e)
			{
				error = e.Message;
			}
		}
		
		// A failed seed copy is only logged; RefreshPage still runs below.
		if( !string.IsNullOrEmpty(error) || bytes == null )
		{
			Debug.LogError("File "+path+" could not be retreieved!");
			Debug.LogError (error);
		}
		else
		{
			try
			{
				Debug.Log( "File "+path+" retrieved." );
				File.WriteAllBytes(this.LocalPath, bytes);
				
				if( File.Exists(this.LocalPath) )
					Debug.Log ("File written to "+this.LocalPath);
				else
					Debug.LogError ("File could not be written to "+this.LocalPath+"!");
			}
			catch(System.Exception e)
			{
				Debug.LogError(e.ToString ());
			}
		}
		
		this.StartCoroutine("RefreshPage");
	}
	
	// Notification that the page has been updated
	public void PageUpdated(bool success)
	{
		// Goes to this object and its ancestors, and no receiver is required.
		this.SendMessageUpwards("OnPageUpdated", success, SendMessageOptions.DontRequireReceiver);
	}
	
	public void UpdatePage()
	{
		this.CopyDefaultPage();
	}
}
