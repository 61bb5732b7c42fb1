using System.Reflection;
using System.Text.RegularExpressions;
using Bluetooth;
using Bluetooth.Android;
using LEGO.WelraLor.Logger;
using Managers;
using TMPro;
using UnityEngine;

namespace UI
{
  /// <summary>
  /// Specialized text editor class for changing brick name on EV3.
  /// Inherits from <see cref="UI.TextEditor" />.
  /// </summary>
  public class BrickNameEditor : TextEditor
  {
    /// <summary>
    /// The edit bar to show the view to modify brickname in Hardware page
    /// </summary>
    [Tooltip("The edit bar to show the view to modify brickname in Hardware page")]
    public EditBar editBar;

    /// <summary>
    /// Reflection gives this class's type, so the logger name follows the class.
    /// </summary>
    private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Overridden Awake function. Calls base class function and sets some
    /// regular expressions for input validation.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();
      // Allowed names are one or more ASCII letters, digits, hyphens or underscores, with no
      // spaces.
      regexValidation = "^[A-Za-z0-9\\-_]+$";
      regexIllegalChars = @"[^A-Za-z0-9\-_]";
    }

    /// <summary>
    /// Adds the localize method to the
    /// <see cref="BuildConfigurationManager.OnLocaleChanged"/> event.
    /// </summary>
    private void OnEnable()
    {
      BuildConfigurationManager.Instance.OnLocaleChanged += LocalizeEditBar;
    }

    /// <summary>
    /// Removes the localize method from the
    /// <see cref="BuildConfigurationManager.OnLocaleChanged"/> event.
    /// </summary>
    private void OnDisable()
    {
      BuildConfigurationManager.Instance.OnLocaleChanged -= LocalizeEditBar;
    }

    private void LocalizeEditBar(BlockDefs.ILocalizationHelper loc)
    {
      editBar.title.text = loc.LocalizedString("TabletStrings.HardwarePageEditBrickNameLabel");
      editBar.cancelBtn.GetComponentsInChildren<TextMeshProUGUI>(true)[0].text = loc.LocalizedString("TabletStrings.LobbyCancelCommandLabel");
    }

    /// <summary>
    /// Overridden ApplyEdit function. Calls base class function and adds
    /// direct command to update the brick name on EV3 brick.
    /// </summary>
    protected override void ApplyEdit()
    {
      int seqNr;

      // Sends the command only when the text passed validation and differs from the current name.
      if (IsValid && currentString != customInputField.text)
      {
          // The name is trimmed, though validation of untrimmed text already rules out spaces.
          var name = customInputField.text.Trim();
          // The callback runs when the brick replies, which may be after the edit bar has closed;
          // the local names only change then.
          DirectCommands.SetBrickName(name, out seqNr, new MessageReplyHandler((responseSeqNr, responsePayload) => {
          var brick = AppManager.Instance.BluetoothManager.Brick;
          brick.BrickInformation.BrickName = name;
          brick.PBrick.Name = name;
          // Keeps the cached entry in the connection list in step with the new name.
          var node = AppManager.Instance.BluetoothManager.ConnectedEV3s.Find(brick.PBrick);
          if (node != null && node.Value != null)
          {
            PBrick pBrick = node.Value;
            if (!pBrick.Name.Equals(name))
            {
              logger.Debug("Updating cached brick (in connections) name from " + pBrick.Name + " to " + name);
              pBrick.Name = name;
            }
          }
        }, null));
      }

      base.ApplyEdit();

      editBar.FadeOut();
    }

    /// <summary>
    /// Overridden Validate function. Checks that the entered brick name is
    /// not empty or doens't contain only spaces and doesn't contain other
    /// illegal characters. If any of these is true, then show error.
    /// </summary>
    /// <returns>Empty string if brick name is valid, otherwise a string
    /// containing an error message.</returns>
    protected override string Validate()
    {
      // Empty or spaces-only input gets its own message before the character check.
      if (customInputField.text == string.Empty || Regex.IsMatch(customInputField.text, regexSpacesOnly))
      {
        return BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.HardwarePageEmptyBrickNameError");
      }
      else if (!Regex.IsMatch(customInputField.text, regexValidation))
      {
        return BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyInvalidCharactersLabel", "\nABCDEFGHIJKLMNOPQRSTUVWXYZ abcdefghijklmnopqrstuvwxyz 0123456789_-");
      }

      return string.Empty;
    }
  }
}
