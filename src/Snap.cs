/*
 * Snaps an object onto nearby snap points of other objects. Awake collects every child named
 * "SnapPoint" and hides its renderer. While isActive, LateUpdate finds for each own point the
 * nearest foreign snap point within snapPointsRange, then moves the whole object so the closest
 * pair coincides. ActivateSnapping moves the object's own points to the Default layer so its
 * search skips them, and DeActivateSnapping returns them to the snap layer so other objects can
 * find them; "SnapON" and "SnapOFF" show or hide the point renderers.
 */
using UnityEngine;
using System.Collections.Generic;

public class Snap : MonoBehaviour 
{
    public bool isActive;

    public LayerMask layerMask;

    [System.Serializable]
    public class SnapPoint
    {
        public Transform snapPoint;
        public Renderer snapPointRenderer;

        public Transform closestSnapPoint;
        public float distance;

        public SnapPoint(Transform sp, Renderer spr, Transform csp, float d)
        {
            snapPoint = sp;
            snapPointRenderer = spr;

            closestSnapPoint = csp;
            distance = d;
        }

        public void ClearInfo()
        {
            closestSnapPoint = null;
            distance = Mathf.Infinity;
        }
    }

    public List<SnapPoint> snapPoints = new List<SnapPoint>();

    public float snapPointsRange = 0.3f;

    public string snapPointLayer = "SnapPoint";
    private int layerInt;

    void Awake()
    {
        // LayerMask.NameToLayer returns -1 when no layer has that name.
        layerInt = LayerMask.NameToLayer(snapPointLayer);

        if (snapPoints.Count != 0)
        {
            snapPoints.Clear();
        }
        Transform[] childs = GetComponentsInChildren<Transform>();

        foreach (Transform child in childs)
        {
            if (child.name == "SnapPoint")
            {
                Renderer r = child.GetComponent<Renderer>();
                r.enabled = false;

                snapPoints.Add(new SnapPoint(child, r, null, snapPointsRange));
            }
        }
    }

    void LateUpdate()
    {
        if (snapPoints.Count == 0 || !isActive)
        {
            return;
        }

        for (int i = 0; i < snapPoints.Count; i++)
        {
            Collider[] hitColliders = Physics.OverlapSphere(snapPoints[i].snapPoint.position, snapPointsRange, layerMask);

            // Cleared before the early continue, so a point with nothing in range ends the frame
            // with no target.
            snapPoints[i].ClearInfo();

            if (hitColliders.Length == 0)
            {
                continue;
            }

            foreach (Collider col in hitColliders)
            {
                // Only colliders named "SnapPoint" on the snap layer count; own points on Default
                // fail this test.
                if (col.name == "SnapPoint" && col.gameObject.layer == layerInt)
                {
                    float distance = Vector3.Distance(snapPoints[i].snapPoint.position, col.transform.position);

                    // Keeps the nearest match for this point.
                    if (snapPoints[i].distance > distance)
                    {
                        snapPoints[i].distance = distance;
                        snapPoints[i].closestSnapPoint = col.transform;
                    }
                }
            }
        }

        // j starts at 0 and minDist at the range, so the nearest point with a target wins; if no
        // point has a target, point 0's target is null and nothing moves.
        int j = 0;
        float minDist = snapPointsRange;

        for (int i = 0; i < snapPoints.Count; i++)
        {
            if (snapPoints[i].closestSnapPoint == null)
            {
                continue;
            }

            if(minDist > snapPoints[i].distance)
            {
                minDist = snapPoints[i].distance;
                j = i;
            }
        }

        if (snapPoints[j].closestSnapPoint != null)
        {
            // Shifts the object by the gap between the paired points: own point at (1,0,0) and
            // target at (1.2,0,0) move it 0.2 along x.
            transform.position = transform.position - snapPoints[j].snapPoint.position + snapPoints[j].closestSnapPoint.position;
        }
    }

    public void ActivateSnapping()
    {
        isActive = true;

        for (int i = 0; i < snapPoints.Count; i++)
            snapPoints[i].snapPoint.gameObject.layer = 0; //Default layer, such way collisions detects it
    }

    public void DeActivateSnapping()
    {
        isActive = false;

        // Returning own points to the snap layer lets other active objects snap to them.
        for (int i = 0; i < snapPoints.Count; i++)
            snapPoints[i].snapPoint.gameObject.layer = layerInt;
    }

    void OnEnable()
    {
        if (!this.enabled) return;

        EventManager.StartListening("SnapON", ShowSnapPoints);
        EventManager.StartListening("SnapOFF", HideSnapPoints);
    }

    void OnDisable()
    {
        EventManager.StopListening("SnapON", ShowSnapPoints);
        EventManager.StopListening("SnapOFF", HideSnapPoints);
    }

    public void ShowSnapPoints()
    {
        for (int i = 0; i < snapPoints.Count; i++)
            snapPoints[i].snapPointRenderer.enabled = true;
    }

    public void HideSnapPoints()
    {
        for (int i = 0; i < snapPoints.Count; i++)
            snapPoints[i].snapPointRenderer.enabled = false;
    }
}
