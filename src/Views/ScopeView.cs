/*
 * Plain view object paired one-to-one with a Scope.
 */
using System;
using Model;
using UI;
using UnityEngine;
using Utils;

namespace Views {
		public class ScopeView {
				[Header("RectTransforms")]
				public RectTransform InnerCanvas;
				public RectTransform GhostParent;
				public RectTransform WireParent;

				public ScopeView() {
				}

				/// <summary>
				/// Links scope and view both ways; a scope that already has a view throws
				/// ArgumentException.
				/// </summary>
				public ScopeView(Scope scope) {
						if (scope.View != null) {
								throw new ArgumentException("Scope already has a view: " + scope.View);
						}
						this.Scope = scope;
						scope.View = this;
				}

				public Scope Scope { get; protected set; }

				public ScopeClickHandler ScopeClickHandler;

  }
}
