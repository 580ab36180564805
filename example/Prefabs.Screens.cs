/*
 * Registers the game scene's overlay prefabs and the board texture under the paths by which the
 * game loads them.
 */
using UnityEngine;

public static partial class Prefabs
{
    /// <summary>The overlays of the game scene: goals, hints, the end screens and pause.</summary>
    static partial void RegisterScreens()
    {
        Host.Register("Prefabs/Objectives", Make<GuiObjectives>("Objectives", "Objectives").gameObject);
        // Hints carries the same Objectives tag as the objectives board.
        Host.Register("Prefabs/Hints", Make<GuiHints>("Hints", "Objectives").gameObject);
        Host.Register("Prefabs/MissionFailed", Make<GuiMissionFailed>("MissionFailed", "Untagged").gameObject);
        Host.Register("Prefabs/Pause", Make<GuiPause>("Pause", "Untagged").gameObject);
        // This is a bare 465 by 500 texture, registered under its own path and not attached to any
        // component.
        Host.Register("GamePlay/LevelCompletedBoard", Art.Texture("GamePlay/LevelCompletedBoard", 465, 500));
        GuiLevelComplete levelComplete = Make<GuiLevelComplete>("LevelComplete", "Untagged");
        levelComplete.Continue = Art.Texture("Continue", 400, 200);
        levelComplete.RateUsPrefab = Make<RateUs>("RateUs", "Untagged").gameObject;
        // This loads the Shop prefab that Register set up before calling this method.
        levelComplete.RemoveAdsPrefab = Resources.Load("Prefabs/Shop") as GameObject;
        Host.Register("Prefabs/LevelComplete", levelComplete.gameObject);
        Host.Register("NoLives", Make<GuiNoLives>("NoLives", "Untagged").gameObject);
    }
}
