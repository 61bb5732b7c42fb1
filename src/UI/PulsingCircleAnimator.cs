/*
 * Runs a pulse animation of two PulseCircles that start 0.4 s apart, centred on this object's
 * screen position plus offset. StartAnimation creates the circles, Update advances the cycle and
 * draws them, and OnDisable destroys them. Update disables the component outside programming
 * canvas mode, on the hardware page modes, or once three cycles have run. currentCount is never
 * reset, so a component that has reached the limit is disabled again on its next Update.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;
using Managers;
using Utils;

namespace UI {
	public class PulsingCircleAnimator : MonoBehaviour {

		private const int pulseCircleCount = 2;
		private const int pulseLimit = 3;
		private const float growTime = 1.5f;
		private const float pulseDelay = 0.2f;
		private const float circleDelay = 0.4f;

		float maxRadiusBase = 30f;
		float startWidth = 3.75f;
		float endWidth = 2.5f;
		public float scale = 1f;
		public bool AutoFire = true;
		public bool Running { get; private set; }


		public Vector2 offset = Vector2.zero;

		int currentCount = 0;
		float startTime;
		List<PulseCircle> pulseCircles = new List<PulseCircle>();

		public int referenceDpi;

		private float maxRadius;
		private Vector2 position = Vector2.zero;
		private CanvasContentSizeManager ccsm;

		private void Awake()
		{
			ccsm = FindObjectOfType<CanvasContentSizeManager>();
			// The radius is fixed here, so changing scale after Awake has no effect.
			this.maxRadius = maxRadiusBase * this.scale;
		}

		void Update()
		{
			Modi.ProgrammingCanvasModus uiMain;
			if(!AppManager.UIMainModus.IsInProgrammingCanvasMode(out uiMain)
				|| uiMain.EditModus.Modus is Modi.HardwarePageModus
				|| uiMain.EditModus.Modus is Modi.HardwarePageAnimationModus
				|| currentCount >= pulseLimit)
			{
				// Setting enabled to false runs OnDisable, which clears Running, so this frame
				// draws nothing.
				enabled = false;
			}

			if (Running)
			{
				float overAllTime = growTime + circleDelay;

				// One cycle lasts growTime + circleDelay + pulseDelay = 2.1 s; after that the
				// count goes up and timing starts again.
				if (overAllTime + pulseDelay < Time.time - startTime)
				{
					currentCount++;
					startTime = Time.time;
				}

				position = Camera.main.WorldToScreenPoint (transform.position + new Vector3 (offset.x, offset.y, 0f));

				for (int i = 0; i < pulseCircleCount; i++)
				{
					// Circle i lags by i × 0.4 s; for example, 1.0 s into a cycle, circle 0 has
					// 1.0 and circle 1 has 0.6. Clamping at 0 keeps a circle at radius 0 before
					// its start.
					float timeSpent = Mathf.Clamp (Time.time - startTime - (i * circleDelay), 0f, 100f);
					pulseCircles[i].DrawCircle (position, growTime, startWidth, endWidth, timeSpent);
				}
			}
		}


		void OnEnable()
		{
			// With AutoFire off, StartAnimation must be called from elsewhere before anything is
			// drawn.
			if (AutoFire)
			{
				StartAnimation ();
			}
		}

		void OnDisable()
		{
			Running = false;
			foreach (PulseCircle c in pulseCircles)
			{
				c.DestroyCircle ();
			}

			pulseCircles.Clear ();
		}

		public void StartAnimation()
		{
			for (int i = 0; i < pulseCircleCount; i++)
			{
				pulseCircles.Add (new PulseCircle ("Circle " + i, this.maxRadius, ccsm));
			}

			Running = true;
			startTime = Time.time;
		}

	}
}
