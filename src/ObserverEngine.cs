using UnityEngine;
using System.Collections.Generic;

/*
 OBSERVER ENGINE
 This is a simple class that allows for the use of messaging channels to 
 send things from point A to point B, without connecting those things
 that would require communication between the two.
*/
public class ObserverEngine : SingletonTemplate<ObserverEngine> {

    //This is the message object
    public class ObserverMessage {

        //The key is just a indentifier for the message
        public readonly string key;
        //Dictionary of int and objects for long term storage of unknown data
        //Typically I would just use a casting for this
        public Dictionary<int, object> data;
        

        /// <summary>
        /// Data starts empty and receivers read it by position, e.g. data[0]; a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public ObserverMessage(string msgKey) {
            key = msgKey;
            data = new Dictionary<int, object>();
        }
    }

    //The abstract function for listeners
    public interface ObserverListener {
        //This function is pretty much the central point for messages -- all messages
        //must be received, and then, you just check the key, and if the key is something
        //that this listener doesn't want, just ignore it.
        void Receive(ObserverMessage message);
    }

    //You can see that observer engine is pretty much a dictionary with items being lists of listeners.
    //This is to allow multiple radios. 
    public Dictionary<string, List<ObserverListener>> listeners = new Dictionary<string,List<ObserverListener>>();

    //This function is where the item gets added to the radio. If the channel doesn't exist, it isn't found,
    //so the channel gets created. As long as the channels match up, then that's all that should be done
    public void AddListener(string channel, ObserverListener listener) {
        // Channels are created on first use. Adding the same listener twice stores it twice, and
        // it then receives each message twice.
        if (!listeners.ContainsKey(channel))
            listeners.Add(channel, new List<ObserverListener>());
        listeners[channel].Add(listener);
    }

    /// <summary>
    /// This function sends a message to every possible channel. Useful for scene loading unloading.
    /// </summary>
    /// <param name="message"></param>
    public void SendToAllChannels(ObserverMessage message) {
        // A listener on several channels receives the message once per channel. Adding a new
        // channel from inside Receive here changes the dictionary mid-enumeration and throws.
        foreach (KeyValuePair<string, List<ObserverListener>> kvp in listeners) {
            foreach (ObserverListener listener in kvp.Value) {
                listener.Receive(message);
            }
        }
    }

    //This function sends the message out. The key here is the channel key AND THAT'S IT!!!.
    //Messy -- but the key is just an unique identifier for that specific radio.
    public void SendGameMessage(string channel, ObserverMessage message) {
        if (listeners.ContainsKey(channel)) {
            // Count is re-read each pass, so listeners added during delivery are reached in this
            // same send.
            for (int i = 0; i < listeners[channel].Count; i++) {
                listeners[channel][i].Receive(message);
            }
        }
        else {
            // A channel with no registrations only logs; the message is dropped.
            Debug.LogWarning("Observer Channel Not Found: " + channel);
        }
    }
}
