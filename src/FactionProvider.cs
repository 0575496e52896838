/*
 * Shares one faction array between the objects that reference this asset. If nothing has called
 * SetFactions, the first read creates a default pair with IDs 0 and 1.
 */
using UnityEngine;

public sealed class FactionProvider : ScriptableObject
{
    private Faction[] factions; 

    public void SetFactions(Faction[] newFactions)
    {
        factions = newFactions;
    }
    
    public Faction[] Factions
    {
        get { return GetFactions(); }
    }

    private Faction[] GetFactions()
    {
        return factions ?? (factions = CreateFactions());
    }

    private Faction[] CreateFactions()
    {
        return new []
        {
            new Faction("Commander", 0, Color.green),
            new Faction("Overmind", 1, Color.red)
        };
    }
}
