/*
 * On Awake, reassigns the shader of this object's shared material: either the shader found by the
 * serialized name, or the material's own current shader when the name is empty. A warning is
 * logged when no shader is found.
 */
using UnityEngine;

public class MeshRendererReset : MonoBehaviour
{
    [SerializeField]
    private string shaderStr;

    void Awake()
    {
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        Shader shader;
        if (shaderStr != string.Empty)
        {
            shader = Shader.Find(shaderStr);
        }
        else
        {
            shader = meshRenderer.sharedMaterial.shader;
        }

        if (shader != null)
        {
            // Writing through sharedMaterial changes the material asset that every renderer using
            // it shares, not a per-renderer copy.
            meshRenderer.sharedMaterial.shader = shader;
        }
        else
        {
            Debug.LogWarning(shaderStr + " シェーダーが見つかりません。");
        }
    }
}
