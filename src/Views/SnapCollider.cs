/*
 * Feeds 2D trigger contacts to the Snap found in this object's children as snap candidates. The
 * trigger callbacks only queue the other collider. LateUpdate then applies all queued additions
 * before all queued removals and clears both lists, so candidates change once per frame. Colliders
 * without a ColliderInfo are ignored, and so is every contact when no Snap was found.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using Model;
using Messaging;

namespace Views {
  public class SnapCollider : MonoBehaviour {
    private Snap thisSnap;
    private List<Collider2D> collidersToAdd = new List<Collider2D>();
    private List<Collider2D> collidersToRemove = new List<Collider2D>();

    private void Start() {
      thisSnap = GetComponentInChildren<Snap>();
    }


    private void LateUpdate() {
      // Add Snap candidate collision requests to the SnapCollider.
      foreach (var coll in collidersToAdd) {
        // Colliders destroyed since they were queued compare equal to null through Unity's
        // overloaded equality, so they are skipped.
        if (coll != null) {
          SetSnapCandidate(coll);
        }
      }
      collidersToAdd.Clear();

      // Remove Snap candidate collision requests to the SnapCollider.
      foreach (var coll in collidersToRemove) {
        if (coll != null) {
          RemoveSnapCandidate(coll);
        }
}
      // Cleared after processing, so each trigger event is handled once.
      collidersToRemove.Clear();
    }
      
      
    private void OnTriggerEnter2D(Collider2D staticViewBodyCollider) {
      collidersToAdd.Add(staticViewBodyCollider);
    }
    private void OnTriggerExit2D(Collider2D staticViewBodyCollider) {
      collidersToRemove.Add(staticViewBodyCollider);
    }
    
    private void SetSnapCandidate(Collider2D staticViewBodyCollider) {
      var thisColliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
      
      // The ColliderInfo test is false when the component is missing or destroyed.
      if (thisColliderInfo && thisSnap != null) {
        SnapArea toSnapArea = thisColliderInfo.SnapArea;
        thisSnap.AddSnapCandidateView(thisColliderInfo, toSnapArea);
      }   
    }

    private void RemoveSnapCandidate(Collider2D staticViewBodyCollider) { 
      var thisColliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
      if (thisColliderInfo && thisSnap != null) {
        thisSnap.RemoveSnapCandidateView(thisColliderInfo);
      }
    }
  }
}
