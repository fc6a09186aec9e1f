using UnityEngine;

/// <summary>
/// Maps locale, mode and time of day to the name of the battle scene to load.
/// </summary>
public class LocaleHelper
{
    // Scenes must be loadable from the SceneManager
    private static string[,,] LOCALE_MODE_TIME_TO_SCENE_NAME = new [,,]
    {
        {
            // City
            { "City_Daytime", "City" }, //Normal
            { "City_Daytime", "City" }, //Tutorial - tutorial is handled elsewhere - this scene is just a default
            { "City_Daytime", "City" }, //OneOff
            { "City_Daytime", "City" }, //Frontline
            { "City_Reinforcement", "City_Reinforcement" }, //Reinforcement
            { "City_Daytime", "City" } //Proc Gen
        },

        {
            // Factory
            { "IndustrialLevel_Day", "IndustrialLevel" }, //Normal
            { "IndustrialLevel_Day", "IndustrialLevel" }, //Tutorial - tutorial is handled elsewhere - this scene is just a default
            { "IndustrialLevel_Day", "IndustrialLevel" }, //OneOff
            { "IndustrialLevel_Day", "IndustrialLevel" }, //Frontline
            { "IndustrialLevel_Reinforcement_Night", "IndustrialLevel_Reinforcement_Night" }, //Reinforcement
            { "IndustrialLevel_Day", "IndustrialLevel" } //Proc Gen
        },

        {
            // Slum
            { "Favela_02", "Favela_01" }, //Normal
            { "Favela_02", "Favela_01" }, //Tutorial - tutorial is handled elsewhere - this scene is just a default
            { "Favela_02", "Favela_01" }, //OneOff
            { "Favela_02", "Favela_01" }, //Frontline
            { "Favela_ReinforcementLevel", "Favela_ReinforcementLevel" }, //Reinforcement
            { "Favela_02", "Favela_01" } //Proc Gen
        },

        {
            // Swamp
            { "SwampLevel", "SwampLevel_Night" }, //Normal
            { "SwampLevel", "SwampLevel_Night" }, //Tutorial - tutorial is handled elsewhere - this scene is just a default
            { "SwampLevelRepair", "SwampLevelRepair" }, //OneOff
            { "SwampLevel", "SwampLevel_Night" }, //Frontline
            { "Swamp_ReinforcementLevel", "Swamp_ReinforcementLevel" }, //Reinforcement
            { "SwampLevel", "SwampLevel_Night" } //Proc Gen
        },

        {
            // Prison
            { "PrisonLevel", "PrisonLevel_Night" }, //Normal
            { "PrisonLevel", "PrisonLevel_Night" }, //Tutorial - tutorial is handled elsewhere - this scene is just a default
            { "PrisonLevel", "PrisonLevel_Night" }, //OneOff
            { "PrisonLevel", "PrisonLevel_Night" }, //Frontline
            { "Prison_ReinforcementLevel", "Prison_ReinforcementLevel" }, //Reinforcement
            { "PrisonLevel", "PrisonLevel_Night" } //Proc Gen
        }
    };


	public static string GetLocaleSceneName(eLocale locale, eMode mode, eTimeOfDay time)
    {
        // The enum values are used as array indexes, so their order and count must match the
        // table: 5 locales, 6 modes and 2 times; other values throw.
        return LOCALE_MODE_TIME_TO_SCENE_NAME[(int)locale, (int)mode, (int)time];
	}
}
