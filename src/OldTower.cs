using UnityEngine;
using UnityEngine.UI;

//Old tower is the lighthouse in the map. You know, the one in the very very center of the
//map. Don't worry!! I thought it was confusing too.
public class OldTower : MonoBehaviour, ObserverEngine.ObserverListener {
    //Channel for build progress
    public const string BUILD_PROGRESS_MSG = "buildprogress";
    /// <summary>
    /// The channel name differs from the message key BUILD_PROGRESS_MSG; senders must use both.
    /// </summary>
    public const string BUILD_PROGRESS_CHANNEL = "lighthouse";
    //Sprite references for each upgrade stage
    public Sprite[] upgradeLevels;

    public BasicAnimation[] upgradeAnimations;

    SpriteRenderer sr;

    public void Receive(ObserverEngine.ObserverMessage message) {
        //Refresh the tower as the upgrade level changes
        if (message.key == BUILD_PROGRESS_MSG) {
            Refresh((int)message.data[0], true);
        }
    }

    void Awake() {
        sr = GetComponent<SpriteRenderer>();
        BuildLighthouseWincondition condition = (Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) as BuildLighthouseWincondition);
        if (condition != null) {
            // Saved progress is applied on load without animation or sound.
            Refresh(condition.progress, false);
        }
        SingletonTemplate<ObserverEngine>.instance.AddListener(BUILD_PROGRESS_CHANNEL, this);
    }
    
    //Refresh causes the lighthouse to update on the current upgrade.
    void Refresh(int lvl, bool playAnimation) {
        // The animation for level n sits at index n-1, one behind the sprite array. When no
        // animation is set there, or none is wanted, the level's sprite is set directly.
        if (playAnimation && upgradeAnimations.Length > lvl - 1 && upgradeAnimations[lvl - 1] != null) {  
           MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.buildingDoneBuilt, 1f, 1f, 1, true, false);
           upgradeAnimations[lvl - 1].enabled = true;
        }
        else {
            sr.sprite = upgradeLevels[lvl];
        }
    }
}
