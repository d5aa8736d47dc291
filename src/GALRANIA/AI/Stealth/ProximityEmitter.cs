/*
 * Marks an object as one that ProximityDetector reacts to; it adds nothing to StealthEmitter.
 */
using UnityEngine;

namespace GALRANIA.AI.Stealth {
    public class ProximityEmitter : StealthEmitter {

    }
}
