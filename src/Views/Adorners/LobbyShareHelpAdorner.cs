/*
 * Shows a localized HTML help page in a native web view that is fitted to the adorner's parent
 * panel, and removes the adorner when that view goes away. Initialize lays out the panel and
 * subscribes to locale changes and to load completion. Each locale change reloads the page, for
 * the new locale, one frame later. Close, a failed load, an app pause or a destroyed web view each
 * lead to the container destroying itself, and OnDestroy drops both subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Model;
using Views.Adorners;
using BlockDefs;
using Utils;

namespace Views.Adorners {
	public class LobbyShareHelpAdorner : BaseAdorner, IDrillDown {
		public RectTransform content;
		public UniWebView Body;

		private AdornerContainerView adornerContainerView;

		private string emptyPageURLPath { get { return "file:///android_asset/emptyPage.html"; } }

		public ListAdorner ParentListAdorner { get; set; }		

		private void Awake() {
			// Set Colors;
			SetTextColors();
		}

		private void Update() {
			// Polled every frame: once the web view object is destroyed, the adorner closes itself
			// instead of staying open with nothing in it.
			if (Body == null) {
				Debug.LogWarning("Share Help Webview is dead!");
				Close();
			}
		}

		private void OnDestroy() {
			HideWebView();
			BuildConfigurationManager.Instance.OnLocaleChanged -= SetLocalizedText;
			Body.OnLoadComplete -= OnLoadCompleteDelegate;
		}

		private void OnApplicationPause(bool paused) {
			if(paused) {
				Body.Hide();
				adornerContainerView.DestroySelf(false);
			}
		}

		private void OnLoadCompleteDelegate(UniWebView webView, bool success, string errorMessage) {
			if (!success) {
				Close();
			}
		}
		
		public override void Initialize(IAdornable iAdornable, AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container) {
			base.Initialize(iAdornable, adornerTypeDefinition, container);
			SetupLayout();
		}
			
		private void SetupLayout() {
			adornerContainerView = Container;
			transform.SetParent(adornerContainerView.transform);

			content.sizeDelta = new Vector2(content.sizeDelta.x, 1000);
			
			// Body.Load is only called from the locale handler, so the help page appears once this
			// event fires.
			BuildConfigurationManager.Instance.OnLocaleChanged += SetLocalizedText;

			Body.OnLoadComplete += OnLoadCompleteDelegate;
						
			float newWidth = 200;
			float newHeight = 150;
	        LayoutParams.PreferredWidth = newWidth;
        	LayoutParams.MaxHeight = newHeight;
			LayoutParams.PreferredHeight = newHeight;
			content.sizeDelta = new Vector2(newWidth, newHeight);

			// The container is resized only while it shows this adorner, but it is repositioned in
			// every case.
			if(adornerContainerView.CurrentAdorner == this) {
				adornerContainerView.Resize(LayoutParams, 0f);
			}
			content.anchoredPosition3D = Vector3.zero;
			adornerContainerView.Reposition();
		}


		private void SetLocalizedText(BlockDefs.ILocalizationHelper locHelper) {
			StartCoroutine( SetLocalizedTextLater(locHelper));
		}

		private IEnumerator SetLocalizedTextLater(BlockDefs.ILocalizationHelper locHelper) {
			// Resumes on the next frame, so the parent's screen rect below is read outside the
			// locale-change callback.
			yield return null;

			Title = locHelper.LocalizedString("Android.ConnectHelpHeader");
			var locale = BuildConfigurationManager.Instance.Locale;
			string filePath = "file:///android_asset/";
			string sharedPath = "EditorHelp/Common/" + locale;
			filePath += sharedPath + "/ShareFormatHelp.html";

			// Insets run top, left, bottom, right in pixels, with y counted from the screen
			// bottom. On a 1080-high screen, a parent at y 100 with height 600 gives a top inset
			// of 1080 - 700 + 25 = 405 and a bottom inset of 100.
			var screenPos = PositionHelper.RectTransformRectOnScreen(transform.parent as RectTransform);
			Body.insets = new UniWebViewEdgeInsets(
								(int)(Screen.height - (screenPos.y + screenPos.height)) + 25,
								(int)screenPos.x,
								(int)screenPos.y,
								(int)(Screen.width - (screenPos.x + screenPos.width)));
			Body.ShowToolBar(false);
			Body.zoomEnable = false;
			Body.SetShowSpinnerWhenLoading(false);
			Body.backButtonEnable = true;

			// Load Help HTML Page
			Body.Load(filePath);
		}

		private void SetTextColors() {
			// Lobby panel header bg
			GuiUtil.SetGraphicColor(Body.transform.parent, UI.Consts.GrayTextColor);
		}
				
		public void Close() {
			HideWebView();
			if (adornerContainerView != null) {
				adornerContainerView.DestroySelf(false);
			}
		}

		public void HideWebView() {
			Debug.LogWarning("HideWebView");
			if (Body != null) {
				// The view is not hidden here. It is pushed below the screen by a top inset of the
				// full screen height and made fully transparent.
				Body.insets = new UniWebViewEdgeInsets(0, 0, Screen.height, 0);
				Body.alpha = 0;
				Body.Show();
			}
		}
	}
}
