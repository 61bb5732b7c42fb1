/*
 * Parameter block view with a fixed width of 170, placed where a block's special-mode button sits.
 * UpdateParameterDisplay chooses between icon and text. A sound recording parameter shows the icon
 * only while no sound data is recorded and shows its text otherwise. Other parameters always show
 * text, and the display-text parameter warns on its instruction when that text is blank.
 * UpdateSizeInBlockView reparents the view next to the button, sizes it, and sizes its highlight
 * stripe.
 */
using System.Text.RegularExpressions;
using Model;
using UI;
using UnityEngine;
using Utils;

namespace Views {
  public class SpecialParameterBlockView : ParameterBlockView {
    public const float SpecialParameterBlockViewWidth = 170;

    public UnityEngine.UI.Image HighlightStripeImage;

    protected override AdornerContainerView CreateAdorner()
    {
      AdornerContainerView adornerView = base.CreateAdorner();
      // Adorners for this view spawn to its right.
      adornerView.PivotDirection = AdornerSpawnDirection.Right;
      return adornerView;
    }

    public override void UpdateParameterDisplay() {
      var soundParameter = Parameter as SoundRecordingParameter;
      if (soundParameter != null) {
        // Recorded means the sound data has at least one byte; this assumes RawValue holds a
        // SoundRecordValue.
        bool recordedSound = (soundParameter.RawValue as BlockDefs.SoundRecordValue).soundData.Length > 0;
        IconImage.gameObject.SetActive(!recordedSound);
        Text.gameObject.SetActive(recordedSound);

        Utils.TextHelper.SetTextAndTruncateWithDots(this.Text, Parameter.RawValue.ToString());

	var lobbyAnimator = Managers.AppManager.Instance.LobbyManager.lobbyAnimator;
        // The icon pulses only while the lobby's program-load indicator is hidden.
        if (!lobbyAnimator.programLoadIndicator.gameObject.activeSelf) {
          IconImage.GetComponent<PulsingCircleAnimator>().StartAnimation();
        }
      } else {
        IconImage.gameObject.SetActive(false);
        Text.gameObject.SetActive(true);

        Utils.TextHelper.SetTextAndTruncateWithDots(this.Text, Parameter.RawValue.ToString());

        // Casting to object forces a reference comparison, so only that exact definition instance
        // matches.
        if ((object)Parameter.Definition == (object)BlockDefs.BlockDefs.p_Display_Text) {
          // Blank means empty or whitespace only; for example "   " matches the regex and shows
          // the warning, while " a " does not.
          bool isBlankText = string.IsNullOrEmpty(Text.text) || Regex.IsMatch(Text.text, "^[\\s]+$");
          Parameter.Instruction.View.SetWarningVisible(isBlankText);
        }
      }
      // Remembers the value that was just displayed.
      OldRawValue = Parameter.RawValue;
    }

    public void UpdateSizeInBlockView(BlockView blockView, float visualSizeWithoutDots) {
      var rectTransform = this.transform as RectTransform;
      var rightSideWhitespace = blockView.RightSideWhitespace;

      rectTransform.SetParent(blockView.SpecialModeButton.transform.parent);
      // Taking the button's sibling index puts this view at the button's place in the draw order.
      rectTransform.SetSiblingIndex(blockView.SpecialModeButton.transform.GetSiblingIndex());

      rectTransform.anchoredPosition = (blockView.SpecialModeButton.transform as RectTransform).anchoredPosition;
      // Keeps the button's y, but moves x left by the block's right-side whitespace.
      rectTransform.anchoredPosition = new Vector2(-rightSideWhitespace, rectTransform.anchoredPosition.y);
      // Width is fixed, and height comes from this view's own sprite.
      rectTransform.sizeDelta = new Vector2(SpecialParameterBlockViewWidth, Managers.SpriteManager.SpriteHeight(this.GetComponent<UnityEngine.UI.Image>().sprite, 100f));

      var highlightStripeRectTransform = HighlightStripeImage.GetComponent<RectTransform>();
      highlightStripeRectTransform.anchoredPosition = new Vector2(0, highlightStripeRectTransform.anchoredPosition.y);
      // The stripe starts at x 0 and spans the visible text width, which excludes the truncation
      // dots.
      highlightStripeRectTransform.sizeDelta = new Vector2(visualSizeWithoutDots, highlightStripeRectTransform.sizeDelta.y);
    }
  }
}
