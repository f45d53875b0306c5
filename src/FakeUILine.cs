using UnityEngine;
using UnityEngine.UI;

// Used to create a fake UI line with UI point icons.
[RequireComponent (typeof(Image))]
[ExecuteInEditMode]
public class FakeUILine : MonoBehaviour
{
	public Vector2 startPos; // start position
	public Vector2 endPos; // end position
	public float width; // width of rectangle
	public bool stretchUV; // should we stretch the texture's uv?
	public Material mat; // material

	public RectTransform startIcon; // icon to mark start position
	public RectTransform middleIcon; // icon to mark middle position
	public RectTransform endIcon; // icon to mark end position

	RectTransform rectT; // rect transform component
	RectTransform refferenceRect; // refference rect component
	bool ConstantPixelOrScaleWithScreen; // false if ScaleWithScreenSize, true if constant pixel size
	
	void Start()
	{
		mat = GetComponent<Image>().material; // obtain material
		rectT = GetComponent<RectTransform>(); // obtain rect transform

		refferenceRect = transform.parent.GetComponent<RectTransform>(); // get reffence rect from parent of this script
		rectT.pivot = new Vector2(0, 0.5f); // set pivot at start middle left
		
		// See if canvas should have static or variavle pix, to distinct difference in position
		if (transform.root.GetComponent<CanvasScaler>().uiScaleMode == CanvasScaler.ScaleMode.ConstantPixelSize)
			ConstantPixelOrScaleWithScreen = true;
		else if (transform.root.GetComponent<CanvasScaler>().uiScaleMode == CanvasScaler.ScaleMode.ScaleWithScreenSize)
			ConstantPixelOrScaleWithScreen = false;
	}
	
	// Called for any other mode than constant pix
	void ScaleWithScreenSizeMode()
	{
		// Runs every frame from Update, so the line and its icons follow any change to startPos,
		// endPos or width while the game runs and in the editor.
		Vector2 dir = endPos - startPos; // obtain difference
		
		// obtain screen size difference
		Vector2 screenScale = new Vector2(refferenceRect.sizeDelta.x / Screen.width, refferenceRect.sizeDelta.x / Screen.height);
		
		// The length is scaled from screen pixels into reference units, e.g. 200 px on a 1000 px
		// screen with an 800 wide reference gives 160.
		rectT.sizeDelta = new Vector2(dir.magnitude * screenScale.x, width); // set width and height to match distance between pointss		
		
		// The pivot was set to the middle left in Start, so placing the pivot at startPos puts the
		// line's left end there.
		rectT.position = startPos; // set rect position to starting as pivot is in middle left
		
		// rotate line
		float angle = Mathf.Atan2(dir.y, dir.x) * 180 / Mathf.PI;
		rectT.rotation = Quaternion.Euler(0, 0, angle);
		
		// Valid icon and set position
		if (startIcon)
			startIcon.position = startPos;
		if (middleIcon)
		{
			Vector2 middlePos = (dir / 2) + startPos;
			middleIcon.position = middlePos;
		}
		if (endIcon)
			endIcon.position = endPos;
		
		// if statretched, set mat's main texture to streched accordingly
		if (stretchUV)
			mat.mainTextureScale = new Vector2(dir.magnitude / 20, 1);
	}
	
	// Called for constant pix mode case
	void ConstantPixelSizeMode()
	{
		Vector2 dir = endPos - startPos; // obtain difference
		
		rectT.sizeDelta = new Vector2(dir.magnitude, width); // set width and height to match distance between pointss
		
		rectT.position = startPos; // set rect position to starting as pivot is in middle left
		
		// rotate line
		float angle = Mathf.Atan2(dir.y, dir.x) * 180 / Mathf.PI;
		rectT.rotation = Quaternion.Euler(0, 0, angle);
		
		// Valid icon and set position
		if (startIcon)
			startIcon.localPosition = new Vector2(-Screen.width / 2 + startPos.x, -Screen.height / 2 + startPos.y);
		if (middleIcon)
		{
			Vector2 middlePos = (dir / 2) + startPos;
			middleIcon.localPosition = new Vector2(-Screen.width / 2 + middlePos.x, -Screen.height / 2 + middlePos.y);
		}
		if (endIcon)
			endIcon.localPosition = new Vector2(-Screen.width / 2 + endPos.x, -Screen.height / 2 + endPos.y);
		
		// if statretched, set mat's main texture to streched accordingly
		if (stretchUV)
			mat.mainTextureScale = new Vector2(dir.magnitude / 20, 1);
	}
	
	void Update()
	{
		// The mode is read once in Start, so changing the canvas scaler's mode later has no effect
		// until Start runs again.
		if (ConstantPixelOrScaleWithScreen == true) // if constant pix mode
			ConstantPixelSizeMode(); // update this canvas UI
		else
			ScaleWithScreenSizeMode();
	}
}
