using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// The level of the Game and Editor scenes. Awake loads the level SceneToScene names, builds its
/// pieces from the PrefabsHolder prefabs under the child "LevelObjects" and places the bikes and
/// the finish; the editor's changes are written back into the level data to save or share it.
/// </summary>
public class Level : MonoBehaviour {

	public enum LevelLocation {
		Desert,
		Arctic,
		Forest
	}

	public enum ObjectType {
		Standard,
		Breakable,
		TimeBreakable,
		Elastic
	}

	public enum ObjectiveType {
		ReachFinish,
		BeatTime,
		CollectStars,
		FinishSafely
	}

	[Serializable]
	public class Objective {
		public ObjectiveType objectiveType;
		public bool isDone;
		// Seconds for BeatTime, the number of stars for CollectStars.
		public float timeToBeat;
	}

	/// <summary>
	/// A local pose (under LevelObjects, or under the object's own parent for bikes and finish).
	/// </summary>
	[Serializable]
	public class SavedPose {
		public float posX, posY, posZ;
		public float rotX, rotY, rotZ, rotW = 1f;

		public void Set(Vector3 position, Quaternion rotation) {
			posX = position.x;
			posY = position.y;
			posZ = position.z;
			rotX = rotation.x;
			rotY = rotation.y;
			rotZ = rotation.z;
			rotW = rotation.w;
		}

		public Vector3 GetPosition() {
			return new Vector3(posX, posY, posZ);
		}

		public Quaternion GetRotation() {
			return new Quaternion(rotX, rotY, rotZ, rotW);
		}
	}

	[Serializable]
	public class LevelObject : SavedPose {
		// Name of the PrefabsHolder prefab; the built piece gets the same name.
		public string prefabName;
		public bool gravity;
		public ObjectType type;
		public float yRotation;
	}

	[Serializable]
	public class LevelClass {
		// The file name: "<shown name>-<yyyyMMddhhmmsstt><location code>".
		public string name;
		public LevelLocation levelLocation;
		public List<Objective> objectives = new List<Objective>();
		public List<LevelObject> levelObjects = new List<LevelObject>();
		public SavedPose bikes = new SavedPose();
		public SavedPose finish = new SavedPose();
	}

	public static Level Instance;

	[HideInInspector]
	public LevelClass level;

	// The bikes' parent (it carries the bikes' LevelObjectSettings) and the finish.
	public Transform bikes;
	public Transform finish;

	public Text[] objectivesText;

	[HideInInspector]
	public List<GameObject> levelGameObjects = new List<GameObject>();

	Transform levelObjects;
	PrefabsHolder prefabsHolder;

	// A duplicate appears this far along the track from its original.
	const float duplicateShift = 1f;

	void Awake () {
		Instance = this;
		levelObjects = transform.Find("LevelObjects");
		prefabsHolder = FindObjectOfType<PrefabsHolder>();

		// A scene opened without a level chosen gets the default one.
		if (SceneToScene.loadFromResources || string.IsNullOrEmpty(SceneToScene.fileNameToLoad))
			LevelFileManager.Instance.LoadResourcesLevel(string.IsNullOrEmpty(SceneToScene.fileNameToLoad) ? "Levels/Def/default" : SceneToScene.fileNameToLoad);
		else
			LevelFileManager.Instance.LoadLevel(SceneToScene.fileNameToLoad);

		BuildLevel();

		// LevelEditor.Start shows the name from its name field.
		LevelEditor editor = FindObjectOfType<LevelEditor>();
		if (editor != null)
			editor.editorIField.text = GetShownName();
	}

	void OnEnable () {
		if (!enabled)
			return;

		EventManager.StartListening("RebuildLevel", RebuildLevel);
	}

	void OnDisable () {
		EventManager.StopListening("RebuildLevel", RebuildLevel);
	}

	void BuildLevel () {
		foreach (LevelObject saved in level.levelObjects) {
			Transform prefab = GetPrefab(saved.prefabName);
			if (prefab == null)
				continue;

			Transform piece = Instantiate(prefab, levelObjects);
			piece.name = saved.prefabName;
			levelGameObjects.Add(piece.gameObject);
			Place(piece, saved);

			LevelObjectSettings settings = piece.GetComponent<LevelObjectSettings>();
			if (settings != null) {
				settings.gravity = saved.gravity;
				settings.type = saved.type;
				settings.SetYRotation(saved.yRotation);
				ShowType(settings);
			}
		}

		Place(bikes, level.bikes);
		Place(finish, level.finish);
	}

	Transform GetPrefab (string prefabName) {
		foreach (PrefabsHolder.PrefabCategory category in prefabsHolder.prefabCategories) {
			foreach (PrefabsHolder.Prefab prefab in category.prefabs) {
				if (prefab.name == prefabName)
					return prefab.prefab;
			}
		}

		Debug.LogError("Level: there's no prefab named " + prefabName);
		return null;
	}

	void Place (Transform t, SavedPose pose) {
		t.localPosition = pose.GetPosition();
		t.localRotation = pose.GetRotation();

		LevelObjectSettings settings = t.GetComponent<LevelObjectSettings>();
		if (settings != null)
			settings.SetPosionAndRotation(t.localPosition, t.localRotation);
	}

	/// <summary>
	/// Sets a breakable piece's mode and shows its type's material, keeping the plain one as the
	/// start material. A Standard piece keeps breakOnTime set, as LevelObjectSettings.SwitchType
	/// expects when it steps on to Breakable.
	/// </summary>
	void ShowType (LevelObjectSettings settings) {
		Breakable breakable = settings.GetComponent<Breakable>();
		if (breakable == null)
			return;

		breakable.enabled = false;
		Material typeMaterial = breakable.SetBreakableType(settings.type != ObjectType.Breakable);
		if (settings.type == ObjectType.Breakable || settings.type == ObjectType.TimeBreakable) {
			settings.startMaterial = settings.rend.sharedMaterial;
			settings.rend.sharedMaterial = typeMaterial;
		}
	}

