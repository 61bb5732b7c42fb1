/*
 * Confirmation popup for deleting programs selected in the lobby. On Awake it shows a red
 * pluralized message with the selected count. The delete button calls onDelete, which must be
 * assigned, and then destroys the popup.
 */
using UnityEngine;
using TMPro;
using BlockDefs;

namespace UI.Dialogs
{
    public class DeleteProgramPopup : Popup
    {
        public delegate void OnDelete();
        public OnDelete onDelete;

        private LobbyProgramContainer lobbyProgramContainer;
        public TextMeshProUGUI Text;

        private void Awake()
        {
            ILocalizationHelper locHelper = BuildConfigurationManager.Instance.LocalizationHelper;
            lobbyProgramContainer = FindObjectOfType<LobbyProgramContainer>();

            int count = lobbyProgramContainer.SelectedForEditCount;
            Text.text = locHelper.LocalizedStringPluralized("TabletStrings.LobbyConfirmDeleteMessage", count, new string[]{count.ToString()});
            Text.color = Consts.RedColor;   
        }

        public void OnClickedDelete()
        {
            onDelete();
            Close();
        }

        public override void Close()
        {
            Destroy(gameObject);
        }
    }
}
