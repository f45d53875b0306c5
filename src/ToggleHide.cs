/*
 * Links a Toggle to two groups of objects. When the toggle is on, obj1 is hidden, obj2 is shown
 * and the optional graphic is disabled; when it is off, the reverse holds. When playerPrefProperty
 * is set, the state is saved with 0 meaning on and 1 meaning off, and OnEnable either restores
 * that saved state or saves the current one.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleHide : MonoBehaviour {
  public Graphic graphic;
  public GameObject[] obj1;
  public GameObject[] obj2;

  private Toggle toggle;

  public string playerPrefProperty;

	void Start () {
    if(toggle == null)
      toggle = GetComponent<Toggle>();
    toggle.onValueChanged.AddListener((bool value) => {
      OnValueChanged(value);
    });
  }

  /// <summary>
  /// On the first enable this runs before Start adds the listener, so the groups are set here
  /// directly rather than through OnValueChanged.
  /// </summary>
  void OnEnable () {
    if(toggle == null)
      toggle = GetComponent<Toggle>();
    if(obj1 != null && obj2 != null) {
      if(!string.IsNullOrEmpty(playerPrefProperty)) {
        if(PlayerPrefs.HasKey(playerPrefProperty)) {
          if(PlayerPrefs.GetInt(playerPrefProperty) == 0) {
            toggle.isOn = true;
            foreach(GameObject go in obj1)
              go.SetActive(false);
            foreach(GameObject go in obj2)
              go.SetActive(true);
          }
            else {
              toggle.isOn = false;
              foreach(GameObject go in obj1)
                go.SetActive(true);
              foreach(GameObject go in obj2)
              go.SetActive(false);
            }
        } else
          PlayerPrefs.SetInt(playerPrefProperty, toggle.isOn ? 0 : 1);
      } else {
        if(toggle.isOn) {
          foreach(GameObject go in obj1)
            go.SetActive(false);
          foreach(GameObject go in obj2)
            go.SetActive(true);
        } else {
            foreach(GameObject go in obj1)
              go.SetActive(true);
            foreach(GameObject go in obj2)
              go.SetActive(false);
          }
      }
    }
  }

  /// <summary>
  /// The listener calls this for every toggle change, including changes made by setting isOn in a
  /// later OnEnable.
  /// </summary>
  private void OnValueChanged (bool value) {
    if(graphic != null) {
      graphic.enabled = !value;
    }
    if(obj1 != null) {
      foreach(GameObject go in obj1)
        go.SetActive(!value);
    }
    if(obj2 != null) {
      foreach(GameObject go in obj2)
        go.SetActive(value);
    }
    if(!string.IsNullOrEmpty(playerPrefProperty)) {
      if(value) {
        PlayerPrefs.SetInt(playerPrefProperty, 0);
      } else {
        PlayerPrefs.SetInt(playerPrefProperty, 1);
      }
    }
  }
}