	/// <summary>
	/// Brings back the pieces that hid themselves during a run (broken ones, picked boosts), then
	/// has every piece go back to its saved pose.
	/// </summary>
	void RebuildLevel () {
		foreach (GameObject piece in levelGameObjects) {
			if (piece == null)
				continue;

			piece.SetActive(true);
			foreach (Breakable breakable in piece.GetComponentsInChildren<Breakable>(true))
				breakable.gameObject.SetActive(true);
			foreach (Boost boost in piece.GetComponentsInChildren<Boost>(true))
				boost.gameObject.SetActive(true);
		}

		EventManager.TriggerEvent("ResetObjects");
	}

	public string GetShownName () {
		int dash = level.name.LastIndexOf("-");
		return dash < 0 ? level.name : level.name.Substring(0, dash);
	}

	public void SetLevelName (string shownName) {
		RenameLevel(shownName + level.name.Substring(level.name.LastIndexOf("-")));
	}

	public void SetLevelLocation (LevelLocation location) {
		level.levelLocation = location;
		RenameLevel(level.name.Remove(level.name.Length - 1) + LevelFileManager.Instance.GetLevelLocationCode(level));
	}

	void RenameLevel (string newName) {
		if (newName == level.name)
			return;

		LevelFileManager.Instance.ChangeLevelName(level.name, newName);
		level.name = newName;
	}

	public void SaveLevelToFile () {
		StoreLevel();
		LevelFileManager.Instance.SaveLevel(level);
	}

	public void UploadLevel () {
		StoreLevel();
		LevelFileManager.Instance.UploadLevel(GetShownName());
	}

	/// <summary>
	/// Writes the saved poses and settings of the pieces, bikes and finish into level.
	/// </summary>
	void StoreLevel () {
		level.levelObjects = new List<LevelObject>();
		foreach (GameObject piece in levelGameObjects) {
			if (piece == null)
				continue;

			LevelObject saved = new LevelObject();
			saved.prefabName = piece.name;

			LevelObjectSettings settings = piece.GetComponent<LevelObjectSettings>();
			if (settings != null) {
				saved.Set(settings.startLocalPosition, settings.startLocalRotation);
				saved.gravity = settings.gravity;
				saved.type = settings.type;
				saved.yRotation = settings.rotationY;
			} else {
				saved.Set(piece.transform.localPosition, piece.transform.localRotation);
			}
			level.levelObjects.Add(saved);
		}

		level.bikes = GetSavedPose(bikes);
		level.finish = GetSavedPose(finish);
	}

	SavedPose GetSavedPose (Transform t) {
		SavedPose pose = new SavedPose();
		LevelObjectSettings settings = t.GetComponent<LevelObjectSettings>();
		if (settings != null)
			pose.Set(settings.startLocalPosition, settings.startLocalRotation);
		else
			pose.Set(t.localPosition, t.localRotation);
		return pose;
	}

	/// <summary>
	/// Replaces the level with Levels/Def/default, keeping its file name.
	/// </summary>
	public void ResetLevel () {
		string fileName = level.name;

		foreach (GameObject piece in levelGameObjects) {
			if (piece == null)
				continue;

			piece.SetActive(false);
			Destroy(piece);
		}
		levelGameObjects.Clear();

		LevelFileManager.Instance.LoadResourcesLevel();
		level.name = fileName;
		BuildLevel();

		LevelEditor.Instance.UpdateMinimap();
	}

	public void DeleteObject (GameObject obj) {
		levelGameObjects.Remove(obj);
		Destroy(obj);

		LevelEditor.Instance.UpdateMinimap();
	}

	public void DuplicateObject (Transform obj) {
		Transform copy = Instantiate(obj, obj.position + Vector3.forward * duplicateShift, obj.rotation, levelObjects);

		LevelObjectSettings settings = copy.GetComponent<LevelObjectSettings>();
		if (settings != null) {
			// The original may be wearing the editor's highlight material.
			if (LevelEditor.Instance.selectedObject == obj)
				settings.rend.sharedMaterial = LevelEditor.Instance.selectedObjectMaterial;
			if (settings.CheckSnap())
				settings.DisableSnap();
		}

		AddCreatedObject(copy, obj.name);
	}

	/// <summary>
	/// A tap on an element of the editor's add panel; the element is named after its prefab. The
	/// new piece appears on the track (x = 0) in the middle of the view.
	/// </summary>
	public void CreateObject (GameObject element) {
		Transform prefab = GetPrefab(element.name);
		if (prefab == null)
			return;

		Transform cam = Camera.main.transform;
		Transform piece = Instantiate(prefab, new Vector3(0f, cam.position.y, cam.position.z), prefab.rotation, levelObjects);

		LevelObjectSettings settings = piece.GetComponent<LevelObjectSettings>();
		if (settings != null)
			ShowType(settings);

		AddCreatedObject(piece, element.name);
	}

	void AddCreatedObject (Transform piece, string prefabName) {
		piece.name = prefabName;
		levelGameObjects.Add(piece.gameObject);

		// The editor may lift the piece above the ground; the pose it ends with is the saved one.
		LevelEditor.Instance.SelectCreatedObject(piece);
		LevelObjectSettings settings = piece.GetComponent<LevelObjectSettings>();
		if (settings != null)
			settings.SetPosionAndRotation(piece.localPosition, piece.localRotation);

		LevelEditor.Instance.UpdateMinimap();
	}
}
