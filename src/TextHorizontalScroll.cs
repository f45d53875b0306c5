/*
 * Scrolls a Text element horizontally when it is wider than its parent. StartScroll runs from both
 * Start and OnEnable and restarts the ScrollText coroutine. For continuous scrolling, SetClone
 * appends a separator and attaches a copy of the text beside the original, so the copy fills the
 * gap as the original wraps around. PingPong mode instead eases the text back and forth across the
 * overflow and uses no copy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(ContentSizeFitter))]
public class TextHorizontalScroll : MonoBehaviour {

  public float speed = 1;
  private int speedDirection = 1;

  public string breakLine = "   <::>   ";

  public enum ScrollType {
    RightToLeft,
    LeftToRight,
    PingPong
  }
  public ScrollType scrollType;

  private RectTransform textRectTransform;
  private RectTransform textRectTransformClone;

  private IEnumerator scrollingCoroutine;

	void Start () {
    StartScroll();
	}

  void OnEnable () {
    StartScroll();
  }

  /// <summary>
  /// Stops any earlier run first, so repeated calls leave a single coroutine moving the text.
  /// </summary>
  public void StartScroll () {
    if(scrollingCoroutine != null)
      StopScroll();
    scrollingCoroutine = ScrollText();
    StartCoroutine(scrollingCoroutine);
  }

  public void StopScroll () {
    StopCoroutine(scrollingCoroutine);
  }

  IEnumerator ScrollText () {
    // Waits one frame before reading sizes, which gives the ContentSizeFitter a layout pass.
    yield return 0;
    textRectTransform = GetComponent<RectTransform>();
    if(textRectTransform.parent.GetComponent<RectTransform>().rect.width > textRectTransform.rect.width)
      yield break;
    float width = textRectTransform.rect.width;
    Vector3 startPosition = textRectTransform.localPosition;
    float scrollPosition = 0;
    switch(scrollType) {
      case ScrollType.RightToLeft:
        speedDirection = 1;
        SetClone();
        break;
      case ScrollType.LeftToRight:
        speedDirection = -1;
        SetClone();
        break;
      case ScrollType.PingPong:
        float widthDifference = textRectTransform.rect.width - textRectTransform.parent.GetComponent<RectTransform>().rect.width;
        int textLength = textRectTransform.GetComponent<Text>().text.Length/4;
        while(true) {         
          textRectTransform.localPosition = new Vector3(-(scrollPosition % width) + widthDifference/2, startPosition.y, startPosition.z);
          // Eases between -5 and widthDifference+5, so with a 100-unit overflow the x position
          // swings from 55 to -55. The loop never ends, so this mode never reaches the code after
          // the switch.
          scrollPosition = Mathf.SmoothStep(-5, widthDifference+5, Mathf.PingPong(Time.time * speed / textLength, 1));
          yield return null;
        }
    }
    // Another frame lets the text resize to include the appended separator. The second SetClone
    // call only re-anchors the existing copy to the new width.
    yield return 0;
    SetClone();
    width = textRectTransform.rect.width;
    while(true) {
      textRectTransform.localPosition = new Vector3(-(scrollPosition % width), startPosition.y, startPosition.z);
      scrollPosition += speed * 20 * Time.deltaTime * speedDirection;
      yield return null;
    }
  }

  void SetClone () {
    if(textRectTransformClone == null) {
      textRectTransform.GetComponent<Text>().text += breakLine;
      textRectTransformClone = (RectTransform) Instantiate(textRectTransform);
      Destroy(textRectTransformClone.GetComponent<TextHorizontalScroll>());
      textRectTransformClone.SetParent(textRectTransform);
    }
    if(speedDirection == 1) {
      textRectTransformClone.anchorMax = new Vector2(1, 0.5f);
      textRectTransformClone.anchorMin = new Vector2(1, 0.5f);
    } else if(speedDirection == -1) {
      textRectTransformClone.anchorMax = new Vector2(0, 0.5f);
      textRectTransformClone.anchorMin = new Vector2(0, 0.5f);
    }
    textRectTransformClone.anchoredPosition = new Vector2 ( (textRectTransform.rect.width/2) * speedDirection, 0 );
    textRectTransformClone.localScale = new Vector3(1, 1, 1);
  }
}
