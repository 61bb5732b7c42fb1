/*
 * Base for top-bar buttons. Start creates the logger and then calls Initialize. Initialize finds
 * the Button and Image on the same object, routes clicks to the overridable OnClickCallback, and
 * loads the sprite named by SpriteName. Subclasses set SpriteName before calling base.Initialize.
 * Missing components are logged and skipped.
 */
using LEGO.WelraLor.Logger;
using Managers;
using UnityEngine;
using UnityEngine.UI;

namespace UI.TopBar
{
    public class TopBarButton : MonoBehaviour
    {
        protected ILog Logger;
        protected Image Image;
        protected Button Button;
        protected SpriteManager SpriteManager;
        protected string SpriteName = string.Empty;

        private void Start()
        {
            // The logger is created only here, so it is null before Start runs.
            Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            Initialize();
        }

        protected virtual void Initialize()
        {
            SpriteManager = AppManager.Instance.SpriteManager;
            Button = GetComponent<Button>();
            if (Button != null)
            {
                Button.onClick.AddListener(OnClickCallback);
            }
            else
            {
                Logger.Error(name + " has no Button script attached");
            }
            Image = GetComponent<Image>();
            if (Image != null)
            {
                Image.sprite = SpriteManager.Load(SpriteName, string.Empty);
            }
            else
            {
                Logger.Error(name + " has no Image script attached");
            }
        }

        public virtual void OnClickCallback()
        {
        }
    }
}
