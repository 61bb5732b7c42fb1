/*
 * Destroys its own GameObject as soon as animator layer 0 reaches the state named "Done".
 */
using UnityEngine;

namespace UI {
	public class PoofEffect : MonoBehaviour {

		private Animator animator;

		private void Awake () {
			animator = GetComponent<Animator> ();
		}

		private void Update () {

			if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Done")) {
				Destroy (gameObject);
			}
		}
	}
}
