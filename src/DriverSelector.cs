/*
 * Loads driver body textures from asset bundles in StreamingAssets, applies the chosen one to
 * bodyMesh and moves to the next one on each click. Start runs loadDrivers as a coroutine. It
 * first reads a list of texture names from the drivers/allBodyTextures bundle, then fetches one
 * bundle per name into body_textures at the same index. After loading, the stored
 * "driver_body_texture" choice is restored, and OnMouseDown advances it and saves it back.
 * loadingLabel shows each stage of the load.
 */
using UnityEngine;
using System.Collections;

public class DriverSelector : MonoBehaviour {
	
	/// <summary>
	/// Parallel to body_textures_names: entry i is the texture loaded for name i.
	/// </summary>
	public Texture2D[] body_textures ;
	public string[] body_textures_names ;
	private string current_body_texture ;
	
	public GameObject bodyMesh;
	public UILabel loadingLabel ;
	
	string extension = string.Empty;
	
	void Start () {
		
		StartCoroutine(loadDrivers() );
		
	}
	
	IEnumerator loadDrivers(){
		loadingLabel.text = "start Loading Driver" ;
		
		extension = "assetBundle"  ;
		
		extension = "assetBundle_android" ;				
		
		string streamingAssetsPath =  Application.streamingAssetsPath + "/";
		
	   if (Application.platform != RuntimePlatform.Android && 
		    Application.platform != RuntimePlatform.IPhonePlayer && 
		        !streamingAssetsPath.Contains("://")) {
	        streamingAssetsPath = "file://" + streamingAssetsPath;
	    }
		
		
		
		loadingLabel.text = "befor get files of drivers " + streamingAssetsPath;
		WWW allBodyTexturesWWW  = new WWW(streamingAssetsPath+"drivers/allBodyTextures."+extension);
		{
			yield return allBodyTexturesWWW;
			
			// The bundle's main asset is a GameObject whose DriverBodyTextures component lists the
			// texture names.
			GameObject allBodyTextures = ( GameObject )allBodyTexturesWWW.assetBundle.mainAsset;
			// Unload(false) frees the bundle but keeps what was loaded from it.
			allBodyTexturesWWW.assetBundle.Unload(false);
			allBodyTexturesWWW.Dispose();
			if(allBodyTextures == null) 
			{
				loadingLabel.text ="all driver body textures is null";
				yield break;
			}
			
			body_textures_names = allBodyTextures.GetComponent<DriverBodyTextures>().textures ;
		}
		loadingLabel.text = "after get files of drivers";
		// An empty name list ends loading and leaves bodyMesh's texture unchanged.
		if(body_textures_names.Length ==0 )
		{
			loadingLabel.text ="no drivers found" ;
			yield break ;
		}
		
		loadingLabel.text =  body_textures_names.Length + " files found";
		
		body_textures = new Texture2D[body_textures_names.Length];
		
		
		
		float startTime = Time.realtimeSinceStartup;
		for (int i = 0; i < body_textures_names.Length; i++) {
			// Names are appended to the StreamingAssets root, not to the drivers folder, so any
			// subfolder must be part of the name.
			string file = streamingAssetsPath + body_textures_names[i] + "."+extension;
			loadingLabel.text = "loading "+file ;
			WWW www = new WWW(file);
	        // wait until the download is done
	        {
	            yield return www;	
				
				
				body_textures[i] = ( Texture2D )www.assetBundle.mainAsset;
				www.assetBundle.Unload(false);
				www.Dispose();
			}
		}
		
		current_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture");
		if(current_body_texture == string.Empty )
		{
			PlayerPrefsWrapper.SetString("driver_body_texture", body_textures_names[0] );
			current_body_texture = body_textures_names[0] ;		
		}
		
		Texture2D texture = getBodyTexture(current_body_texture);
		
		// If the stored name matches no loaded texture, the first name is used instead, but it is
		// not saved.
		if(texture!=null)
		{
			
			bodyMesh.renderer.material.mainTexture = texture ;
		}
		else {
			loadingLabel.text = "stored Driver is null";
			current_body_texture = body_textures_names[0] ;		
			texture = getBodyTexture(current_body_texture);
			bodyMesh.renderer.material.mainTexture = texture ;
		}
		loadingLabel.text = "loading done";
	}
	
	void Update () {
	
	}
	
	void OnMouseDown(){
		// Ignores clicks while no names are available, so the index lookups below never see an
		// empty list.
		if(body_textures_names == null || body_textures_names.Length == 0) return ;
		current_body_texture = getBodyTextureNextTo(current_body_texture);
		bodyMesh.renderer.material.mainTexture = getBodyTexture(current_body_texture);
		
		PlayerPrefsWrapper.SetString("driver_body_texture", current_body_texture );
	}
	
	Texture2D getBodyTexture(string name)
	{
		for(int i = 0 ; i < body_textures_names.Length ; i++)
		{
			if(body_textures_names[i] == name)
			{
				return body_textures[i];
			}
		}
		
		return null ;
	}
	
	/// <summary>
	/// Uses the same wrap rule as the car list: the last entry or an unmatched name gives index 0;
	/// with names a, b, c, the name c gives a.
	/// </summary>
	string getBodyTextureNextTo(string name)
	{
		int nextIndex = 0 ;
		for(int i = 0 ; i < body_textures_names.Length ; i++)
		{
			if(body_textures_names[i] == name)
			{
				if(i < (body_textures_names.Length -1  )) { 	nextIndex = i + 1;}
				break ;
			
			}
		}
		
		return body_textures_names[nextIndex] ;
		
	}
	
}
