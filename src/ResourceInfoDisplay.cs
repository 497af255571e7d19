/*
 * Keeps one resource counter matched to the active session: Awake shows the current amount of
 * rType and subscribes to the observer, and Receive updates the counter from resource messages for
 * that same type, reading the new value from data[2].
 */
using UnityEngine;

public class ResourceInfoDisplay : MonoBehaviour,ObserverEngine.ObserverListener
{
    public AnimatedTextIncrease displayText;
    public ResourceHolder.RESOURCE_TYPE rType;
    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == "resource" && (ResourceHolder.RESOURCE_TYPE)message.data[0] == rType)
        {
            displayText.SetValue((int)message.data[2]);
        }
    }

    private void Awake()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("resources",this);
        displayText.SetValue(Profile.getInstance().activeSession.resources.GetValue(rType));
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
