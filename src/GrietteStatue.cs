/*
 * Plays a statue's restoration. On start, it shows the restored animation if the session has the
 * flag named by RESTORATION_FLAG_CHECK. Rebuild starts the restoration animation and stores a
 * callback. OnBuildingAnimationDone switches to the restored animation and then runs that
 * callback.
 */
using UnityEngine;

public class GrietteStatue : MonoBehaviour {

    public string RESTORATION_FLAG_CHECK = string.Empty;
    public BasicAnimation restoredAnimation;
    public BasicAnimation restorationAnimation;

    private Util.VoidCallback onRebuildDone;

	public void Rebuild(Util.VoidCallback _onRebuildDone) {
        this.restorationAnimation.enabled = true;
        this.onRebuildDone = _onRebuildDone;
    }

    public void Start() {
        if(Profile.getInstance().activeSession.hasFlag(this.RESTORATION_FLAG_CHECK)) {
            this.restoredAnimation.enabled = true;
        }
    }

    private void Update() {
    }

    public void OnBuildingAnimationDone() {
        this.restorationAnimation.enabled = false;
        this.restoredAnimation.enabled = true;
        // The callback is optional. If Rebuild was never called, none is stored and this step is
        // skipped.
        if(this.onRebuildDone != null) {
            this.onRebuildDone.Invoke();
        }
    }
}
