/*
 * Drives the main menu scene. Each screen method plays a menu animator state and records
 * menuState, so that Back and the Escape key can step to the parent screen. Level choices go
 * through LoadLevel, which stores the load parameters on SceneToScene, plays a slow-motion ramp
 * and then loads the scene. The bike and helmet customization page keeps unlock and current-item
 * flags in PlayerPrefs keys built from item indexes, and swaps items by tweening the shader float
 * "_Mod". matPropertyCoroutine works as a busy flag shared by the customization handlers. Awake
 * must seed PlayerPrefs before Start reads the saved indexes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;

public class Menu : MonoBehaviour {
	
	/// <summary>
	/// Assigned at the top of Start, before its first yield, so it does not yet point at this
	/// instance while Awake methods run.
	/// </summary>
	public static Menu Instance;

	public List<LevelsList> levelLists = new List<LevelsList>();
	public UserLevelsList userLevelsList;
	public LevelsEditorList levelsEditorList;
	/// <summary>
	/// Holds the level element picked by DeleteLevel until the player answers the confirmation;
	/// DeleteYes consumes it and DeleteNo leaves it as is.
	/// </summary>
	private Transform levelElementDelete;

	public Animator camAnimator;
	public Animator logoAnimator;
	public Animator menuAnimator;

	public Button nextItemButton;
	public Button prevItemButton;
	public Image BikeUnderline;
	public Image CharUnderline;
	public RectTransform selectButton;
	public Text itemCounterText;
	
	/// <summary>
	/// Current screen. Back switches on it to choose the parent screen. Editor, UserCreated, Easy,
	/// Medium and Hard also copy it to SceneToScene so that Start can restore it after another
	/// scene returns here.
	/// </summary>
	public MenuState menuState;

	public GameObject selectStarImage;
	public GameObject selectCost;
	public Text selectCostText;
	public GameObject selectText;
	public GameObject selectedText;

	/// <summary>
	/// Selects the page the Prev, Next and Select handlers act on: the index, item list, material
	/// and PlayerPrefs key prefix they use.
	/// </summary>
	public CustomizationState customizationState;
	public Transform currentBike;
	/// <summary>
	/// Index into bikes and also into the IKPositions pose arrays, so those arrays need at least as
	/// many entries as bikes.
	/// </summary>
	public int bikeIndex;
	public Material bikeMaterial;
	public Transform currentHelmet;
	public int helmetIndex;
	public Material helmetMaterial;
	public Material charMaterial;
	/// <summary>
	/// Busy flag. While it is non-null, Customization, PrevItem, NextItem and the Customize branch
	/// of Back do nothing. MaterialPropertyTo sets it back to null when it finishes with
	/// clearOnFinish true.
	/// </summary>
	public Coroutine matPropertyCoroutine;
	public List<Item> bikes = new List<Item>();
	public List<Item> helmets = new List<Item>();
	/// <summary>
	/// Length in seconds of each half of an item swap (fade out, then fade in), so one swap takes
	/// about twice this: 0.4 s at the default.
	/// </summary>
	public float switchTime = 0.2f;

	/// <summary>
	/// Song start positions: index 0 on a fresh entry to the menu and index 1 on a return from
	/// another scene, so at least two entries are needed.
	/// </summary>
	public float[] songTimes;

	public IKPositions ikPositions;

	//Fade
	public float fadeTime = 1;

	/// <summary>
	/// Back maps each state to its parent: Exit, Play, Editor and Settings go to Home; About goes
	/// to Settings; Customize, Levels and UserCreated go to Play; Easy, Medium and Hard go to
	/// Levels; Home goes to Exit.
	/// </summary>
	public enum MenuState {
		Home,
		Exit,
		Play,
		Editor,
		Settings,
		About,
		Customize,
		Levels,
		UserCreated,
		Easy,
		Medium,
		Hard
	}

	public enum CustomizationState {
		Bike,
		Helmet
	}

	/// <summary>
	/// An itemCost of 0 makes the item unlocked from the first run; see SetUpItems.
	/// </summary>
	[System.Serializable]
	public class Item {
		public Transform item;
		public int itemCost;
	}

	/// <summary>
	/// Limb target positions for the rider, with one pose per bike index, so the hands and feet
	/// match the bike on display.
	/// </summary>
	[System.Serializable]
	public class IKPositions {
		public Transform Hand_L;
		public Transform Hand_R;
		public Transform Foot_L;
		public Transform Foot_R;
		public Vector3[] Hand_L_Pos = new Vector3[3];
		public Vector3[] Hand_R_Pos = new Vector3[3];
		public Vector3[] Foot_L_Pos = new Vector3[3];
		public Vector3[] Foot_R_Pos = new Vector3[3];

		/// <summary>
		/// pos must be a valid index in all four arrays, or an IndexOutOfRangeException is thrown
		/// before all four limbs are moved.
		/// </summary>
		public void SetPos(int pos) {
			Hand_L.localPosition = Hand_L_Pos[pos];
			Hand_R.localPosition = Hand_R_Pos[pos];
			Foot_L.localPosition = Foot_L_Pos[pos];
			Foot_R.localPosition = Foot_R_Pos[pos];
		}
	}

	/// <summary>
	/// Runs before Start, so the level lists are set up and the PlayerPrefs defaults exist before
	/// Start reads CurrentBike and CurrentHelmet.
	/// </summary>
	void Awake() {
		foreach (LevelsList levelList in levelLists) {
			levelList.SetUp();
		}
		
		SetUpItems();
	}

	/// <summary>
	/// Writes only keys that are missing, so earlier purchases survive. For example, bike costs [0,
	/// 50] on a first run give Bike0Lock = 1 and Bike1Lock = 0. After ResetYes calls DeleteAll,
	/// every key is missing again and all defaults come back, with index 0 as the current item.
	/// </summary>
	void SetUpItems() {
		//Bikes
		for (int i = 0; i < bikes.Count; i++) {
			if (!PlayerPrefs.HasKey("Bike" + i + "Lock")) {
				if (bikes[i].itemCost == 0) {
					PlayerPrefs.SetInt("Bike" + i + "Lock", 1);
				} else {
					PlayerPrefs.SetInt("Bike" + i + "Lock", 0);
				}
			}
		}
		//Helmets
		for (int i = 0; i < helmets.Count; i++) {
			if (!PlayerPrefs.HasKey("Helmet" + i + "Lock")) {
				if (helmets[i].itemCost == 0) {
					PlayerPrefs.SetInt("Helmet" + i + "Lock", 1);
				} else {
					PlayerPrefs.SetInt("Helmet" + i + "Lock", 0);
				}
			}
		}
		//Current
		if (!PlayerPrefs.HasKey("CurrentBike")) {
			PlayerPrefs.SetInt("CurrentBike", 0);
		}
		if (!PlayerPrefs.HasKey("CurrentHelmet")) {
			PlayerPrefs.SetInt("CurrentHelmet", 0);
		}
	}

	/// <summary>
	/// Coroutine with two paths. An empty lastMenuAnimationName means a fresh entry: it plays the
	/// intro with lowpass music, waits 2 s, delays the logo, waits 3 s more, then starts the
	/// camera. Otherwise it is a return from another scene: it skips the logo and jumps the menu
	/// animator straight to the saved screen.
	/// </summary>
	IEnumerator Start () {
		Instance = this;
		//Bike Setup
		bikeIndex = PlayerPrefs.GetInt("CurrentBike");
		currentBike = bikes[bikeIndex].item;
		currentBike.gameObject.SetActive(true);
		ikPositions.SetPos(bikeIndex);
		//Helmet Setup
		helmetIndex = PlayerPrefs.GetInt("CurrentHelmet");
		currentHelmet =  helmets[helmetIndex].item;
		currentHelmet.gameObject.SetActive(true);

		// 0 is the value every swap fade returns to, so all three materials start at that resting
		// value whatever an earlier run left on them.
		helmetMaterial.SetFloat("_Mod", 0);
		charMaterial.SetFloat("_Mod", 0);
		bikeMaterial.SetFloat("_Mod", 0);
		
		// Keeps the camera still during the intro. HardwareButtons also checks this flag, so
		// Escape is ignored until the camera animator is enabled.
		camAnimator.enabled = false;
		if (string.IsNullOrEmpty(SceneToScene.lastMenuAnimationName)) {
			SoundManager.Instance.ChangeSnapshot("MusicLowpass", 0);
			SoundManager.Instance.SetSongTime(songTimes[0]);
			yield return new WaitForSeconds(2);
			logoAnimator.SendMessage("SetDelay", 1.5f);
			yield return new WaitForSeconds(3);
			camAnimator.enabled = true;
			SoundManager.Instance.ChangeSnapshot("Default", 5);
		} else {

			logoAnimator.Play("LogoOff");
			camAnimator.enabled = true;
			camAnimator.Play("MenuCamera Idle");
			SoundManager.Instance.ChangeSnapshot("Default", 1);
			SoundManager.Instance.SetSongTime(songTimes[1]);
			menuAnimator.Play(SceneToScene.lastMenuAnimationName);
			menuState = SceneToScene.menuState;
			// Entering the UserCreated screen hid the star counter and switched to the second
			// lowpass snapshot, so a return there repeats that state instead of showing the stars.
			if (SceneToScene.lastMenuAnimationName != "MainMenu UserCreated F")
			{
				StarsScore.Instance.AnimateShow();
			} else {
				SoundManager.Instance.ChangeSnapshot("MusicLowpass2", 1);
			}
		}
	}
	
	/// <summary>
	/// The load parameters go into SceneToScene static fields, which outlive the scene change.
	/// fileName and levelName fall back to "default" when not given.
	/// </summary>
	public void LoadLevel(string sceneName, bool resourcesLoad, string fileName = "default", string levelName = "default") {
		SoundManager.Instance.PlaySfx("UI Click");
		SceneToScene.fileNameToLoad = fileName;
		SceneToScene.levelName = levelName;
		SceneToScene.loadFromResources = resourcesLoad;
		menuAnimator.enabled = true;
		menuAnimator.Play("MainMenu Loading");
		StarsScore.Instance.AnimateHide();
		SoundManager.Instance.ChangeSnapshot("SoundOff", 1);
		// The clip info is read in the same frame Play was called, so the length in seconds passed
		// here comes from whatever clip the animator reports at that moment.
		StartCoroutine(Loading(menuAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length, sceneName));
	}

	/// <summary>
	/// Slow-motion ramp. With time 2, timeScale starts at clamp01(1 + 0.05) = 1, reaches 0.55
	/// halfway and nears 0.05 at the end. Time.deltaTime is scaled, so the countdown slows as
	/// timeScale drops, and the real wait is longer than the clip length.
	/// </summary>
	IEnumerator Loading(float time, string sceneName) {
		SetupRT.Instance.BlurOut(2);
		float initialTime = time;
		while (time > 0) {
			Time.timeScale = Mathf.Clamp01(time/initialTime+0.05f);
			time -= Time.deltaTime;
			yield return null;
		}
		// Restored before LoadScene so that the next scene does not start in slow motion.
		Time.timeScale = 1;
		
		SceneManager.LoadScene(sceneName);
	}

	public void ShowMenu() {
		menuAnimator.enabled = true;
		menuAnimator.Play("MainMenu ShowIn");
		StarsScore.Instance.AnimateShow();
	}

	/// <summary>
	/// Alpha is 1 - time / fadeTime as time counts down. With fadeTime 1 and time 1, alpha starts
	/// at 0 and reaches 0.5 after half a second.
	/// </summary>
	IEnumerator FadeIn(Image img, int level, float time) {
		Color colorFade = img.color;
		while(time > 0) {
			colorFade.a = 1 - time / fadeTime;
			img.color = colorFade;
			time -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Alpha follows time / fadeTime down toward 0. The forced 0 after the loop covers the last
	/// frame, which can end with a small leftover alpha.
	/// </summary>
	IEnumerator FadeOut(Image img, float time) {
		Color colorFade = img.color;
		while(time > 0) {
			colorFade.a = time / fadeTime;
			img.color = colorFade;
			time -= Time.deltaTime;
			yield return null;
		}
		colorFade.a = 0;
		img.color = colorFade;
	}
	
	public void Exit() {
		SoundManager.Instance.PlaySfx("UI Click");
		Application.Quit();
	}

	public void Play() {
		menuAnimator.enabled = true;
		menuState = MenuState.Play;
		menuAnimator.Play("MainMenu Play");
		SoundManager.Instance.PlaySfx("UI Click");
	}

	public void Editor() {
		menuAnimator.enabled = true;
		menuState = MenuState.Editor;
		menuAnimator.Play("MainMenu Editor");
		SoundManager.Instance.PlaySfx("UI Click");

		// The "F" state names are the ones Start replays when another scene returns to the menu.
		SceneToScene.lastMenuAnimationName = "MainMenu Editor F";
		SceneToScene.menuState = menuState;
	}

	public void Settings() {
		menuAnimator.enabled = true;
		menuState = MenuState.Settings;
		menuAnimator.Play("MainMenu Settings");
		SoundManager.Instance.PlaySfx("UI Click");
	}

	/// <summary>
	/// Opens the customization page on whichever page customizationState last held. It sets the
	/// arrow buttons and counter, then fades "_Mod" to 0 over 0.5 s. That fade is stored in
	/// matPropertyCoroutine, which blocks further input until it ends. On the helmet page only the
	/// helmet fade holds the flag; the character fade runs alongside it.
	/// </summary>
	public void Customization() {
		if (matPropertyCoroutine == null) {
			menuAnimator.enabled = true;
			menuState = MenuState.Customize;
			menuAnimator.Play("MainMenu Bike");
			SoundManager.Instance.PlaySfx("UI Click");
			StarsScore.Instance.AnimateBike();
			currentBike = bikes[bikeIndex].item;
			currentHelmet =  helmets[helmetIndex].item;

			//Check
			if (customizationState == CustomizationState.Bike) {
				camAnimator.CrossFade("MenuCamera BikeIdle", 0.05f);
				currentBike.parent.gameObject.SetActive(true);

				// Arrows are disabled at the ends of the list. With 3 bikes and bikeIndex 2, next
				// is disabled and the counter reads "3/3".
				if (bikeIndex == 0) {
					prevItemButton.interactable = false;
				} else {
					prevItemButton.interactable = true;
				}

				if (bikeIndex == bikes.Count-1) {
					nextItemButton.interactable = false;
				} else {
					nextItemButton.interactable = true;
				}

				itemCounterText.text = (bikeIndex + 1) + "/" + bikes.Count;

				matPropertyCoroutine = StartCoroutine(MaterialPropertyTo(bikeMaterial, "_Mod", 0.0f, 0.5f, true));

				CheckSelectButton();
				BikeUnderline.enabled = true;
				CharUnderline.enabled = false;
				
			} else if (customizationState == CustomizationState.Helmet) {
				camAnimator.CrossFade("MenuCamera HelmetIdle", 0.05f);
				currentHelmet.parent.gameObject.SetActive(true);

				if (helmetIndex == 0) {
					prevItemButton.interactable = false;
				} else {
					prevItemButton.interactable = true;
				}

				if (helmetIndex == helmets.Count-1) {
					nextItemButton.interactable = false;
				} else {
					nextItemButton.interactable = true;
				}

				itemCounterText.text = (helmetIndex + 1) + "/" + helmets.Count;

				matPropertyCoroutine = StartCoroutine(MaterialPropertyTo(helmetMaterial, "_Mod", 0.0f, 0.5f, true));
				StartCoroutine(MaterialPropertyTo(charMaterial, "_Mod", 0.0f, 0.5f, true));

				CheckSelectButton();
				BikeUnderline.enabled = false;
				CharUnderline.enabled = true;
			}
		}
	}

	/// <summary>
	/// There is no lower-bound check here. Keeping bikeIndex at or above 0 relies on prevItemButton
	/// being non-interactable at index 0.
	/// </summary>
	public void PrevItem() {
		if (matPropertyCoroutine == null) {
			SoundManager.Instance.PlaySfx("UI Click");
			//Check
			if (customizationState == CustomizationState.Bike) {
				//Buttons change state
				bikeIndex--;
				if (bikeIndex == 0) {
					prevItemButton.interactable = false;
				}
				// Moving off the last item re-enables the next arrow, which may have been disabled
				// there.
				if (bikeIndex < bikes.Count-1 && !nextItemButton.interactable) {
					nextItemButton.interactable = true;
				}

				itemCounterText.text = (bikeIndex + 1) + "/" + bikes.Count;

				CheckSelectButton();
				// The index is passed by value, so the swap shows the item chosen at click time
				// even though the swap happens after the fade-out wait.
				matPropertyCoroutine = StartCoroutine(SwitchItem(bikeIndex));
			}
			else if (customizationState == CustomizationState.Helmet) {
				helmetIndex--;
				if (helmetIndex == 0) {
					prevItemButton.interactable = false;
				}
				if (helmetIndex < helmets.Count-1 && !nextItemButton.interactable) {
					nextItemButton.interactable = true;
				}

				itemCounterText.text = (helmetIndex + 1) + "/" + helmets.Count;

				CheckSelectButton();
				matPropertyCoroutine = StartCoroutine(SwitchItem(helmetIndex));
			}
		}
	}

	/// <summary>
	/// Mirror of PrevItem. The upper bound relies on nextItemButton being non-interactable at the
	/// last index.
	/// </summary>
	public void NextItem() {
		if (matPropertyCoroutine == null) {
			SoundManager.Instance.PlaySfx("UI Click");
			//Check
			if (customizationState == CustomizationState.Bike) {
				//Buttons change state
				bikeIndex++;
				if (bikeIndex == bikes.Count-1) {
					nextItemButton.interactable = false;
				}
				if (bikeIndex > 0 && !prevItemButton.interactable) {
					prevItemButton.interactable = true;
				}

				itemCounterText.text = (bikeIndex + 1) + "/" + bikes.Count;
				
				CheckSelectButton();
				matPropertyCoroutine = StartCoroutine(SwitchItem(bikeIndex));
			}
			else if (customizationState == CustomizationState.Helmet) {
				helmetIndex++;
				if (helmetIndex == helmets.Count-1) {
					nextItemButton.interactable = false;
				}
				if (helmetIndex > 0 && !prevItemButton.interactable) {
					prevItemButton.interactable = true;
				}

				itemCounterText.text = (helmetIndex + 1) + "/" + helmets.Count;
				
				CheckSelectButton();
				matPropertyCoroutine = StartCoroutine(SwitchItem(helmetIndex));
			}
		}
	}

	/// <summary>
	/// There are three outcomes. An unlocked item simply becomes current. A locked item is bought
	/// if DecreaseStars returns true, then unlocked and made current. Otherwise the can't-buy
	/// feedback plays and nothing is saved.
	/// </summary>
	public void ItemSelect() {
		//Check
		if (customizationState == CustomizationState.Bike) {
			if (PlayerPrefs.GetInt("Bike" + bikeIndex + "Lock") == 1) {
				selectText.SetActive(false);
				selectedText.SetActive(true);
				PlayerPrefs.SetInt("CurrentBike", bikeIndex);
				SoundManager.Instance.PlaySfx("UI Click");
			} else if (StarsScore.Instance.DecreaseStars(bikes[bikeIndex].itemCost)){
				PlayerPrefs.SetInt("Bike" + bikeIndex + "Lock", 1);
				PlayerPrefs.SetInt("CurrentBike", bikeIndex);
				selectStarImage.SetActive(false);
				selectCost.SetActive(false);
				selectText.SetActive(false);
				selectedText.SetActive(true);
				SoundManager.Instance.PlaySfx("BuyBike");
			} else {
				StarsScore.Instance.AnimateCantUpdate();
				SoundManager.Instance.PlaySfx("UI CantPurchase");
			}
		}
		else if (customizationState == CustomizationState.Helmet) {
			if (PlayerPrefs.GetInt("Helmet" + helmetIndex + "Lock") == 1) {
				selectText.SetActive(false);
				selectedText.SetActive(true);
				PlayerPrefs.SetInt("CurrentHelmet", helmetIndex);
				SoundManager.Instance.PlaySfx("UI Click");
			} else if (StarsScore.Instance.DecreaseStars(helmets[helmetIndex].itemCost)){
				PlayerPrefs.SetInt("Helmet" + helmetIndex + "Lock", 1);
				PlayerPrefs.SetInt("CurrentHelmet", helmetIndex);
				selectStarImage.SetActive(false);
				selectCost.SetActive(false);
				selectText.SetActive(false);
				selectedText.SetActive(true);
				SoundManager.Instance.PlaySfx("UI Purchase");
			} else {
				StarsScore.Instance.AnimateCantUpdate();
				SoundManager.Instance.PlaySfx("UI CantPurchase");
			}
		}
	}

	/// <summary>
	/// Flips customizationState through SwitchItem's state path, which also refreshes the arrows,
	/// counter and underlines for the page being entered.
	/// </summary>
	public void CustomizationStateSwitch() {
		SoundManager.Instance.PlaySfx("UI Click");
		// Passing state true switches between the bike and helmet pages without a material fade;
		// the index argument is unused on that path. That path never yields, so StartCoroutine
		// returns null and matPropertyCoroutine takes no lock.
		matPropertyCoroutine = StartCoroutine(SwitchItem(helmetIndex, true));
	}

	/// <summary>
	/// With state false it swaps the item on the current page. It fades "_Mod" to 1 with
	/// clearOnFinish false, so the busy flag stays set, waits switchTime, swaps the active object,
	/// then fades back to 0, and that second fade clears the flag. With state true it switches
	/// pages instead. The page branch is chosen before the first yield, so callers can change
	/// customizationState right after starting it.
	/// </summary>
	IEnumerator SwitchItem(int index, bool state = false) {
		if (customizationState == CustomizationState.Bike) {
			if (!state) {
				StartCoroutine(MaterialPropertyTo(bikeMaterial, "_Mod", 1.0f, switchTime, false));
				yield return new WaitForSeconds(switchTime);
				//Change Anims
				ikPositions.SetPos(index);
				currentBike.gameObject.SetActive(false);
				currentBike = bikes[index].item;
				currentBike.gameObject.SetActive(true);
				StartCoroutine(MaterialPropertyTo(bikeMaterial, "_Mod", 0.0f, switchTime));
			} else {
				// Passing the current normalizedTime keeps the camera idle loop at the same phase
				// across the crossfade.
				camAnimator.CrossFade("MenuCamera HelmetIdle", 0.05f, 0, camAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
				customizationState = CustomizationState.Helmet;

				//Check Buttons
				if (helmetIndex == helmets.Count-1 && nextItemButton.interactable) {
					nextItemButton.interactable = false;
				} else if (helmetIndex < helmets.Count-1 && !nextItemButton.interactable) {
					nextItemButton.interactable = true;
				}

				if (helmetIndex == 0 && prevItemButton.interactable) {
					prevItemButton.interactable = false;
				} else if (helmetIndex > 0 && !prevItemButton.interactable) {
					prevItemButton.interactable = true;
				}

				//UI
				itemCounterText.text = (helmetIndex + 1) + "/" + helmets.Count;
				CheckSelectButton();
				BikeUnderline.enabled = false;
				CharUnderline.enabled = true;
			}
			
		} else if (customizationState == CustomizationState.Helmet) {
			if (!state) {
				StartCoroutine(MaterialPropertyTo(helmetMaterial, "_Mod", 1.0f, switchTime, false));
				yield return new WaitForSeconds(switchTime);
				//Change Anims
				currentHelmet.gameObject.SetActive(false);
				currentHelmet = helmets[index].item;
				currentHelmet.gameObject.SetActive(true);
				StartCoroutine(MaterialPropertyTo(helmetMaterial, "_Mod", 0.0f, switchTime));
			} else {
				camAnimator.CrossFade("MenuCamera BikeIdle", 0.05f, 0, camAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
				customizationState = CustomizationState.Bike;
				
				//Check Buttons
				if (bikeIndex == bikes.Count-1 && nextItemButton.interactable) {
					nextItemButton.interactable = false;
				} else if (bikeIndex < bikes.Count-1 && !nextItemButton.interactable) {
					nextItemButton.interactable = true;
				}

				if (bikeIndex == 0 && prevItemButton.interactable) {
					prevItemButton.interactable = false;
				} else if (bikeIndex > 0 && !prevItemButton.interactable) {
					prevItemButton.interactable = true;
				}

				//UI
				itemCounterText.text = (bikeIndex + 1) + "/" + bikes.Count;
				CheckSelectButton();
				BikeUnderline.enabled = true;
				CharUnderline.enabled = false;
			}
		}
	}

	/// <summary>
	/// Lerps from the value read at start toward desValue with t = 1 - timer / time. With time 0.2,
	/// t is 0.5 after 0.1 s. On the last frame timer can go negative, but Mathf.Lerp clamps t to 1,
	/// so the value lands exactly on desValue. With time 0 the loop is skipped and the value is not
	/// changed.
	/// </summary>
	IEnumerator MaterialPropertyTo(Material mat, string propertyName, float desValue, float time, bool clearOnFinish = true, bool deactivate = false) {
		float timer = time;
		float curValue = mat.GetFloat(propertyName);
		while(timer > 0) {
			timer -= Time.deltaTime;
			mat.SetFloat(propertyName, Mathf.Lerp(curValue, desValue, 1 - (timer/time)));
			yield return null;
		}
		// deactivate hides the parent of the current item, chosen by the page active when the
		// tween ends rather than when it started.
		if (deactivate) {
			if (customizationState == CustomizationState.Bike) {
				currentBike.parent.gameObject.SetActive(false);
			} else if (customizationState == CustomizationState.Helmet) {
				currentHelmet.parent.gameObject.SetActive(false);
			}
		}
		if (clearOnFinish) {
			matPropertyCoroutine = null;
		}
	}

	/// <summary>
	/// Two checks run in order. The lock check shows either the cost UI or selectText. The
	/// current-item check then replaces selectText with selectedText. Running them in the other
	/// order would leave both texts visible for the current item.
	/// </summary>
	private void CheckSelectButton() {
		//Check
		if (customizationState == CustomizationState.Bike) {
			//Check if item is unlocked
			if (PlayerPrefs.GetInt("Bike" + bikeIndex + "Lock") == 1) {
				selectStarImage.SetActive(false);
				selectCost.SetActive(false);
				selectText.SetActive(true);
			} else {
				selectStarImage.SetActive(true);
				selectCost.SetActive(true);
				selectText.SetActive(false);
				selectCostText.text = bikes[bikeIndex].itemCost + "";
			}
			//Check if item is current item
			if (PlayerPrefs.GetInt("CurrentBike") == bikeIndex) {
				selectText.SetActive(false);
				selectedText.SetActive(true);
			} else if(selectedText.activeSelf) {
				selectedText.SetActive(false);
			}
		}
		else if (customizationState == CustomizationState.Helmet) {
			//Check if item is unlocked
			if (PlayerPrefs.GetInt("Helmet" + helmetIndex + "Lock") == 1) {
				selectStarImage.SetActive(false);
				selectCost.SetActive(false);
				selectText.SetActive(true);
			} else {
				selectStarImage.SetActive(true);
				selectCost.SetActive(true);
				selectText.SetActive(false);
				selectCostText.text = helmets[helmetIndex].itemCost + "";
			}
			//Check if item is current item
			if (PlayerPrefs.GetInt("CurrentHelmet") == helmetIndex) {
				selectText.SetActive(false);
				selectedText.SetActive(true);
			} else if(selectedText.activeSelf) {
				selectedText.SetActive(false);
			}
		}
	}

	public void Levels() {
		menuAnimator.enabled = true;
		menuState = MenuState.Levels;
		menuAnimator.Play("MainMenu Levels");
		SoundManager.Instance.PlaySfx("UI Click");
	}

	/// <summary>
	/// Hides the star counter and lowers the music. The UserCreated branch of Back undoes both.
	/// </summary>
	public void UserCreated() {
		menuAnimator.enabled = true;
		menuState = MenuState.UserCreated;
		menuAnimator.Play("MainMenu UserCreated");
		SoundManager.Instance.PlaySfx("UI Click");
		SoundManager.Instance.ChangeSnapshot("MusicLowpass2", 0.5f);
		StarsScore.Instance.AnimateHide();

		SceneToScene.lastMenuAnimationName = "MainMenu UserCreated F";
		SceneToScene.menuState = menuState;
	}

	public void Easy() {
		menuAnimator.enabled = true;
		menuState = MenuState.Easy;
		menuAnimator.Play("MainMenu Easy");
		SoundManager.Instance.PlaySfx("UI Click");

		SceneToScene.lastMenuAnimationName = "MainMenu Easy F";
		SceneToScene.menuState = menuState;
	}

	public void Medium() {
		menuAnimator.enabled = true;
		menuState = MenuState.Medium;
		menuAnimator.Play("MainMenu Medium");
		SoundManager.Instance.PlaySfx("UI Click");

		SceneToScene.lastMenuAnimationName = "MainMenu Medium F";
		SceneToScene.menuState = menuState;
	}

	public void Hard() {
		menuAnimator.enabled = true;
		menuState = MenuState.Hard;
		menuAnimator.Play("MainMenu Hard");
		SoundManager.Instance.PlaySfx("UI Click");

		SceneToScene.lastMenuAnimationName = "MainMenu Hard F";
		SceneToScene.menuState = menuState;
	}
 
	/// <summary>
	/// On the customization screen the menu animator also moves to the Bike AddPanel states.
	/// Elsewhere only the stars panel animates. If the panel is in neither the Closed nor the
	/// Opened state, only the click sound plays.
	/// </summary>
	public void AddPanel() {
		if (menuState == MenuState.Customize) {
			if (StarsScore.Instance.addPanelState == StarsScore.PanelState.Closed) {
				StarsScore.Instance.AnimateBikeOpenAddPanel();
				menuAnimator.Play("MainMenu Bike AddPanel");
			} else if (StarsScore.Instance.addPanelState == StarsScore.PanelState.Opened) {
				StarsScore.Instance.AnimateBikeCloseAddPanel();
				menuAnimator.Play("MainMenu Bike AddPanel Back");
			}
		} else {
			if (StarsScore.Instance.addPanelState == StarsScore.PanelState.Closed) {
				StarsScore.Instance.AnimateOpenAddPanel();
			} else if (StarsScore.Instance.addPanelState == StarsScore.PanelState.Opened) {
				StarsScore.Instance.AnimateCloseAddPanel();
			}
		}
		SoundManager.Instance.PlaySfx("UI Click");
	}

	/// <summary>
	/// Toggles the buy button between shown and hidden based on the state StarsScore reports.
	/// </summary>
	public void BuyButton() {
		SoundManager.Instance.PlaySfx("UI Click");
		if (StarsScore.Instance.buyButtonState == StarsScore.PanelState.Closed) {
			StarsScore.Instance.AnimateBuyButtonShow();
		} else if (StarsScore.Instance.buyButtonState == StarsScore.PanelState.Opened) {
			StarsScore.Instance.AnimateBuyButtonHide();
		}
	}

	/// <summary>
	/// Also reached from the Escape key through HardwareButtons.
	/// </summary>
	public void Back() {
		switch(menuState) {
			case MenuState.Home:
				menuAnimator.enabled = true;
				menuState = MenuState.Exit;
				menuAnimator.Play("MainMenu Exit");
				break;
			case MenuState.Exit:
				menuAnimator.enabled = true;
				menuState = MenuState.Home;
				menuAnimator.Play("MainMenu Exit Back");
				break;
			case MenuState.Play:
				menuAnimator.enabled = true;
				menuState = MenuState.Home;
				menuAnimator.Play("MainMenu Play Back");
				break;
			case MenuState.Editor:
				menuAnimator.enabled = true;
				menuState = MenuState.Home;
				menuAnimator.Play("MainMenu Editor Back");
				break;
			case MenuState.Settings:
				menuAnimator.enabled = true;
				menuState = MenuState.Home;
				menuAnimator.Play("MainMenu Settings Back");
				break;
			case MenuState.About:
				menuAnimator.enabled = true;
				menuState = MenuState.Settings;
				menuAnimator.Play("MainMenu About Back");
				break;
			case MenuState.Customize:
				// Leaving customization puts the displayed items back to the saved current ones.
				// customizationState is set to Helmet just long enough for SwitchItem to pick the
				// helmet branch, then to Bike for the bike. If both swaps start,
				// matPropertyCoroutine holds the bike swap. The page afterwards is always Bike.
				// For example, browsing to helmet 3 with helmet 1 saved resets helmetIndex to 1
				// and shows helmet 1.
				if (matPropertyCoroutine == null) {
					menuAnimator.enabled = true;
					camAnimator.CrossFade("MenuCamera Idle", 0.05f);
					menuState = MenuState.Play;
					menuAnimator.Play("MainMenu Bike Back");
					StarsScore.Instance.AnimateBikeBack();
					//Check for updates
					customizationState = CustomizationState.Helmet;
					int a = PlayerPrefs.GetInt("CurrentHelmet");
					if (a != helmetIndex) {
						helmetIndex = a;
						matPropertyCoroutine = StartCoroutine(SwitchItem(helmetIndex));
					}
					customizationState = CustomizationState.Bike;
					int b = PlayerPrefs.GetInt("CurrentBike");
					if (b != bikeIndex) {
						bikeIndex = b;
						matPropertyCoroutine = StartCoroutine(SwitchItem(bikeIndex));
					}
				}
				break;
			case MenuState.Levels:
				menuAnimator.enabled = true;
				menuState = MenuState.Play;
				menuAnimator.Play("MainMenu Levels Back");
				break;
			case MenuState.UserCreated:
				menuAnimator.enabled = true;
				menuState = MenuState.Play;
				menuAnimator.Play("MainMenu UserCreated Back");
				SoundManager.Instance.ChangeSnapshot("Default", 1);
				StarsScore.Instance.AnimateShowSlow();
				break;
			case MenuState.Easy:
				menuAnimator.enabled = true;
				menuState = MenuState.Levels;
				menuAnimator.Play("MainMenu Easy Back");
				break;
			case MenuState.Medium:
				menuAnimator.enabled = true;
				menuState = MenuState.Levels;
				menuAnimator.Play("MainMenu Medium Back");
				break;
			case MenuState.Hard:
				menuAnimator.enabled = true;
				menuState = MenuState.Levels;
				menuAnimator.Play("MainMenu Hard Back");
				break;
			default:
				break;
		}
		// The back sound plays for every state, including when the Customize branch is blocked by
		// the busy flag.
		SoundManager.Instance.PlaySfx("UI Click Back");
	}
	
	/// <summary>
	/// Every screen method re-enables the animator before calling Play, so disabling it here lasts
	/// only until the next screen change.
	/// </summary>
	public void SetMenuAnimator(bool state) {
		menuAnimator.enabled = state;
	}

	/// <summary>
	/// LevelFileManager creates the new level and returns the file name the Editor scene then
	/// opens, loaded from disk rather than Resources.
	/// </summary>
	public void AddLevel() {
		Debug.Log("AddLevel");
		string nameChar = LevelFileManager.Instance.CreateLevel();

		LoadLevel("Editor", false, nameChar);
	}

	/// <summary>
	/// First step of a two-step delete. Nothing is removed until DeleteYes.
	/// </summary>
	public void DeleteLevel(Transform t) {
		Debug.Log("DeleteLevel");
		levelElementDelete = t;
		menuAnimator.enabled = true;
		menuAnimator.Play("MainMenu Editor Delete");
		SoundManager.Instance.PlaySfx("UI Click");
	}

	public void DeleteYes() {
		Debug.Log("DeleteYes");
		levelsEditorList.DeleteLevel(levelElementDelete);
		menuAnimator.enabled = true;
		menuAnimator.Play("MainMenu Editor Delete Back");
		SoundManager.Instance.PlaySfx("UI Click");
	}

	public void DeleteNo() {
		Debug.Log("DeleteNo");
		menuAnimator.enabled = true;
		menuAnimator.Play("MainMenu Editor Delete Back");
		SoundManager.Instance.PlaySfx("UI Click Back");
	}

	public void Reset() {
		menuAnimator.enabled = true;
		menuAnimator.Play("MainMenu Reset");
		SoundManager.Instance.PlaySfx("UI Click");
	}

	/// <summary>
	/// DeleteAll wipes every PlayerPrefs key. Then the stars, level lists and item defaults are
	/// rebuilt, and the same Helmet-then-Bike switch used in Back brings the displayed items back
	/// to index 0. customizationState ends as Bike.
	/// </summary>
	public void ResetYes() {
		Debug.Log("Yes");
		menuAnimator.enabled = true;
		menuAnimator.Play("MainMenu Reset Back");
		PlayerPrefs.DeleteAll();

		//Update Target
		StarsScore.Instance.ResetScore();

		foreach (LevelsList levelList in levelLists) {
			levelList.UpdateAllElements();
		}

		SetUpItems();
		customizationState = CustomizationState.Helmet;
		int a = PlayerPrefs.GetInt("CurrentHelmet");
		if (a != helmetIndex) {
			helmetIndex = a;
			matPropertyCoroutine = StartCoroutine(SwitchItem(helmetIndex));
		}
		customizationState = CustomizationState.Bike;
		int b = PlayerPrefs.GetInt("CurrentBike");
		if (b != bikeIndex) {
			bikeIndex = b;
			matPropertyCoroutine = StartCoroutine(SwitchItem(bikeIndex));
		}
		SoundManager.Instance.PlaySfx("UI Click");
		// Written after DeleteAll, so this key is present again once the reset finishes.
		PlayerPrefs.SetInt("firstStartLOGO", 1);
	}

	public void ResetNo() {
		Debug.Log("No");
		menuAnimator.enabled = true;
		menuAnimator.Play("MainMenu Reset Back");
		SoundManager.Instance.PlaySfx("UI Click Back");
	}

	/// <summary>
	/// Only logs and plays the toggle sound.
	/// </summary>
	public void ToogleHand() {
		Debug.Log("Toggle Right/Left Hand");
		SoundManager.Instance.PlaySfx("UI Click Toggle");
	}

	public void ToogleSFX() {
		Debug.Log("Toggle SFX");
		SoundManager.Instance.ToggleSfxVolume();
		SoundManager.Instance.PlaySfx("UI Click Toggle");
	}

	public void ToogleMusic() {
		Debug.Log("Toggle Music");
		SoundManager.Instance.ToggleMusicVolume();
		SoundManager.Instance.PlaySfx("UI Click Toggle");
	}
	
	public void About() {
		menuAnimator.enabled = true;
		menuState = MenuState.About;
		menuAnimator.Play("MainMenu About");
		SoundManager.Instance.PlaySfx("UI Click");
	}
	
	/// <summary>
	/// The list tabs pass an empty search string; only Search passes typed text.
	/// </summary>
	public void OrderNew() {
		userLevelsList.ChangeList(UserLevelsList.CurrentList.New, string.Empty);
		SoundManager.Instance.PlaySfx("UI Click");
	}

	public void OrderTop() {
		userLevelsList.ChangeList(UserLevelsList.CurrentList.Top, string.Empty);
		SoundManager.Instance.PlaySfx("UI Click");
	}

	public void OrderFavourite() {
		userLevelsList.ChangeList(UserLevelsList.CurrentList.Favourite, string.Empty);
		SoundManager.Instance.PlaySfx("UI Click");
	}

	public void OrderSearch() {
		userLevelsList.ChangeList(UserLevelsList.CurrentList.Search, string.Empty);
		SoundManager.Instance.PlaySfx("UI Click");
	}

	public void Search(InputField inputField) {
		Debug.Log(inputField.text);
		userLevelsList.ChangeList(UserLevelsList.CurrentList.Search, inputField.text);
		SoundManager.Instance.PlaySfx("UI Click");
	}

	/// <summary>
	/// The element's GameObject name holds its list index. int.Parse throws a FormatException if
	/// the name is not a number.
	/// </summary>
	public void DownloadUserLevel(GameObject levelElement) {
		int index = int.Parse(levelElement.name);
		userLevelsList.Download(index);
		SoundManager.Instance.PlaySfx("UI Click");
	}

	public void ShareUserLevel() {
	}

	/// <summary>
	/// Copies the level's ID and vote into SceneToScene before the scene load so the Game scene can
	/// read them.
	/// </summary>
	public void PlayUserLevel(GameObject levelElement) {
		int index = int.Parse(levelElement.name);
		string fileName = userLevelsList.GetLevelFileName(index);
		string levelName = userLevelsList.GetLevelName(index);
		SceneToScene.levelID = userLevelsList.GetLevelID(index);
		SceneToScene.levelVote = userLevelsList.GetLevelVote(index);

		SceneToScene.loadFromResources = false;
		LoadLevel("Game", false, fileName, levelName);
	}

	public void GetLevel() {
		StarsScore.Instance.AnimateUpdate();
		SoundManager.Instance.PlaySfx("UI Purchase");
	}

	public void CantGetLevel() {
		StarsScore.Instance.AnimateCantUpdate();
		SoundManager.Instance.PlaySfx("UI CantPurchase");
	}

	/// <summary>
	/// Shows a rewarded ad through AdsController.
	/// </summary>
	public void FreeStarsRewardedVideo() {
		AdsController.Instance.ShowRewardedAd();
	}

	void Update() {
		HardwareButtons();
	}

	/// <summary>
	/// Escape is also what the Android back button reports, so both call Back, but only once the
	/// intro has enabled the camera animator.
	/// </summary>
	void HardwareButtons() {
		if (camAnimator.enabled) {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				Back();
			}
		}
	}
}
