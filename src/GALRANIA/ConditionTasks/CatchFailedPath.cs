/*
 * Condition that watches path results from a Seeker and turns true once enough failures land
 * inside a sliding time window. On enable it subscribes to the seeker's path callback and starts
 * an empty list. Each error path is stored with Time.time, and every check first drops entries
 * that are at least tick seconds old.
 */
using System.Collections.Generic;
using UnityEngine;

using Pathfinding;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ConditionTasks {
  [Category("Pathfinding")]
  public class CatchFailedPath: ConditionTask {
    public BBParameter<Seeker> seeker;
    public BBParameter<float> maxErrorsInTick = 5f;
    public BBParameter<float> tick = 1f;

    public struct PathError {
      public string error;
      public float errorTime;
    }

    public List<PathError> errors;

    protected override void OnEnable() {
      seeker.value.pathCallback += OnSeekerGetPath;
      
      // Because the list is recreated on each enable, errors from an earlier activation never
      // count.
      errors = new List<PathError>();
    }

    protected override void OnDisable() {
      if (seeker.value != null) {
        seeker.value.pathCallback -= OnSeekerGetPath;
      }
    }

    protected override bool OnCheck() {
      CleanupStaleErrors();
      return errors.Count >= maxErrorsInTick.value;
    }

    private void OnSeekerGetPath(Path p) {
      if (p.error) {
        errors.Add(new PathError() {
          error = p.errorLog,
          errorTime = Time.time
        });
      }
    }

    private void CleanupStaleErrors() {
      for (var i = 0; i < errors.Count; i++) {
        if (Time.time - errors[i].errorTime >= tick.value) {
          // The i-- keeps the index on the element that shifted into the removed slot. With the
          // defaults 5 and 1, five errors between t=0 and t=0.8 give true at t=0.9. At t=1.0 the
          // first error is dropped, leaving four, so the result is false.
          errors.RemoveAt(i--);
        }
      }
    }
  }
}
