/*
 * Maps each specialization to a gameplay bonus, skill branch choices, a display name, a sprite and
 * a description. ATTAQUE, RESISTANCE and UTILITAIRE each add one -0.25 POURC stat to the
 * gladiator's skill system, and NONE adds nothing. Unmatched values fall back to "Apprentice",
 * sprite 0 and an empty description, while NONE has its own description text.
 */
using UnityEngine;

public static class SpecializationEnum_Extension
{
    public static void AddBonus(this SpecializationEnum spe, Gladiator author) {
        switch (spe) {
            case SpecializationEnum.ATTAQUE:
                // The meaning of the final true argument is decided inside DTCModifierStat.
                author.SkillSystem.AddModifier(new DTCModifierStat(ModifierStatType.BULLET_BURN, BasicModifierStat_UpdateType.POURC, -0.25f, -0.25f, true));
                break;
            case SpecializationEnum.RESISTANCE:
                author.SkillSystem.AddModifier(new DTCModifierStat(ModifierStatType.REGENERATION_DELAY, BasicModifierStat_UpdateType.POURC, -0.25f, -0.25f, true));
                break;
            case SpecializationEnum.UTILITAIRE:
                author.SkillSystem.AddModifier(new DTCModifierStat(ModifierStatType.DASH_DELAY, BasicModifierStat_UpdateType.POURC, -0.25f, -0.25f, true));
                break;
        }
    }

    public static int[] GetSkillBranchs(this SpecializationEnum spe) {
        switch (spe) {
            case SpecializationEnum.NONE:
                // The array is sized to SKILL_BRANCH_COUNT but only three entries are written, so
                // the count must be at least 3. They are three consecutive branches that wrap
                // around: with a count of 3 and a roll of 2, the result is {2, 0, 1}.
                int[] branches = new int[GameData.SKILL_BRANCH_COUNT];
                // Unity's integer Random.Range excludes the upper bound, so the roll is 0 to count
                // - 1.
                branches[0] = Random.Range(0, GameData.SKILL_BRANCH_COUNT);
                branches[1] = (branches[0] + 1) % GameData.SKILL_BRANCH_COUNT;
                branches[2] = (branches[1] + 1) % GameData.SKILL_BRANCH_COUNT;
                return branches;
            case SpecializationEnum.ATTAQUE:
                // A specialization returns its own branch index twice.
                return new int[2] { 0, 0 };
            case SpecializationEnum.RESISTANCE:
                return new int[2] { 1, 1 };
            case SpecializationEnum.UTILITAIRE:
                return new int[2] { 2, 2 };
            default:
                // Any unlisted value gets an empty array.
                return new int[] { };
        }
    }

    public static string GetName(this SpecializationEnum spe) {
        switch(spe){
            case SpecializationEnum.ATTAQUE:
                return "Aggressive";
            case SpecializationEnum.RESISTANCE:
                return "Defensive";
            case SpecializationEnum.UTILITAIRE:
                return "Tactical";
        }
        return "Apprentice";
    }

    public static Sprite GetSprite(this SpecializationEnum spe) {
        switch (spe) {
            case SpecializationEnum.ATTAQUE:
                // Sprite index 0 is the fallback, and indexes 1 to 3 are the specializations, so
                // the array needs at least four entries.
                return GameData.SINGLETON.specialisationSprites[1];
            case SpecializationEnum.RESISTANCE:
                return GameData.SINGLETON.specialisationSprites[2];
            case SpecializationEnum.UTILITAIRE:
                return GameData.SINGLETON.specialisationSprites[3];
        }
        return GameData.SINGLETON.specialisationSprites[0];
    }

    public static string GetDescription(this SpecializationEnum spe) {
        switch (spe) {
            case SpecializationEnum.NONE:
                return "Accessed more easily to all skills.";
            case SpecializationEnum.ATTAQUE:
                return "Less overheat.\nFocused on aggressive skills.";
            case SpecializationEnum.RESISTANCE:
                return "Faster regeneration.\nFocuses on defensive skills.";
            case SpecializationEnum.UTILITAIRE:
                return "Less dash delay.\nFocuses on movement skills.";
        }
        return string.Empty;
    }
}
