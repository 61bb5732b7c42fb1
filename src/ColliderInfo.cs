/*
 * Tags a collider with its snap area; Start caches that collider and the first block view under
 * its parent.
 */
using Model;
using UnityEngine;

[System.Serializable]
public class ColliderInfo : MonoBehaviour
{
	public SnapArea SnapArea;

	private void Start() {
		Collider2D = GetComponent<Collider2D>();
		BlockView = transform.parent.GetComponentInChildren<Views.BlockView>();
	}
	
	public Collider2D Collider2D { get; private set; }

	public Views.BlockView BlockView { get; private set; }
}
