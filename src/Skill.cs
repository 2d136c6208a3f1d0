/*
 * An upgradeable skill whose level (Points) persists in PlayerPrefs under its Id. The price list's
 * length caps the level, and Price gives the cost of the next point, or null once maxed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill
{
    public Skill(
        string id, SkillType skillType, string name, IList<int> priceByPoints)
    {
        Id = id;
        SkillType = skillType;
        Name = name;
        PriceByPoints = priceByPoints;

        // Level is read once at construction; a missing key means level 0.
        Points = PlayerPrefs.GetInt(Id, 0);
    }

    public string Id { get; private set; }

    public SkillType SkillType { get; private set; }

    public string Name { get; private set; }

    public IList<int> PriceByPoints { get; private set; }

    public int Points { get; private set; }

    public int? Price
    {
        get
        {
            if (Points >= PriceByPoints.Count)
            {
                return null;
            }
            return PriceByPoints[Points];
        }
    }

    public int MaxPoints
    {
        get
        {
            return PriceByPoints.Count;
        }
    }

    public void AddPoint()
    {
        // The level is re-read from PlayerPrefs before incrementing, so the stored value is the
        // base, and Mathf.Min keeps the level at most MaxPoints.
        Points = PlayerPrefs.GetInt(Id, 0);

        Points++;
        Points = Mathf.Min(MaxPoints, Points);
        PlayerPrefs.SetInt(Id, Points);
        PlayerPrefs.Save();
    }
}
