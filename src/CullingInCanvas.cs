/*
 * Hides a UI element's Graphic components while its world rectangle lies wholly outside its parent
 * canvas's world rectangle, and shows them again once the two overlap. Start caches the canvas
 * bounds once. Update then tests the element's corners each frame and acts only when the state
 * flips. The list of graphics is rebuilt just before hiding, so showing re-enables whatever was
 * last hidden. Because visible starts true, the first transition is always a hide, which fills the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CullingInCanvas : MonoBehaviour
{
  private Canvas canvas;
  private bool visible;
  private RectTransform rectTransform;
  private Vector3 minCanvas;
  private Vector3 maxCanvas;
  private Vector3[] corners;
  private List<Graphic> graphics = new List<Graphic>();

  void Start()
  {
    canvas = GetComponentInParent<Canvas>();
    visible = true;
    rectTransform = transform as RectTransform;

    // One reused four-element buffer serves for both the canvas and the element corners, which
    // avoids allocating on every frame.
    corners = new Vector3[4];
    var canvasRect = canvas.transform as RectTransform;
    canvasRect.GetWorldCorners(corners);
    // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so index 0 is the
    // minimum corner and index 2 the maximum.
    minCanvas = corners[0];
    maxCanvas = corners[2];
  }

  void Update()
  {
    rectTransform.GetWorldCorners(corners);
    var shouldBeVisible = true;
    // The element is culled only when it is entirely off one side. For example, with the canvas
    // spanning x 0..1024, an element spanning x 1100..1200 has corners[0].x of 1100, which exceeds
    // 1024, so it is hidden. Touching an edge still counts as visible.
    if (corners[0].x > maxCanvas.x || corners[0].y > maxCanvas.y ||
       corners[2].x < minCanvas.x || corners[2].y < minCanvas.y)
    {
      shouldBeVisible = false;
    }

    if (shouldBeVisible && !visible)
    {
      GoToVisible();
      visible = shouldBeVisible;
    }
    else if (!shouldBeVisible && visible) // should be invisible but is visible
    {
      GoToInvisible();
      visible = shouldBeVisible;
    }
  }

  public void UpdateGraphicsList()
  {
    graphics.Clear();
    var graphs = GetComponentsInChildren<Graphic>();
    foreach (var graph in graphs)
    {
      // Only graphics whose nearest CullingInCanvas ancestor is this one are added, so nested
      // cullers keep control of their own subtrees.
      if (graph.GetComponentInParent<CullingInCanvas>() == this)
      {
        graphics.Add(graph);
      }
    }
    graphics.Add(GetComponent<Graphic>());
  }

  private void GoToVisible()
  {
    foreach (var graphic in graphics)
    {
      if (graphic != null)
      {
        graphic.enabled = true;
      }
    }
  }

  private void GoToInvisible()
  {
    UpdateGraphicsList();
    foreach (var graphic in graphics)
    {
      if (graphic != null)
      {
        graphic.enabled = false;
      }
    }
  }
}
