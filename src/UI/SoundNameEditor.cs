/*
 * Edits a sound recording's name using the program-name character rules, rejecting empty or
 * spaces-only names before the character check and sending trimmed, changed names to the adorner.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using BlockDefs;
using Managers;
using UI;
using Messaging;

namespace UI
{
	public class SoundNameEditor : TextEditor
	{
		public Views.SoundRecordingAdorner Adorner;
		protected override void Awake()
		{
			regexValidation = UserProgramManager.REGEX_PROGRAMNAME_VALIDATION;
			regexIllegalChars = UserProgramManager.REGEX_PROGRAMNAME_ILLEGAL_CHARS;
			base.Awake();
		}
		
		protected override void ApplyEdit()
		{
			if (IsValid && currentString != customInputField.text)
			{
				Adorner.NameChange(customInputField.text.Trim());
			}
		}
		
		protected override string Validate()
		{
			ILocalizationHelper Loc = BuildConfigurationManager.Instance.LocalizationHelper;
			string text = customInputField.text;
			// Empty or spaces-only text is reported first, so such names never reach the character
			// check.
			if (text == string.Empty || Regex.IsMatch(text, regexSpacesOnly))
				return Loc.LocalizedString ("TabletStrings.LobbyEmptyFilenameError");
			if (!Regex.IsMatch(customInputField.text, regexValidation))
				return Loc.LocalizedString ("SoundEditor.StringValidationFileName", "\nABCDEFGHIJKLMNOPQRSTUVWXYZ abcdefghijklmnopqrstuvwxyz 0123456789_-");

			return string.Empty;
		}
		
		public override void OnValueChanged(string newValue)
		{
			base.OnValueChanged(newValue);

			// ShowError is run as a coroutine on this editor, so the adorner's error display can
			// span frames.
			StartCoroutine(Adorner.ShowError(!IsValid));
		}
	}
}
