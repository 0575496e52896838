/*
 * Holds one side's identity, its bases, its build queue and its resource stock. BuildProject pays
 * first and queues the project only if the payment succeeded.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class Faction
{
    public readonly string Name;
    public readonly Color Color;
    public readonly int ID;
    public readonly List<Base> Bases = new List<Base>();
    public readonly BuildQueue BuildQueue = new BuildQueue();
    public int ResourceUnitCount { get; private set; }
    
    public Faction(string name, int id, Color color)
    {
        Name = name;
        ID = id;
        Color = color;
    }

    public bool BuildProject(BuildProject project, int cost)
    {
        if (!SpentResources(cost))
        {
            return false;
        }
        
        BuildQueue.Add(project);
        return true;
    }
    
    public void AddResources(int count)
    {
        ResourceUnitCount += count;
    }

    /// <summary>
    /// Takes count from the stock only if enough is there: with 50 units, a cost of 50 succeeds and
    /// leaves 0, while a cost of 51 fails and changes nothing.
    /// </summary>
    public bool SpentResources(int count)
    {
        if (ResourceUnitCount < count)
        {
            return false;
        }

        ResourceUnitCount -= count;
        return true;
    }

    public void AddBase(Base baseController)
    {
        Bases.Add(baseController);
    }

    public void RemoveBase(Base baseController)
    {
        Bases.Remove(baseController);
    }
}
