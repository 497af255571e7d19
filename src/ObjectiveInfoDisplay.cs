/*
 * Shows the current objective text and keeps win-condition progress in step with game messages.
 * Awake hides the display when the map has no win condition. Otherwise it subscribes to the
 * objectives channel plus one channel per active major goal, and seeds the starting progress.
 * Receive maps each message key to one condition, updates that condition's progress and then
 * redraws through Refresh. Refresh shows the tutorial step name until the tutorial is completely
 * over.
 */
using UnityEngine;
using TMPro;

public class ObjectiveInfoDisplay : MonoBehaviour, ObserverEngine.ObserverListener {
    public TextMeshProUGUI displayText;

    Wincondition activeCondition;

    public const string OBJECTIVE_CHANNEL = "objectives";
    public const string REFRESH_MSG = "objrefresh";

    /// <summary>
    /// Tutorial steps are compared as ints, so any step ordered before TUTORIAL_OVER_COMPLETELY
    /// shows its translated name instead of goal progress.
    /// </summary>
    public void Refresh() {
        Profile p = Profile.getInstance();
        if ((int)p.activeSession.tutorialStep < (int)GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY)
        {
            displayText.text = TranslationHandler.Translate(p.activeSession.GetTutorialStepName());
        }
        else
        {
            displayText.text = p.activeSession.currentMap.gamemodeSettings.wincondition.getProgress(Profile.getInstance().activeSession);
        }
    }

    /// <summary>
    /// Each recognised key updates exactly one condition, and message.data[0] must hold a boxed int
    /// or the cast throws. Unrecognised keys change nothing but still trigger a Refresh.
    /// </summary>
    public void Receive(ObserverEngine.ObserverMessage message) {
        Profile p = Profile.getInstance();
        if (message.key == "resource") {
            // GET_RICH progress is set to the current gold total rather than incremented.
            p.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.GET_RICH).SetProgress(Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        }
        else if (message.key == "apples")
        {
            // Apples add to the running total, so a message handled twice counts twice.
            p.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER).AddToProgress((int)message.data[0]);
        }
        else if (message.key == OldTower.BUILD_PROGRESS_MSG) {
            p.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).SetProgress((int)message.data[0]);
     
        }
        else if (message.key == "br") {
            // Planting is recorded by setting progress to 1 rather than adding to it.
            p.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.PLANT_PLANTS).SetProgress(1);
        }
        Refresh();
    }

    // Use this for initialization
    void Awake() {
        Profile p = Profile.getInstance();
        activeCondition = p.activeSession.currentMap.gamemodeSettings.wincondition;
        if (p.activeSession.currentMap.gamemodeSettings.wincondition == null ||
            p.activeSession.currentMap.gamemodeSettings.wincondition.conditionType == Wincondition.ConditionType.NONE) {
            // The display is disabled before any listener is registered, so a map without a goal
            // never receives objective messages here.
            gameObject.SetActive(false);
            return;
        }
        SingletonTemplate<ObserverEngine>.instance.AddListener(OBJECTIVE_CHANNEL, this);
        if (p.activeSession.GetMajorGoal(Wincondition.ConditionType.GET_RICH) != null) {
            SingletonTemplate<ObserverEngine>.instance.AddListener("resources", this);
            // Gold is pushed in right away, so the first Refresh shows the current amount before
            // any resource message arrives.
            p.activeSession.GetMajorGoal(Wincondition.ConditionType.GET_RICH).SetProgress(Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        }
        if (p.activeSession.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER) != null) {
            SingletonTemplate<ObserverEngine>.instance.AddListener("monster", this);
        }
        if (p.activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) != null) {
            SingletonTemplate<ObserverEngine>.instance.AddListener(OldTower.BUILD_PROGRESS_CHANNEL, this);
        }
        if (p.activeSession.GetMajorGoal(Wincondition.ConditionType.PLANT_PLANTS) != null) {
            SingletonTemplate<ObserverEngine>.instance.AddListener("botanical", this);
        }
        if (p.activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS) != null)
        {
            (p.activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS) as SupplyInnsCondition).RefreshProgress(Profile.getInstance().activeSession);
        }
        Refresh();
    }
}
