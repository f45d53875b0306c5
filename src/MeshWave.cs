/*
 * Makes a mesh wobble and feeds a touch point to its material. When wave is set, each frame
 * offsets every vertex from its rest position by three sine waves whose phase depends on the sum
 * of the vertex coordinates. Holding the mouse button moves touchObject to the raycast hit; on
 * release it eases back toward local z = 1. Its world position goes to the shared material as
 * "_ObjPos".
 */
using UnityEngine;

public class MeshWave : MonoBehaviour
{
    Mesh mesh;
    public bool wave;
    public Vector3 waveSize;
    public float waveSpeed;
    public Vector3 waveScaleFactor;
    Vector3[] vertices;
    public Transform touchObject;
    public float release = 0.5f;
    Material mat;

    /// <summary>
    /// Rest positions copied at Start, so each frame's offsets are measured from the originals and
    /// do not build up.
    /// </summary>
    System.Collections.Generic.List<Vector3> verts = new System.Collections.Generic.List<Vector3>();

    void Start()
    {
        if (wave)
        {
            mesh = GetComponent<MeshFilter>().mesh;
            foreach (Vector3 v in mesh.vertices)
            {
                verts.Add(v);
            }

            vertices = new Vector3[mesh.vertices.Length];
        }

        mat = GetComponent<Renderer>().sharedMaterial;
    }

    void LateUpdate()
    {
        if (wave)
        {
            for (int i = 0; i < mesh.vertices.Length; i++)
            {
                // Vertices with the same x + y + z share a phase. For example, with a scale factor
                // of 2, a sum of 0.5 shifts the phase by 1 radian.
                float xWave = Mathf.Sin((Time.time * waveSpeed) + (verts[i].x + verts[i].y + verts[i].z) * waveScaleFactor.x) * waveSize.x;
                float yWave = Mathf.Sin((Time.time * waveSpeed) + (verts[i].x + verts[i].y + verts[i].z) * waveScaleFactor.y) * waveSize.y;
                float zWave = Mathf.Sin((Time.time * waveSpeed) + (verts[i].x + verts[i].y + verts[i].z) * waveScaleFactor.z) * waveSize.z;
                vertices[i] = new Vector3(verts[i].x + xWave, verts[i].y + yWave, verts[i].z + zWave);
            }
            // Normals are recalculated so lighting follows the displaced surface.
            mesh.vertices = vertices;
            mesh.RecalculateNormals();
        }

        if(Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();

            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                touchObject.position = new Vector3(hit.point.x,hit.point.y,hit.point.z);
            }
        }
        else
        {
            // With release 0.5 and a 0.02 s frame, each frame covers 1% of the remaining distance
            // to z = 1.
            if (touchObject.localPosition.z < 1)
                touchObject.localPosition = Vector3.Lerp(touchObject.localPosition, new Vector3(touchObject.localPosition.x, touchObject.localPosition.y, 1), Time.deltaTime * release);
        }

        // A shared material is written, so every renderer using it receives this position.
        mat.SetVector("_ObjPos",new Vector4(touchObject.position.x,touchObject.position.y,touchObject.position.z,0));
    }
}
