/*
 * Builds the adorner that lists the EV3 bricks the Bluetooth manager reports as connected. With no
 * bricks it becomes a ConnectHelp adorner. Otherwise it becomes a List with one option per brick,
 * and choosing an option reconnects to that brick. An "add brick" entry follows the brick options.
 * The constructor then builds the AdornerTypeDefinition, which picks the title and the spawn
 * direction from the brick-list definition and the on-screen position of rectTransform.
 */
using System.Collections.Generic;
using BlockDefs;
using Bluetooth;
using LEGO.WelraLor.Logger;
using UnityEngine;
using System.Reflection;

namespace Model
	{
	public class BrickList : IAdornable, IBrickList
		{
		RectTransform rectTransform;

		public BrickList (IBrickListDefinition Definition, RectTransform rectTransform)
			{
			this.Definition = Definition;
			this.rectTransform = rectTransform;
			Managers.BluetoothManager btManager = Managers.AppManager.Instance.BluetoothManager;
			Bricks = btManager.ConnectedEV3s;

			Modi.ProgrammingCanvasModus ProgrammingCanvasModus;
			// In parameter edit or copy-paste mode, that mode is popped before this adorner is set
			// up.
			if (Managers.AppManager.UIMainModus.IsInProgrammingCanvasMode(out ProgrammingCanvasModus))
				{
				if (ProgrammingCanvasModus.EditModus.Modus is Modi.ParameterEditModus || ProgrammingCanvasModus.EditModus.Modus is Modi.CopyPasteModus)
					{
					// Block killing adorner, Show Tooltip? Shake Androids/Toast
					ProgrammingCanvasModus.EditModus.PopModus();
					}
				}
			List<AdornerListOption> brickListAdornerOptions = null;
			if (Bricks == null || Bricks.Count == 0)
				{
				AdornerType = AdornerType.ConnectHelp;
				}
			else
				{
				AdornerType = AdornerType.List;
				brickListAdornerOptions = new List<AdornerListOption>();

				// If there is no comm server, no brick options are added, and the list holds only
				// the add-brick entry.
				var ev3commServer = btManager.BluetoothManagerWrapper.EV3CommServer;
				if (ev3commServer != null)
					{
					PBrick currentlyConnectedOrConnectingBrick = ev3commServer.PBrick;

					foreach (PBrick tempBrick in Bricks)
						{
						// The brick the comm server currently holds is matched by address,
						// ignoring case. Its option is selected when the list opens.
						bool isActiveBrick = currentlyConnectedOrConnectingBrick != null && currentlyConnectedOrConnectingBrick.Address.Equals(tempBrick.Address, System.StringComparison.OrdinalIgnoreCase);
						brickListAdornerOptions.Add(new AdornerListOption(tempBrick.Name, () =>
							{
							logger.Info("Reconnecting to brick: " + tempBrick.toString);
							Managers.AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.ConnectEV3(tempBrick);
							},
							selectOnCreate: isActiveBrick));
						}
					}

				AddConnectHelpDrillDown(ref brickListAdornerOptions);
				}				
			CreateAdornerTypeDef(brickListAdornerOptions);
		}

		public AdornerType AdornerType { get; set; }

		public AdornerTypeDefinition AdornerTypeDefinition { get; private set; }

		public LinkedList<PBrick> Bricks { get; set;}

		/// <summary>
		/// The add-brick entry opens a ConnectHelp adorner, and it has one drill-down child titled
		/// with the connect-help header.
		/// </summary>
		void AddConnectHelpDrillDown(ref List<AdornerListOption> options)
			{
			string targetNameForAddBrick = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString ("TabletStrings.HardwarePageDeviceListAddBrick");
			string targetNameForConnectHelpHeader = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString ("Android.ConnectHelpHeader");
			AdornerListOption tempAdornerListOption = 
				new AdornerListOption (targetNameForAddBrick, null, string.Empty, AdornerType.ConnectHelp);
			tempAdornerListOption.AddDrillDownOption(
				new AdornerListOption (targetNameForConnectHelpHeader, null, string.Empty));
				options.Add (tempAdornerListOption);
			}

		void CreateAdornerTypeDef(List<AdornerListOption> options)
			{
			// Options are null only in the no-bricks case. In that case the title is the
			// connect-help header, and otherwise it is the definition's display name.
			string title = options != null ? Definition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper) : BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("Android.ConnectHelpHeader");
			AdornerSpawnDirection spawnDirection = Definition.AvailableBricksButton() ? AdornerSpawnDirection.AvailibleBricksOverflow : AdornerSpawnDirection.Down;

			// For the available-bricks button, the point one adorner-canvas width to the right of
			// the top-left corner (corners[1] from GetWorldCorners) is mapped to screen space. If
			// that point lies past the right edge of the screen, the adorner spawns to the Left
			// instead.
			if (Definition.AvailableBricksButton())
				{
				Vector3[] corners = new Vector3[4];

				rectTransform.GetWorldCorners (corners);

				var canvasRect = Managers.AppManager.Instance.GUIManager.AdornerCanvas.transform as RectTransform;
				Vector3 cameraC = Camera.main.WorldToScreenPoint(corners[1] + new Vector3(canvasRect.rect.width, 0, 0));
				if (cameraC.x > Screen.width)
					{
					spawnDirection = AdornerSpawnDirection.Left;
					}
				}

			AdornerTypeDefinition = new AdornerTypeDefinition(
				AdornerType,
				null,
				spawnDirection,
				title,
				float.MinValue,
				float.MaxValue,
				true, false, false, false, options);
			// Whatever the constructor arguments say, this list shows neither icons nor index
			// numbers.
			AdornerTypeDefinition.ListAdornerShowIndex = false;
			AdornerTypeDefinition.ListAdornerShowIcons = false;
			}

		/// <summary>
		/// Builds the same structure as the constructor from brickCount made-up bricks named "Brick
		/// 0", "Brick 1" and so on. The first brick is selected, and selecting any brick only logs
		/// its index.
		/// </summary>
		void TestAdorner(IBrickListDefinition Definition, int brickCount)
			{
			List<AdornerListOption> brickListAdornerOptions = null;
			if (brickCount == 0)
				{
				AdornerType = AdornerType.ConnectHelp;
				}
			else
				{
				AdornerType = AdornerType.List;
				brickListAdornerOptions = new List<AdornerListOption>();

				for (int i = 0; i < brickCount; i++)
					{
					int ind = i;
					bool isActiveBrick = (i == 0);
					brickListAdornerOptions.Add(new AdornerListOption("Brick " + i, () =>
						{
						logger.Info("Reconnecting to brick: " + ind);
						}, selectOnCreate: isActiveBrick));
					}
				AddConnectHelpDrillDown(ref brickListAdornerOptions);
				}

			CreateAdornerTypeDef(brickListAdornerOptions);
			}

		private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public IBrickListDefinition Definition { get; set;}

		public object RawValue { get; set;}

		public object DefaultRawValue { get; protected set; }

		/// <summary>
		/// The range spans the whole float range, because a brick list has no numeric limits.
		/// </summary>
		public float MinValue { get { return float.MinValue; } }
		public float MaxValue { get { return float.MaxValue; } }
		}
	}
