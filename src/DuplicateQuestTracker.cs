/*
 * Holds the last session and the last proposed island id, starting as null and -1.
 */
using UnityEngine;

public class DuplicateQuestTracker
{
    public GameSession lastSession = null;
    public int lastProposedIslandId = -1;
}
