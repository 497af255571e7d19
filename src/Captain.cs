/*
 * Holds the captain's experience and skill levels and weighs them as skill points: each level
 * earns one point and each skill level spends one.
 */
using System.IO;

public class Captain
{
    public ExpGainer captainExp;
    public GameSkills gameSkills;

    public Captain() 
    {
        captainExp = new ExpGainer();
        gameSkills = new GameSkills();
    }

    public Captain(BinaryReader reader, int loadedSaveVer)
    {
        // Reads the experience and then the skills, the same order Save writes them.
        captainExp = new ExpGainer(reader, loadedSaveVer);
        gameSkills = new GameSkills();
        gameSkills.Load(reader, loadedSaveVer);
    }

    public void Save(BinaryWriter writer)
    {
        captainExp.Save(writer);
        gameSkills.Save(writer);
    }

    public int GetSparePoints()
    {
        // With level 5 and skill levels summing to 3, two points are spare; the result goes
        // negative if skill levels exceed the level.
        return captainExp.getLevel() - gameSkills.totalSkillLevel();
    }

    public bool HasSparePoints()
    {
        return captainExp.getLevel() > gameSkills.totalSkillLevel();
    }
}
