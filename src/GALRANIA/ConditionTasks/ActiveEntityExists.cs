/*
 * Condition that is true when the current map's active entities include a non-null entity whose
 * name exactly and case-sensitively equals entityName.
 */
using UnityEngine;

using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ConditionTasks {
  public class ActiveEntityExists: ConditionTask {
    public BBParameter<string> entityName;

    protected override bool OnCheck() {
      return Engine.world.currentMap.activeEntities.FirstOrDefault(x => x != null && x.name.Equals(entityName.value)) != null;
    }
  }
}
