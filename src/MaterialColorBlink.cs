/*
 * Copies the renderer's material into selectedMat, puts that copy on the renderer, then fades its
 * color between the original and newCol every frame.
 */
using UnityEngine;
using System.Collections;

public class MaterialColorBlink : MonoBehaviour
{
    private Color col;

    public Renderer rend;
    public Color newCol = Color.yellow;
    public Material selectedMat;

    void Start()
    {
        selectedMat.shader = rend.material.shader;
        selectedMat.CopyPropertiesFromMaterial(rend.material);
        
        col = selectedMat.color;
		
        StartCoroutine("MaterialColorBlinking");
    }

    IEnumerator MaterialColorBlinking()
    {
        float t = 0f;

        rend.material = selectedMat;

        while (true)
        {
            // PingPong runs t from 0 to 1 and back, giving one full blink per second.
            t = Mathf.PingPong(Time.time * 2, 1f);

            selectedMat.color = Color.Lerp(col, newCol, t);

            yield return null;
        }
    }
}
