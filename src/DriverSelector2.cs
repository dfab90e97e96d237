/*
 * Lets a player cycle the textures on four driver parts (body, face, helmet and an optional flag)
 * and keeps each choice in saved preferences. Start reads each part's saved texture name and, when
 * that value is empty and the array has entries, saves the first entry as the default. It then
 * builds a Diffuse material from that texture in Resources and puts it on the part's
 * SkinnedMeshRenderer. Each Change method steps its part to the next name in its array, wrapping
 * around, reapplies the material and saves the new name.
 */
using UnityEngine;

public class DriverSelector2 : MonoBehaviour 
{
	public Transform body;
    /// <summary>
    /// Resource paths of the body textures to cycle through; array order is the cycling order, and
    /// the first entry is the default.
    /// </summary>
    public string[] body_textures;

    public Transform face;
    public string[] face_textures;

    public Transform helmet;
    public string[] helmet_textures;

    /// <summary>
    /// Optional: when left unassigned, no flag renderer is fetched and no flag material is applied,
    /// though a flag texture name is still stored.
    /// </summary>
    public Transform flag;
    public string[] flag_textures;

    /// <summary>
    /// Name of the texture now shown on each part, as loaded from or saved to preferences; the
    /// getXTextureNextTo methods search for it to find the current position.
    /// </summary>
    private string current_body_texture;
    private string current_face_texture;
    private string current_helmet_texture;
    private string current_flag_texture;

    private SkinnedMeshRenderer  bodyMesh;
    private SkinnedMeshRenderer  faceMesh;
    private SkinnedMeshRenderer  helmetMesh;
    private SkinnedMeshRenderer  flagMesh;

	// Use this for initialization
	void Start () 
    {
        current_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture");
        // The default is written only for an empty stored value with a non-empty array; with an
        // empty array the stored value is kept as read.
        if (body_textures.Length > 0 && current_body_texture == string.Empty)
        {
	        PlayerPrefsWrapper.SetString("driver_body_texture",body_textures[0]);
            current_body_texture = body_textures[0];
        }

        current_face_texture = PlayerPrefsWrapper.GetString("driver_face_texture");
        if (face_textures.Length > 0 && current_face_texture == string.Empty)
        {
            PlayerPrefsWrapper.SetString("driver_face_texture", face_textures[0]);
            current_face_texture = face_textures[0];
        }

        current_helmet_texture = PlayerPrefsWrapper.GetString("driver_helmet_texture");
        if (helmet_textures.Length > 0 && current_helmet_texture == string.Empty)
        {
            PlayerPrefsWrapper.SetString("driver_helmet_texture", helmet_textures[0]);
            current_helmet_texture = helmet_textures[0];
        }

        current_flag_texture = PlayerPrefsWrapper.GetString("driver_flag_texture");
        if (flag_textures.Length > 0 && current_flag_texture == string.Empty)
        {
            PlayerPrefsWrapper.SetString("driver_flag_texture", flag_textures[0]);
            current_flag_texture = flag_textures[0];
        }

        // Each part gets its own new Material, so changing one part later leaves the others
        // untouched.
        Material body_material = new Material(Shader.Find("Diffuse"));
        body_material.mainTexture = (Texture2D) Resources.Load(current_body_texture , typeof(Texture2D));

        Material face_material = new Material(Shader.Find("Diffuse"));
        face_material.mainTexture = (Texture2D) Resources.Load(current_face_texture , typeof(Texture2D));

        Material helmet_material = new Material(Shader.Find("Diffuse"));
        helmet_material.mainTexture = (Texture2D) Resources.Load(current_helmet_texture, typeof(Texture2D));             

        Material flag_material = new Material(Shader.Find("Diffuse"));
        flag_material.mainTexture = (Texture2D) Resources.Load(current_flag_texture , typeof(Texture2D));

        // Body, face and helmet must be assigned; only the flag is checked before use.
        bodyMesh = body.GetComponent<SkinnedMeshRenderer>();
        faceMesh = face.GetComponent<SkinnedMeshRenderer>();
        helmetMesh = helmet.GetComponent<SkinnedMeshRenderer>();
        if ( flag )
        {
            flagMesh = flag.GetComponent<SkinnedMeshRenderer>();
        }

        // A material is applied only when the part has a SkinnedMeshRenderer; otherwise the part
        // keeps its current look.
        if (body_material != null && bodyMesh != null) bodyMesh.renderer.material = body_material;
        if (face_material != null && faceMesh != null) faceMesh.renderer.material = face_material;
        if (helmet_material != null && helmetMesh != null) helmetMesh.renderer.material = helmet_material;
        if (flag_material != null && flagMesh != null) flagMesh.renderer.material = flag_material;
	}

