/*
 * Holds inspector settings only: two shaders, two RawImage previews, an output folder and an atlas
 * name, on an object that Unity forces to carry an Image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class AtlasSplitter : MonoBehaviour
{
    [SerializeField]
    private Shader m_rgbShader;
    
    [SerializeField]
    private Shader m_alphaShader;

    [SerializeField]
    private UnityEngine.UI.RawImage m_rgbPreview;
    
    [SerializeField]
    private UnityEngine.UI.RawImage m_alphaPreview;

    [SerializeField]
    private string m_outputPath = "Data/GFF Textures/GUI/Atlas/";

    [SerializeField]
    private string m_atlasName = "MainAtlas";
}
