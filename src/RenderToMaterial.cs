/*
 * Renders this camera into a square RenderTexture created on wake, and puts that texture on a
 * destination renderer's material, either as the main texture or under a named shader property.
 * The camera renders only while the destination is enabled and visible.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class RenderToMaterial : MonoBehaviour {
    public Renderer destination;
    public string textureShaderTag = string.Empty;

    public bool setOnStart = true;
    /// <summary>
    /// Edge length of the texture in pixels. It is read only in Awake, so later changes have no
    /// effect.
    /// </summary>
    [Range(2,4096)]
    public int size = 1024;

    private Camera _camera;
    private RenderTexture _rendTex;
	
	void Awake () {
        _camera = GetComponent<Camera>();

        _rendTex = new RenderTexture(size, size, 24); //always 24 bits of depth because otherwise it doesn't output due to some transparency issue
        _rendTex.name = "RenderTex_" + gameObject.name;
        _camera.targetTexture = _rendTex;
    }

    private void Start()
    {
        if(setOnStart)
            SetDestinationMaterial();
    }

    /// <summary>
    /// Can be called later when setOnStart is off, and it also activates the destination's
    /// GameObject.
    /// </summary>
    public void SetDestinationMaterial()
    {
        if(destination != null)
        {
            destination.gameObject.SetActive(true);
			if (textureShaderTag == string.Empty)
			{
				destination.material.mainTexture = _rendTex; //set destination texture to rendertexture
			} else
			{
				destination.material.SetTexture(textureShaderTag, _rendTex);
			}
		}
        if(destination == null)
        {
            Debug.LogWarning("'destination' not set on RenderToMaterial!");
        }
    }

    void Update()
    {
        // Without a destination, the camera's enabled state is left unchanged.
        if(destination != null)
            _camera.enabled = destination.enabled && destination.isVisible;
    }
}
