using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelsEditorList : MonoBehaviour
{
	public int levelsCount; // number of levels in list
	public RectTransform elementPrefab; // element prefab to instantiate

	RectTransform content; // content objekt
	
	void Awake()
	{
		// Elements already in Content before this runs are counted, less one, so new elements are
		// laid out after them.
		content = (RectTransform)transform.Find("Viewport/Content");

		levelsCount = content.childCount - 1;

		List<string> levelNames = LevelFileManager.Instance.GetLevelsInDirectory();
		foreach (string level in levelNames)
			AddLevelElement(level);
	}

	// Add new level element at the end of the list
	public void AddLevelElement(string levelName)
	{
		// Instantiate new element and set it up
		Transform newElement = (Transform)Instantiate(elementPrefab, content.localPosition, elementPrefab.rotation);
		newElement.SetParent(content, false);
		newElement.gameObject.SetActive(true);
		
		// Elements sit side by side by index, e.g. index 3 with a 200 wide prefab goes at x = 600.
		newElement.localPosition = new Vector2(levelsCount * elementPrefab.rect.width, newElement.localPosition.y);
		newElement.name = levelName;
		
		// get level number and name
		int number = levelName.IndexOf("-");
		// The level name must contain "-", or IndexOf returns -1 and Substring throws; a name that
		// starts with "-" gives an empty part, which switches to the localized name.
		string levelNumName = levelName.Substring(0, number);
		
		// if custom name fill with it, otherwise try to find it through localzatron down below
		if (!string.IsNullOrEmpty(levelNumName))
			newElement.Find("LevelNameMask/LevelName").GetComponent<Text>().text = levelNumName;
		else
			newElement.Find("LevelNameMask/LevelName").GetComponent<LocalizatronCall>().enabled = true;
		
		// Get it's icon from the name
		string iconName = levelName.Substring(levelName.Length - 5, 1);
		switch (iconName)
		{
			case "D":
				newElement.Find("Desert").GetComponent<Image>().enabled = true;
				break;
			case "A":
				newElement.Find("Arctic").GetComponent<Image>().enabled = true;
				break;
			case "F":
				newElement.Find("Forest").GetComponent<Image>().enabled = true;
				break;
		}
		
		// Add onclick event with name attribute
		newElement.Find("EditButton").GetComponent<Button>().onClick.AddListener(() => EditLevel(levelName.Remove(levelName.Length - 4)));
		
		levelsCount++; // increment levels count at the end
		// Content is one element wider than the level count, which leaves room for one more
		// element at the end.
		content.offsetMax = new Vector2((levelsCount + 1) * elementPrefab.rect.width, content.offsetMax.y); // update content max offset
	}
	
	// Delete level element with given transform
	public void DeleteLevel(Transform t)
	{
		LevelFileManager.Instance.DeleteLevel(t.name);
		Destroy(t.gameObject); // destroy object
		// The elements after it move one place left, so no gap stays and a new element goes after the last.
		for (int i = t.GetSiblingIndex() + 1; i < content.childCount; i++)
			content.GetChild(i).localPosition -= new Vector3(elementPrefab.rect.width, 0f, 0f);

		// The width is set before the count goes down, so it uses the old count, one less than the
		// count plus one used in AddLevelElement.
		content.offsetMax = new Vector2(levelsCount * elementPrefab.rect.width, content.offsetMax.y); // update content max offset
		levelsCount--; // decrement count
	}

	public void EditLevel(string levelName)
	{
		Menu.Instance.LoadLevel("Editor", false, levelName, "default");
	}
}
