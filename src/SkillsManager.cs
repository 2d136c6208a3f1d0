/*
 * Builds the table of available skills at construction and serves them by SkillType. Only
 * MagnetArea is registered.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillsManager
{
    public SkillsManager()
    {
        RegisterSkills();
    }

    private IDictionary<SkillType, Skill> Skills { get; set; }

    private void RegisterSkills()
    {
        Skills = new Dictionary<SkillType, Skill>();
        // Ten prices give a maximum of 10 points. At 0 points the next price is 20, and at 10
        // points Price is null.
        Skills[SkillType.MagnetArea] = new Skill(
                Constants.VirtualSkillId(SkillType.MagnetArea), SkillType.MagnetArea,
                Strings.Get(StringsKeys.MagnetDisplayName),
                new[] { 20, 40, 60, 100, 180, 320, 580, 1040, 1880, 7500 }
            );
    }

    public Skill this[SkillType skillType]
    {
        get
        {
            // Asking for an unregistered SkillType throws KeyNotFoundException.
            return Skills[skillType];
        }
    }
}
