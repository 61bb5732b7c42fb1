/*
 * Restricts a display block's text to a fixed printable character set, flags invalid input on the
 * adorner while typing, and hands trimmed, changed, valid text to the adorner when editing ends.
 */
using UnityEngine;
using UnityEngine.UI;
using BlockDefs;
using Managers;
using UI;
using System;

namespace UI
{
	public class DisplayBlockTextEditor : TextEditor
	{
		public Views.TextAdorner Adorner;
		
		protected override void Awake()
		{
			base.Awake();
			// The anchored pattern must match the whole text, and the * also accepts an empty
			// string.
			regexValidation = @"^[a-zA-Z0-9\s_\~\!\@\#\$\%\^\&\*\+\=\-\(\)\{\}\[\]\:\;\.\,\<\>\?\/\`\u0022\u005C]*$";
			// The same character class negated, matching one disallowed character at a time.
			regexIllegalChars = @"[^a-zA-Z0-9\s_\~\!\@\#\$\%\^\&\*\+\=\-\(\)\{\}\[\]\:\;\.\,\<\>\?\/\`\u0022\u005C]";
		}
		
		protected override void ApplyEdit()
		{
			// Invalid or unchanged text never reaches the adorner, but base.ApplyEdit still runs
			// either way.
			if (IsValid && currentString != customInputField.text) {
				Adorner.OnEndEdit (this.customInputField.text.Trim ());
			}

			base.ApplyEdit();
		}
		
		protected override string Validate()
		{
			string text;

			var Loc = BuildConfigurationManager.Instance.LocalizationHelper;
			text = customInputField.text;
			
			// For example, "abc|" fails because | is outside the class, producing the localized
			// message with the allowed list.
			if (!System.Text.RegularExpressions.Regex.IsMatch(text, regexValidation))
				return Loc.LocalizedString("TabletStrings.LobbyInvalidCharactersLabel", "\nABCDEFGHIJKLMNOPQRSTUVWXYZ abcdefghijklmnopqrstuvwxyz 0123456789_-~!@#$%^&*()+={}[]:;\".,<>?/\\`");
			
			return string.Empty;
		}
		
		public override void OnValueChanged(string newValue)
		{
			base.OnValueChanged(newValue);

			Adorner.ShowError(!IsValid);
		}
	}
}
