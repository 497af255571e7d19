/*
 * Keeps a new-mail marker in sync with the session. Start subscribes to the mail channel and
 * checks once, each read message rechecks, and Update bobs the marker while it is visible.
 */
using UnityEngine;

public class MailChecker : MonoBehaviour, ObserverEngine.ObserverListener {
    public SpriteRenderer newMailSprite;
    
    public void Receive(ObserverEngine.ObserverMessage message) {
        if (message.key == Mail.MAIL_READ_MSG_KEY)
            CheckEnableMail();
    }

    public void CheckEnableMail(){
        if(Profile.getInstance().activeSession.getNewMail() != null) {
            this.newMailSprite.gameObject.SetActive(true);
            // Draw two orders above this object's own sprite, on the same sorting layer.
            this.newMailSprite.sortingOrder = this.GetComponent<SpriteRenderer>().sortingOrder + 2;
            this.newMailSprite.sortingLayerID = this.GetComponent<SpriteRenderer>().sortingLayerID;
        } else {
            this.newMailSprite.gameObject.SetActive(false);
        }
    }

    public static void ReceiveMail(Mail mail) {
        // Mail is shown only after the interaction menu finishes closing.
        BuildingInteractionMenu.activeMenu.CloseMenu(() => { LocalMapScene.instance.ShowMail(mail); });
    }

    private void Start(){
        SingletonTemplate<ObserverEngine>.instance.AddListener(Mail.MAIL_CHANNEL_KEY, this);
        this.CheckEnableMail();
    }

    private void Update(){
        if(this.newMailSprite.gameObject.activeInHierarchy){
            // A speed of 2·sin(2t) units per second gives an offset swinging one unit either way,
            // repeating every π seconds.
            this.newMailSprite.transform.localPosition += new Vector3(0, Mathf.Sin(Time.realtimeSinceStartup * 2) * 2 * Time.deltaTime);
        }
    }
}
