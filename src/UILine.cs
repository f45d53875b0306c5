/*
 * Computes the rect's bottom-left and top-right corners relative to its pivot, then clears the
 * vertex list. For example, with pivot (0.5,0.5) and a 200x100 rect, start is (-100,-50) and end
 * is (100,50).
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UILine : Graphic {

  public Vector2 pos = new Vector2(); 

  protected override void OnFillVBO(List<UIVertex> vbo) {
    Vector2 start = Vector2.zero;
    Vector2 end = Vector2.zero;

    start.x = 0.0f;
    start.y = 0.0f;
    end.x = 1f;
    end.y = 1f;

    start.x -= rectTransform.pivot.x;
    start.y -= rectTransform.pivot.y;
    end.x -= rectTransform.pivot.x;
    end.y -= rectTransform.pivot.y;

    start.x *= rectTransform.rect.width;
    start.y *= rectTransform.rect.height;
    end.x *= rectTransform.rect.width;
    end.y *= rectTransform.rect.height;

    vbo.Clear();

    var vert = UIVertex.simpleVert;
  }
}
