/*
 * At startup, gives every material under go, inactive children included, the shader found under
 * its own name, and logs any name that Shader.Find cannot resolve.
 */
using UnityEngine;

public class RefreshShaders : MonoBehaviour {
    public GameObject go;
    // Use this for initialization
    void Start () {

        Renderer[] rendererComponents = go.GetComponentsInChildren<Renderer>(true);

        // Update materials on all renderer components
        for (int i = 0, il = rendererComponents.Length; i < il; i++)
        {
            Material[] materials = rendererComponents[i].sharedMaterials;

            for (int m = 0; m < materials.Length; m++)
            {
                // Empty material slots and materials without a shader are skipped.
                if (materials[m] != null && materials[m].shader != null)
                {
                    string shaderName = materials[m].shader.name;
                    Shader newShader = Shader.Find(shaderName);
                    if (newShader != null)
                    {
                        // The shader is set on the shared Material object itself, so every
                        // renderer that uses that material sees the change.
                        rendererComponents[i].sharedMaterials[m].shader = newShader;
                    }
                    else
                    {
                        Debug.Log("shader not found!!! - " + shaderName);
                    }
                }
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
