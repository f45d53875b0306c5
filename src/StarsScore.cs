/*
 * Keeps the player's star count, persists it in PlayerPrefs under "StarsScore", and mirrors it in
 * a text label and a star icon that is grey at zero and white otherwise. Awake loads the saved
 * count and exposes the component through the static Instance. Other code then changes the count
 * through IncreaseStars, DecreaseStars or ResetScore. The Animate methods play named Animator
 * states and record in two public fields whether the add panel and the buy button are open.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarsScore : MonoBehaviour {

  /// <summary>
  /// Assigned in Awake, so it refers to whichever instance was awakened most recently.
  /// </summary>
  public static StarsScore Instance;
  public int stars;

  public Text starsText;
  public Image starsImage;

  private Animator animator;

  public enum PanelState {
    Opened,
    Closed
  }
  public PanelState addPanelState;
  public PanelState buyButtonState;

  void Awake () {
    Instance = this;
    if(starsText == null)
      starsText = GetComponentInChildren<Text>();
    if(starsImage == null)
      starsImage = transform.FindChild("StarImage").GetComponent<Image>();
    animator = GetComponent<Animator>();
    // On a first run this writes 0 so the key exists, and stars keeps its default or Inspector
    // value instead of being loaded.
    if(!PlayerPrefs.HasKey("StarsScore"))
      PlayerPrefs.SetInt("StarsScore",0);
    else
      stars = PlayerPrefs.GetInt("StarsScore");
    starsText.text = stars.ToString();
    if(stars == 0)
      starsImage.color = Color.grey;
    addPanelState = PanelState.Closed;
    buyButtonState = PanelState.Closed;
  }

  public void IncreaseStars (int increase) {
    stars += increase;
    PlayerPrefs.SetInt("StarsScore",stars);
    starsText.text = stars.ToString();
    if(starsImage.color != Color.white && stars > 0)
      starsImage.color = Color.white;
  }

  /// <summary>
  /// Spends stars only when enough are held. With 3 stars, a cost of 5 returns false and changes
  /// nothing, while a cost of 3 leaves 0 and greys the icon.
  /// </summary>
  public bool DecreaseStars (int decrease) {
    if(stars >= decrease) {
      stars -= decrease;
      PlayerPrefs.SetInt("StarsScore",stars);
      starsText.text = stars.ToString();
      if(stars == 0)
        starsImage.color = Color.grey;
      else if(starsImage.color != Color.white)
        starsImage.color = Color.white;
      return true;
    }
    return false;
  }

  public void ResetScore () {
    stars = 0;
    PlayerPrefs.SetInt("StarsScore",stars);
    starsText.text = stars.ToString();
    starsImage.color = Color.grey;
  }

  public void AnimateUpdate () {
    animator.Play("StarsScore UpdateValue");
  }

  public void AnimateCantUpdate () {
    animator.Play("StarsScore CantUpdateValue");
  }

  public void AnimateBike () {
    animator.Play("StarsScore Bike");
    addPanelState = PanelState.Closed;
  }

  public void AnimateBikeBack () {
    animator.Play("StarsScore BikeBack");
  }

  public void AnimateShow () {
    animator.Play("StarsScore ShowUp");
  }

  public void AnimateShowSlow () {
    animator.Play("StarsScore ShowUpSlow");
  }

  public void AnimateHide () {
    animator.Play("StarsScore Hide");
    addPanelState = PanelState.Closed;
  }

  /// <summary>
  /// The state fields record what the last animation call opened or closed. AnimateBike and
  /// AnimateHide also mark the add panel as closed.
  /// </summary>
  public void AnimateOpenAddPanel () {
    animator.Play("StarsScore OpenAddPanel");
    animator.Play("StarsScore Arrow Up");
    addPanelState = PanelState.Opened;
  }

  public void AnimateCloseAddPanel () {
    animator.Play("StarsScore CloseAddPanel");
    animator.Play("StarsScore Arrow Down Static");
    addPanelState = PanelState.Closed;
  }

  public void AnimateBikeOpenAddPanel () {
    animator.Play("StarsScore Bike OpenAddPanel");
    animator.Play("StarsScore Arrow Up");
    addPanelState = PanelState.Opened;
  }

  public void AnimateBikeCloseAddPanel () {
    animator.Play("StarsScore Bike CloseAddPanel");
    animator.Play("StarsScore Arrow Down Static");
    addPanelState = PanelState.Closed;
  }

  public void AnimateBuyButtonShow () {
    animator.Play("StarsScore BuyButton Show");
    buyButtonState = PanelState.Opened;
  }

  public void AnimateBuyButtonHide () {
    animator.Play("StarsScore BuyButton Hide");
    buyButtonState = PanelState.Closed;
  }
}
