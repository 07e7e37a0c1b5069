/*
 * Looks up two shaders by name at Start and assigns one of them to every listed car material.
 * SetShaders applies the high-quality shader, and quitting the application applies it again.
 */
using UnityEngine;

public class QualityController : MonoBehaviour {

    public Material[] carMaterials;
    
    Shader lowQualityShader;
    Shader highQualityShader;

    void Start()
    {
        lowQualityShader = Shader.Find("tk2d/PremulVertexColor");
        highQualityShader = Shader.Find("BRATEVEL/BRATEVELSaturatedColourShader");
        SetShaders();

    }

    void SetShaders()
    { 
        SetHighQualityShaders();       
    }

    private void SetHighQualityShaders()
    {
        foreach (Material mat in carMaterials)
            mat.shader = highQualityShader;
    }

    private void SetLowQualityShaders()
    {
        foreach (Material mat in carMaterials)
            mat.shader = lowQualityShader;
    }

    void OnApplicationQuit()
    {
        SetHighQualityShaders();
    }
    
}
