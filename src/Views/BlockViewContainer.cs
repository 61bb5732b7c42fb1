/*
 * Keeps the colliders of one block view: a shape collider fitted to the view's visual bounds and a
 * map of snap colliders keyed by designation. FindColliderInfos builds that map from ColliderInfo
 * children and must run before lookups or snap enabling have any effect. The container's own
 * collider and the snap colliders are switched as opposites, and Start begins with the own
 * collider off and the snap colliders on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Views
{
	public class BlockViewContainer : MonoBehaviour
	{
		/// <summary>
		/// Filled one-to-one from Model.SnapArea in FindColliderInfos; Center corresponds to
		/// SnapArea.Middle.
		/// </summary>
		public enum ColliderDesignation {
			Left,
			Left2,
			Right,
			Center,
			InsideLeft,
			InsideRight,
			OuterLeft,
		}

		public BoxCollider2D ShapeCollider;
		public BoxCollider2D InnerCanvasShapeCollider;

		protected BlockView blockView;
		/// <summary>
		/// Holds at most one collider per designation; AddSnapCollider drops later duplicates with
		/// a warning.
		/// </summary>
		protected Dictionary<ColliderDesignation, Collider2D> SnapColliders = new Dictionary<ColliderDesignation, Collider2D>();

		public bool scaleApplied;

		private static readonly LEGO.WelraLor.Logger.ILog logger = LEGO.WelraLor.Logger.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Returns null, after a warning, when FindColliderInfos registered no collider for the
		/// designation.
		/// </summary>
		public Collider2D GetSnapCollider(ColliderDesignation colliderDesignation)
		{
			if (SnapColliders.ContainsKey(colliderDesignation))
			{
				return SnapColliders[colliderDesignation];
			}
			logger.Warn("No collider with designation " + colliderDesignation + " on " + name);
			return null;
		}

		public bool HasSnapCollider(Collider2D pCollider)
		{
			return SnapColliders.ContainsValue(pCollider);
		}

		public BlockView BlockView
		{
			get
			{
				return blockView;
			}
			set
			{
				blockView = value;
			}
		}



		public void FindColliderInfos()
		{
			// Clearing first makes repeated calls rebuild the map instead of warning about entries
			// left from the previous pass.
			SnapColliders.Clear();
			ColliderInfo[] colliders = GetComponentsInChildren<ColliderInfo>();
			foreach (var colliderInfo in colliders)
			{
				switch (colliderInfo.SnapArea)
				{
					case Model.SnapArea.Left:
						AddSnapCollider(ColliderDesignation.Left, colliderInfo.GetComponent<Collider2D>());
						break;

					case Model.SnapArea.Left2:
						AddSnapCollider(ColliderDesignation.Left2, colliderInfo.GetComponent<Collider2D>());
						break;

					case Model.SnapArea.Middle:
						AddSnapCollider(ColliderDesignation.Center, colliderInfo.GetComponent<Collider2D>());
						break;

					case Model.SnapArea.Right:
						AddSnapCollider(ColliderDesignation.Right, colliderInfo.GetComponent<Collider2D>());
						break;

					case Model.SnapArea.InsideLeft:
						AddSnapCollider(ColliderDesignation.InsideLeft, colliderInfo.GetComponent<Collider2D>());
						break;

					case Model.SnapArea.InsideRight:
						AddSnapCollider(ColliderDesignation.InsideRight, colliderInfo.GetComponent<Collider2D>());
						break;

					case Model.SnapArea.OuterLeft:
						AddSnapCollider(ColliderDesignation.OuterLeft, colliderInfo.GetComponent<Collider2D>());
						break;

					// A SnapArea value without a designation aborts the whole scan, leaving the
					// map only partly filled.
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		private void AddSnapCollider(ColliderDesignation colliderDesignation, Collider2D snapCollider)
		{
			if (!SnapColliders.ContainsKey(colliderDesignation))
			{
				SnapColliders.Add(colliderDesignation, snapCollider);
			}
			else
			{
				logger.Warn(name + " already has a snap collider with designation " + colliderDesignation);
			}
		}


		/// <summary>
		/// Does nothing until BlockView is set. Otherwise the collider takes the view's visual
		/// bounds: the size directly, and the center converted into this transform's local space
		/// with z dropped, since a 2D offset has no depth.
		/// </summary>
		public void UpdateShapeCollider()
		{
			if (blockView == null)
			{
				return;
			}
			var actualBlock = blockView.VisualBounds;
			ShapeCollider.size = actualBlock.size;
			Vector3 center = transform.InverseTransformPoint(actualBlock.center);
			center.z = 0;
			ShapeCollider.offset = center;
		}

		virtual protected void Start()
		{
			((RectTransform)transform).sizeDelta = new Vector2(100, 100);
			EnableDraggingCollider(false);
		}

		public void ApplyViewmanagerScaleFactor()
		{
			// The flag limits the scale to one application, so later changes to viewScaleFactor
			// are not picked up.
			if (!scaleApplied)
			{
				transform.localScale = Vector3.one * (Managers.AppManager.Instance.ViewManager.viewScaleFactor);
			}
			scaleApplied = true;
		}


		public void EnableDraggingCollider(bool enable)
		{
			gameObject.layer = enable ? LayerMask.NameToLayer("InstructionDynamic") : LayerMask.NameToLayer("InstructionStatic");
			GetComponent<Collider2D>().enabled = enable;
			EnableSnapColliders(!enable);
		}


		public void DisableAllColiders()
		{
			EnableDraggingCollider(false);
			EnableSnapColliders(false);
		}


		/// <summary>
		/// True if at least one snap collider is enabled; an empty map gives false.
		/// </summary>
		public bool SnapCollidersEnabled()
		{
			foreach (var pair in SnapColliders)
			{
				if (pair.Value.enabled)
				{
					return true;
				}
			}
			return false;
		}


		public void EnableSnapColliders(bool enable)
		{
			foreach (var pair in SnapColliders)
			{
				pair.Value.enabled = enable;
			}
		}

		virtual public void SetPosition(Vector3 newPosition)
		{
			// Only an actual move marks the block view's wiring as dirty, and BlockView must be
			// set by then.
			if (transform.position != newPosition)
			{
				transform.position = newPosition;
				BlockView.MarkAsDirtyForWiring();
			}
		}

		public void DestroySelf()
		{
			Destroy(gameObject);
		}
	}
}
