/*
 * Builds the menu prefabs. The panel's bars, confirm window, messages and buttons are created by
 * Child, which parents them under the panel's transform.
 */
using UnityEngine;

public static partial class Prefabs
{
    /// <summary>
    /// The menu's boards: the settings board, the settings panel (volume bars and a confirm window
    /// with its messages and buttons, as child objects) and the update board.
    /// </summary>
    static partial void RegisterMenu()
    {
        GuiSettings settings = Make<GuiSettings>("Settings", "Untagged");
        // Fill in Make leaves a Texture array alone, so the six bars, VolumeBar0 to VolumeBar5,
        // are set here.
        settings.VolumeBars = new Texture[6];
        for (int i = 0; i < settings.VolumeBars.Length; i++)
        {
            settings.VolumeBars[i] = Art.Texture("VolumeBar" + i);
        }
        Host.Register("Settings", settings.gameObject);

        SettingsUI panel = Make<SettingsUI>("SettingsPanel", "Untagged");
        panel.SoundVolumes = new GameObject[5];
        panel.MusicVolumes = new GameObject[5];
        // Indices run from 0 to 4, while the names run from 1, e.g. index 0 is SoundBar1.
        for (int i = 0; i < 5; i++)
        {
            panel.SoundVolumes[i] = Child(panel.gameObject, "SoundBar" + (i + 1));
            panel.MusicVolumes[i] = Child(panel.gameObject, "MusicBar" + (i + 1));
        }
        panel.ConfirmWindow = Child(panel.gameObject, "ConfirmWindow");
        // The order of these names sets each message's index in ConfirmMessages.
        string[] messages = { "ConfirmLogout", "ConfirmLoad", "PleaseWait", "Saved", "Loaded", "Failed" };
        panel.ConfirmMessages = new GameObject[messages.Length];
        for (int i = 0; i < messages.Length; i++)
        {
            // The messages are parented under the confirm window, not directly under the panel.
            panel.ConfirmMessages[i] = Child(panel.ConfirmWindow, messages[i]);
        }
        panel.ConfirmYesButton = Child(panel.ConfirmWindow, "Yes");
        panel.ConfirmNoButton = Child(panel.ConfirmWindow, "No");
        panel.ConfirmcloseButton = Child(panel.ConfirmWindow, "Close");
        Host.Register("SettingsPanel", panel.gameObject);

        Host.Register("Updates", Make<Updates>("Updates", "Untagged").gameObject);
    }

    /// <summary>
    /// Creates an object named name through Host.Prefab and sets its parent to parent's transform.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = Host.Prefab(name);
        child.transform.parent = parent.transform;
        return child;
    }
}
