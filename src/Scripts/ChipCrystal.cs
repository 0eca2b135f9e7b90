/*
 * A crystal chip that overrides trigger collisions and random rotation with nothing, so splashes
 * and dins leave it untouched.
 */
using UnityEngine;

public class ChipCrystal : ChipSimple {
    
    public override void OnTriggerEnter (Collider other) {
        
    }

    public override void RandomRotate() {
        
    }

}
