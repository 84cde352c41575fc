/// <summary>
/// Maps each power-up category to the four powers it can hand out, and PowerUpSpawner indexes into
/// this list when it spawns. A new array is built on every call, so callers may keep or change the
/// result freely. Any category not listed here gets null, so every type assigned to a spawner needs
/// a case.
/// </summary>
public static class PowerUpTypeEnum_Extenstion
{
    public static PowerUpEnum[] GetPowerUps(this PowerUpTypeEnum e)
    {
        switch (e)
        {
            case PowerUpTypeEnum.WEAPON:
                    return new[]
                    {
                        PowerUpEnum.LANCE_ROQUETTE,
                        PowerUpEnum.LANCE_FLAMME,
                        PowerUpEnum.GOLDEN_GUN,
                        PowerUpEnum.HEAVY_MACHINE_GUN
                    };

            case PowerUpTypeEnum.BONUS:
                    return new[]
                    {
                        PowerUpEnum.HEAL,
                        PowerUpEnum.SPEED,
                        PowerUpEnum.AMMO,
                        PowerUpEnum.VISION
                    };

            case PowerUpTypeEnum.ULTIMATE:
                    return new[]
                    {
                        PowerUpEnum.BERSERKER,
                        PowerUpEnum.TANK,
                        PowerUpEnum.ROGUE,
                        PowerUpEnum.GHOST

                    };
        }

        return null;
    }
}
