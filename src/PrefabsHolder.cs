/*
 * A serialized list of prefab categories. Each entry holds a name, a prefab, a preview transform
 * and optional description text, which ObjectsRTs reads from the main camera to build its palette.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrefabsHolder : MonoBehaviour {

	[System.Serializable]
	public class PrefabCategory
	{
		public string type;
		
		public List<Prefab> prefabs;
    }

    [System.Serializable]
    public class Prefab
    {
        public string name;
        public Transform prefab;
        public Transform prefabPreview;
        public string descriptionText;
    }

    public List<PrefabCategory> prefabCategories;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
