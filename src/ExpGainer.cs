using System.IO;

// Experience and level of the captain; each level is one skill point (Captain.GetSparePoints).
public class ExpGainer
{
    public const string EXP_CHANNEL = "EXP_GAINED";
    public const int BASE_LEVEL_EXP = 100;

    private int level;
    private float exp;

    public ExpGainer()
    {
    }

    public ExpGainer(BinaryReader reader, int loadedSaveVer)
    {
        level = reader.ReadInt32();
        exp = reader.ReadSingle();
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(level);
        writer.Write(exp);
    }

    // message data: 0 = exp gained, 1 = level after
    public void GainExp(float amount)
    {
        exp += amount;
        while (exp >= getMaxLevelExp())
        {
            exp -= getMaxLevelExp();
            level++;
        }
        ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(EXP_CHANNEL);
        message.data[0] = amount;
        message.data[1] = level;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(EXP_CHANNEL, message);
    }

    // exp gathered within the current level
    public float getExp()
    {
        return exp;
    }

    public int getLevel()
    {
        return level;
    }

    // exp the current level takes to complete: 100 more each level
    public float getMaxLevelExp()
    {
        return BASE_LEVEL_EXP * (level + 1);
    }

    public float getLevelProgress()
    {
        return exp / getMaxLevelExp();
    }
}
