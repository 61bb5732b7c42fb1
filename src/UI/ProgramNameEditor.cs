/*
 * Edits a program's name in the lobby on top of the generic TextEditor. It supplies program-name
 * regexes and checks input in order: empty or blank, then a name already in use, then illegal
 * characters. When an edit is applied with a valid, changed name, the rename goes through the
 * lobby container. On a valid, uncancelled close it also tells the edit bar to leave edit mode.
 */
using Managers;
using System.Text.RegularExpressions;

namespace UI
{
    public class ProgramNameEditor : TextEditor
    {
        private LobbyProgramContainer lobbyProgramContainer;

        protected override void Awake()
        {
            // Looked up before base.Awake and used later by validation, renaming and close
            // handling.
            lobbyProgramContainer = FindObjectOfType<LobbyProgramContainer>();

            base.Awake();
            // These are assigned after base.Awake, which only sets up listeners and does not read
            // them.
            regexValidation = UserProgramManager.REGEX_PROGRAMNAME_VALIDATION;
            regexIllegalChars = UserProgramManager.REGEX_PROGRAMNAME_ILLEGAL_CHARS;
        }

        protected override void ApplyEdit()
        {
            // currentString holds the name given to Activate, so an unchanged name causes no
            // rename. The new name is trimmed before it is passed on.
            if (IsValid && currentString != customInputField.text)
            {
                lobbyProgramContainer.RenameProgram(currentString, customInputField.text.Trim());
            }

            base.ApplyEdit();
        }

        protected override string Validate()
        {
            BlockDefs.ILocalizationHelper loc = BuildConfigurationManager.Instance.LocalizationHelper;

            // Empty or whitespace-only input is checked first; for example "   " matches
            // regexSpacesOnly.
            if (customInputField.text == string.Empty || Regex.IsMatch(customInputField.text, regexSpacesOnly))
            {
                return loc.LocalizedString("TabletStrings.LobbyEmptyFilenameError");
            }
            else if (currentString != customInputField.text && lobbyProgramContainer.DoesProgramNameExist(customInputField.text))
            {
                return loc.LocalizedString("TabletStrings.LobbyFilenameAlreadyUserErrorLabel", customInputField.text);
            }
            else if (Regex.IsMatch(customInputField.text, regexIllegalChars))
            {
                return loc.LocalizedString("TabletStrings.LobbyInvalidCharactersLabel", "\nABCDEFGHIJKLMNOPQRSTUVWXYZ abcdefghijklmnopqrstuvwxyz 0123456789_-");
            }

            // An empty result is how OnValueChanged in the base class tells that the input is
            // valid.
            return string.Empty;
        }

        protected override void AttemptToClose()
        {
            base.AttemptToClose();

            // Uses the same condition as the base, which has already applied the edit, so the edit
            // bar leaves edit mode only after a successful rename.
            if (IsValid && !wasCanceled)
            {
                lobbyProgramContainer.editBar.OnEndEditModus();
            }
        }
    }
}
