/*
 * Holds the joints of one wire chain: a connector at each end and the pieces between them, in
 * order from start to end.
 */
using System.Collections.Generic;
using UnityEngine;

public class WireData {
    public ConfigurableJoint StartJoint;
    public ConfigurableJoint EndJoint;
    public List<ConfigurableJoint> PartJoints = new List<ConfigurableJoint>();

    public void Clear() {
        if(StartJoint != null) {
            // Destroys whole game objects, not just the joints, and empties the list so the same
            // instance can be filled again.
            GameObject.Destroy(StartJoint.gameObject);
        }
        if(EndJoint != null) {
            GameObject.Destroy(EndJoint.gameObject);
        }
        if(PartJoints != null) {
            for(int i = 0; i < PartJoints.Count; i++) {
                GameObject.Destroy(PartJoints[i].gameObject);
            }
            PartJoints.Clear();
        }
    }

    /// <summary>
    /// Counts only the pieces, not the two connectors.
    /// </summary>
    public int Count() {
        return PartJoints.Count;
    }
}
