/*
 * On click, builds a brick list whose definition flag is true only when this object is named
 * exactly "AvailableBricksButton". It then logs an event and shows the list in a screen-positioned
 * adorner that is destroyed on a background click.
 */
using System;
using Managers;
using Model;
using UnityEngine;
using Views;

namespace UI
{
  public class AvailableBricksButton : MonoBehaviour
  {
    public void OnClickedAvailableBricks ()
    {
      var list = new BrickList(new BlockDefs.BrickListDefinition( gameObject.name.Equals ("AvailableBricksButton")), transform as RectTransform);

      AppManager.Instance.Flurry.LogEvent ("Hardware Available Bricks Button Pressed");

      AdornerContainerView container;
      AppManager.Instance.AdornerViewFactory.CreateAdorner (transform as RectTransform, list, list.AdornerTypeDefinition, out container, AdornerContainerView.AdjustPosition.Screen);
      container.DestroyOnBackgroundClick ();
    }
  }
}
