/*
 * Keeps both resource counts in one array indexed by RESOURCE_TYPE. Every change goes through
 * ChangeResourceBy, so each change is broadcast. Save writes the counts in a fixed order that Load
 * mirrors, and Load sets the values directly without sending a message.
 */
using System.IO;

// The player's money and guild tickets; every change is announced on the "resources" channel.
public class ResourceHolder
{
    public enum RESOURCE_TYPE
    {
        GOLD = 0,
        GUILD_TICKET = 1
    }

    public const string RESOURCE_CHANNEL = "resources";
    public const string RESOURCE_MESSAGE_KEY = "resource";

    /// <summary>
    /// One slot per RESOURCE_TYPE value, so the enum's numbers must stay 0 and 1 to index it.
    /// </summary>
    private int[] values = new int[2];

    public int GetValue(RESOURCE_TYPE type)
    {
        return values[(int)type];
    }

    public bool HasMoney(double amount)
    {
        return GetValue(RESOURCE_TYPE.GOLD) >= amount;
    }

    public void ChangeMoneyBy(int amount)
    {
        ChangeResourceBy(RESOURCE_TYPE.GOLD, amount);
    }

    // message data: 0 = resource type, 1 = change, 2 = new total
    public void ChangeResourceBy(RESOURCE_TYPE type, int amount)
    {
        // The total is updated before the message is built, so data[2] already holds the new
        // amount, e.g. 100 gold changed by -30 sends -30 and 70.
        values[(int)type] += amount;
        ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(RESOURCE_MESSAGE_KEY);
        message.data[0] = type;
        message.data[1] = amount;
        message.data[2] = values[(int)type];
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(RESOURCE_CHANNEL, message);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(values[(int)RESOURCE_TYPE.GOLD]);
        writer.Write(values[(int)RESOURCE_TYPE.GUILD_TICKET]);
    }

    public void Load(BinaryReader reader, int loadedSaveVer)
    {
        values[(int)RESOURCE_TYPE.GOLD] = reader.ReadInt32();
        // Saves older than GUILD_TICKETS hold only the gold value, so the second read is skipped
        // and tickets start at 0.
        values[(int)RESOURCE_TYPE.GUILD_TICKET] = loadedSaveVer >= Profile.Version.GUILD_TICKETS ? reader.ReadInt32() : 0;
    }
}
