/*
 * Common base for adorner views. Initialize binds the adornable, type, title and container and
 * seeds the minimum width from the title; subclasses override the empty hooks for later setup, for
 * switching and for sizing.
 */
using LEGO.WelraLor.Logger;
using Model;
using UnityEngine;

namespace Views {
  public abstract class BaseAdorner : MonoBehaviour {

    public IAdornable IAdornable { get; protected set; }
    
    public AdornerLayoutParams LayoutParams = new AdornerLayoutParams();

    public Model.AdornerType AdornerType { get; protected set; }

    public AdornerContainerView Container { get; set; }

    public string Title { get; set; }

    public object ParameterRawValue {
      get { return IAdornable.RawValue; }
      // Writes through to the adornable, then tells the container the value changed, so Initialize
      // has to have set Container first.
      set { IAdornable.RawValue = value;
        Container.valueChanged();
      }
    }

    public void SetParameterRawValue(object value) {
      ParameterRawValue = value;
    }

    public virtual void Initialize(IAdornable iAdornable, AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container) {
      IAdornable = iAdornable;
      AdornerType = adornerTypeDefinition.AdornerType;
      Title = adornerTypeDefinition.Title;
      Container = container;
      LayoutParams.MinWidth = container.GetMinWidthForTitle(Title);
    }

    public virtual void PostFactoryInitialize() {}

    public virtual void OnSwitchToAdorner() {}

    /// <summary>
    /// Copies the current rect size into the preferred size, which the setters floor: a rect of
    /// 120.6 by 40.2 gives 120 by 40.
    /// </summary>
    protected void SetLayoutParamsToRectTransform() {
      RectTransform rect = transform as RectTransform;
      LayoutParams.PreferredWidth = rect.rect.width;
      LayoutParams.PreferredHeight = rect.rect.height;
    }

    public virtual void SetSize() {}
  }
}
