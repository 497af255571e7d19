/*
 * Switches the arms between two animations. On start, the idle animation plays if the session has
 * flag "HR". Rebuild starts the building animation, and OnBuildingAnimationDone swaps it back to
 * idle.
 */
using UnityEngine;

public class GiantArms : MonoBehaviour {
    public BasicAnimation idleAnimation;
    public BasicAnimation buildingAnimation;

    public void Rebuild() {
        this.buildingAnimation.enabled = true;
    }

    public void Start() {
        if(Profile.getInstance().activeSession.hasFlag("HR")) {
            this.idleAnimation.enabled = true;
        }
    }

    private void Update() {
    }

    public void OnBuildingAnimationDone() {
        this.buildingAnimation.enabled = false;
        this.idleAnimation.enabled = true;
    }
}