    public void Change()
    {
        // Returning on an empty array keeps getBodyTextureNextTo from indexing element 0 of an
        // empty array, which would throw.
        if (body_textures.Length==0)
            return;

        current_body_texture = getBodyTextureNextTo(current_body_texture);

        Material body_material = new Material(Shader.Find("Diffuse"));
        body_material.mainTexture = (Texture2D)Resources.Load(current_body_texture, typeof(Texture2D));

        bodyMesh = body.GetComponent<SkinnedMeshRenderer>();

        if (body_material != null && bodyMesh != null) bodyMesh.renderer.material = body_material;

        // Persisting the name makes the next Start load the same texture.
        PlayerPrefsWrapper.SetString("driver_body_texture", current_body_texture);
    }

    public void ChangeFace()
    {
        if (face_textures.Length == 0)
            return;

        current_face_texture = getFaceTextureNextTo(current_face_texture);

        Material face_material = new Material(Shader.Find("Diffuse"));
        face_material.mainTexture = (Texture2D)Resources.Load(current_face_texture, typeof(Texture2D));

        faceMesh = face.GetComponent<SkinnedMeshRenderer>();

        if (face_material != null && faceMesh != null) faceMesh.renderer.material = face_material;

        PlayerPrefsWrapper.SetString("driver_face_texture", current_face_texture);
    }

    public void ChangeHelmet()
    {
        if (helmet_textures.Length==0)
            return;

        current_helmet_texture = getHelmetTextureNextTo(current_helmet_texture);

        Material helmet_material = new Material(Shader.Find("Diffuse"));
        helmet_material.mainTexture = (Texture2D)Resources.Load(current_helmet_texture, typeof(Texture2D));

        helmetMesh = helmet.GetComponent<SkinnedMeshRenderer>();

        if (helmet_material!= null && helmetMesh != null) helmetMesh.renderer.material = helmet_material;

        PlayerPrefsWrapper.SetString("driver_helmet_texture",current_helmet_texture);
        // Besides the helmet name, this also stores the integer 1 under the key A35; the other
        // Change methods do not.
        PlayerPrefsWrapper.SetInt("A35",1);
    }

    public void ChangeFlag()
    {
        if (flag_textures.Length == 0)
            return;

        current_flag_texture = getFlagTextureNextTo(current_flag_texture);

        Material flag_material = new Material(Shader.Find("Diffuse"));
        flag_material.mainTexture = (Texture2D)Resources.Load(current_flag_texture, typeof(Texture2D));

        // Same optional-flag guard as in Start: without a flag transform the material is not
        // applied, but the new name is still saved.
        if ( flag )
        {
            flagMesh = flag.GetComponent<SkinnedMeshRenderer>();
        }

        if (flag_material != null && flagMesh != null) flagMesh.renderer.material = flag_material;

        PlayerPrefsWrapper.SetString("driver_flag_texture", current_flag_texture);
    }


    /// <summary>
    /// Finds the entry equal to current_body_texture and returns the one after it, wrapping from
    /// the last entry to the first. If no entry matches, for example a saved name no longer in the
    /// array, newIndex stays 0 and the first entry is returned. With three entries and the current
    /// one at index 2, the result is entry 0.
    /// </summary>
    private string getBodyTextureNextTo(string name)
    {
        int newIndex = 0;

        for(int i=0;i<body_textures.Length;i++)
        {
            if (body_textures[i]==current_body_texture)
            {
                if ( i < body_textures.Length-1)
                {
                    newIndex = i+1;
                }else
                {
                    newIndex = 0; // back to first
                }
                break;
            }
        }

        return body_textures[newIndex];
    }

    /// <summary>
    /// Same stepping as getBodyTextureNextTo, over helmet_textures and current_helmet_texture.
    /// </summary>
    private string getHelmetTextureNextTo(string name)
    {
        int newIndex = 0;

        for (int i = 0; i < helmet_textures.Length; i++)
        {
            if (helmet_textures[i] == current_helmet_texture)
            {
                if (i < helmet_textures.Length - 1)
                {
                    newIndex = i + 1;
                }
                else
                {
                    newIndex = 0; // back to first
                }
                break;
            }
        }

        return helmet_textures[newIndex];
    }

    /// <summary>
    /// Same stepping as getBodyTextureNextTo, over face_textures and current_face_texture.
    /// </summary>
    private string getFaceTextureNextTo(string name)
    {
        int newIndex = 0;

        for (int i = 0; i < face_textures.Length; i++)
        {
            if (face_textures[i] == current_face_texture)
            {
                if (i < face_textures.Length - 1)
                {
                    newIndex = i + 1;
                }
                else
                {
                    newIndex = 0; // back to first
                }
                break;
            }
        }

        return face_textures[newIndex];
    }

    /// <summary>
    /// Same stepping as getBodyTextureNextTo, over flag_textures and current_flag_texture.
    /// </summary>
    private string getFlagTextureNextTo(string name)
    {
        int newIndex = 0;

        for (int i = 0; i < flag_textures.Length; i++)
        {
            if (flag_textures[i] == current_flag_texture)
            {
                if (i < flag_textures.Length - 1)
                {
                    newIndex = i + 1;
                }
                else
                {
                    newIndex = 0; // back to first
                }
                break;
            }
        }

        return flag_textures[newIndex];
    }
}
