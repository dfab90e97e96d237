/*
 * Loads a themed texture into a UITexture on the same object, creating that widget when missing,
 * and copies pivot, color and enabled state onto it. Set builds the resource path from the saved
 * theme and resolution, or for a video takes the renderer's material and scales height to the
 * movie's aspect. Loaded textures go into materials from a static cache shared by all instances,
 * while SetTexture gives the widget a private material. OnDisable drops the widget reference so
 * the next OnEnable runs Set again.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UITextureDynamic : MonoBehaviour
{
	/// <summary>
	/// Cast to UIWidget.Pivot by numeric value in Set and SetTexture, so this order must match that
	/// enum.
	/// </summary>
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}
	
	public bool localize = false;
	public Pivot pivot = Pivot.Center;

    /// <summary>
    /// Keyed by file alone, so widgets loading the same file under different themes share one
    /// material, and each Set reassigns its mainTexture for all of them.
    /// </summary>
    private static Dictionary<string, Material> sharedMaterials = new Dictionary<string, Material>();

	[SerializeField]
	private string file;
	
	private UITexture texture;
	string oldFile;
	
	[SerializeField]
	private Color color = Color.white;
	
	[SerializeField]
	private bool isVideo = false;
	
	public string File{
		get{
			return file;
		}
		set{
			if(file != value){
				file = value;
				Set ();
			}
		}
	}
	
	public Color TextureColor {
		get {
			return color;
		}
		set {
			if(color != value){
				color = value;
				if(texture == null) {
					texture = gameObject.GetComponent<UITexture>();
					if(texture == null)
						texture = gameObject.AddComponent<UITexture>();
				}
				texture.color = color;
			}
		}
	}
	
	public bool IsVideo{
		get{
			return isVideo;
		}
		set{
			isVideo = value;
		}
	}
	
	/// <summary>
	/// Awake runs before OnEnable, so the first OnEnable finds texture already set and does not
	/// load a second time.
	/// </summary>
	void Awake () { 
		if (texture == null)
			Set ();
	}
	
	public void Set () {
		
		
		string theme = PlayerPrefs.GetString("gui_theme", "theme1");
		string resolution = PlayerPrefs.GetString("gui_theme_reselution", "HD");
		
		texture = gameObject.GetComponent<UITexture>();
		if(texture == null)
			texture = gameObject.AddComponent<UITexture>();
		
		texture.enabled = enabled;
		
		texture.pivot = (UIWidget.Pivot)pivot;

		texture.color = color;
		
		// With theme1, HD and file logo this gives theme1/HD/logo; localize appends an underscore
		// and the current language.
		string resourcePath = theme + "/" + resolution + "/" + file;
		if(localize)
			resourcePath = theme + "/" + resolution + "/" + file + "_" + Language.CurrentLanguage();
		if(isVideo)
		{
			texture.material = renderer.sharedMaterial;
			MMT.MobileMovieTexture video = gameObject.GetComponent<MMT.MobileMovieTexture>();
			if(video && video.Width != 0)
			{
				Vector3 size = transform.localScale;
				// Keeps the width and matches the movie aspect: scale x 400 with a 1280 by 720
				// movie gives y = 400 * 720 / 1280 = 225.
				size.y = size.x * video.Height / video.Width;
				transform.localScale = size;
			}
		}
		else
		{
			Texture2D loadedTexture = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
			if(loadedTexture != null)
			{
	 			// The null test also catches a cached material that Unity has destroyed, which is
	 			// then replaced.
	 			if (sharedMaterials.ContainsKey(file) && sharedMaterials[file] != null)
	            {
	                texture.material = sharedMaterials[file];
	            }
	            else
	            {
	                sharedMaterials[file] = new Material(Shader.Find("Unlit/Transparent Colored"));
	                texture.material = sharedMaterials[file];
	            }
				
	            texture.material.mainTexture = loadedTexture;
				
			}
		}
		
		oldFile = file;
	}
	
	public void SetVideoSize(int width, int height)
	{
		if(width != 0)
		{
			Vector3 size = transform.localScale;
			// size.x * height is a float product before the division, so integer sizes are not
			// truncated.
			size.y = size.x * height / width;
			transform.localScale = size;
		}
	}
	
	public void SetMaterial(Material m)
	{
		if (texture == null)
			texture = gameObject.GetComponent<UITexture>();
		texture.material = m;
	}
	
	public void SetTexture(Texture t) {
		texture = gameObject.GetComponent<UITexture>();
		if (texture == null)
			texture = gameObject.AddComponent<UITexture>();

		texture.enabled = enabled;

		texture.pivot = (UIWidget.Pivot)pivot;

		texture.color = color;

		if (t != null)
		{
			// A new material is made whenever the current one comes from the cache, so setting
			// mainTexture here never changes other widgets sharing that entry.
			if (texture.material == null || sharedMaterials.ContainsValue(texture.material)) texture.material = new Material (Shader.Find ("Unlit/Transparent Colored"));
			texture.material.mainTexture = t;
		}

		oldFile = file;
	}

	void Start () { 
	}
	
	void OnEnable() { 

		// OnDisable clears texture, so each re-enable runs Set again and reloads the texture,
		// unless SetTexture or SetMaterial was called while disabled.
		if(texture == null)	
			Set ();
		texture.enabled = true;
		
		UITexture tx = GetComponent<UITexture>();
		if(tx) tx.enabled = true;
	}

	void OnDisable() { 
		if(texture)
			texture.enabled = false;
		texture = null;
		
		UITexture tx = GetComponent<UITexture>();
		if(tx) tx.enabled = false;
	}
	
	void OnDestroy () 
	{
		texture = null;	
	}
	
}
