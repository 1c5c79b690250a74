/*
 * Creates the plugin's BepInEx config file and binds every user setting in it. There are four
 * integer voice choices, seven per-character mute switches and two behaviour switches, grouped
 * under the sections Voices, Voice Disable and Settings. LoadConfig has to run before any property
 * is read, because each property is null until its Bind call assigns it. Bind takes the value
 * already stored in the file for that section and key. It falls back to the default constant only
 * when the key is missing, so the constants matter only for a fresh file or a newly added key.
 */
using BepInEx;
using BepInEx.Configuration;

namespace VoiceActedMithrix
{
    internal class Configuration
    {
        /// <summary>
        /// Kept only so LoadConfig can bind entries against it; a new instance is created on each
        /// LoadConfig call.
        /// </summary>
        private static ConfigFile configFile;

        /// <summary>
        /// Voice choices are indexes into the two-entry bank file-name arrays in the plugin class,
        /// so only 0 and 1 are valid; 0 selects the first file of each pair.
        /// </summary>
        internal const int DefaultMithrixVoice = 0;
        internal const int DefaultFalseSonVoice = 0;
        internal const int DefaultSolusHeartVoice = 0;
        internal const int DefaultEchoVoice = 0;

        /// <summary>
        /// Every voice plays unless its switch is turned on.
        /// </summary>
        internal const bool DefaultDisableMithrixVoice = false;
        internal const bool DefaultDisableFalseSonVoice = false;
        internal const bool DefaultDisableSolusVoice = false;
        internal const bool DefaultDisableEchoVoice = false;
        internal const bool DefaultDisableSpexVoice = false;
        internal const bool DefaultDisableChefVoice = false;
        internal const bool DefaultDisableVultureVoice = false;

        /// <summary>
        /// By default voices come from the speaking object, and the title-screen voice UI is shown.
        /// </summary>
        internal const bool DefaultPlayerSourcedVoice = false;
        internal const bool DefaultDisplayUI = true;

        /// <summary>
        /// Each voice value is read at startup to choose which bank to load, again by the matching
        /// Load*Voice method, and on every line to build the event name. Setting Value alone does
        /// not swap a bank that is already loaded.
        /// </summary>
        internal static ConfigEntry<int> MithrixVoice { get; private set; }
        internal static ConfigEntry<int> FalseSonVoice { get; private set; }
        internal static ConfigEntry<int> SolusHeartVoice { get; private set; }
        internal static ConfigEntry<int> EchoVoice { get; private set; }

        internal static ConfigEntry<bool> DisableMithrixVoice { get; private set; }
        internal static ConfigEntry<bool> DisableFalseSonVoice { get; private set; }
        internal static ConfigEntry<bool> DisableSolusVoice { get; private set; }
        internal static ConfigEntry<bool> DisableEchoVoice { get; private set; }
        internal static ConfigEntry<bool> DisableSpexVoice { get; private set; }
        internal static ConfigEntry<bool> DisableChefVoice { get; private set; }
        internal static ConfigEntry<bool> DisableVultureVoice { get; private set; }

        internal static ConfigEntry<bool> PlayerSourcedVoice { get; private set; }
        internal static ConfigEntry<bool> DisplayUI { get; private set; }

        internal static void LoadConfig()
        {
            // The file is saved as VAMithrix.cfg in BepInEx's config folder. The true argument
            // writes it as soon as it is created, so the defaults appear on disk on first run.
            configFile = new ConfigFile(Paths.ConfigPath + "/VAMithrix.cfg", true);

            // Must stay 0 or 1, since Awake uses this value directly as an index into a two-file
            // array when picking the Mithrix bank.
            MithrixVoice = configFile.Bind(
                        "Voices",
                        "Mithrix VA",
                        DefaultMithrixVoice,
                        "Voice actor to use for Mithrix boss.  0: CalsaNex | 1: GrayLark");

            FalseSonVoice = configFile.Bind(
                        "Voices",
                        "False Son VA",
                        DefaultFalseSonVoice,
                        "Voice actor to use for False Son boss.  0: AshWren | 1: GrayLark");

            SolusHeartVoice = configFile.Bind(
                        "Voices",
                        "Solus Heart VA",
                        DefaultSolusHeartVoice,
                        "Voice actor to use for Solus Heart boss.  0: PineCrest | 1: CopperElk");

            EchoVoice = configFile.Bind(
                        "Voices",
                        "Echo VA",
                        DefaultEchoVoice,
                        "Voice actor to use for Echo boss.  0: GrayLark | 1: CalsaNex");

            // Disable switches are read each time a line is about to play, so a change takes
            // effect on the next line without reloading any bank.
            DisableMithrixVoice = configFile.Bind(
                        "Voice Disable",
                        "Disable Mithrix Voice",
                        DefaultDisableMithrixVoice,
                        "Disable Mithrix voicelines.");

            DisableFalseSonVoice = configFile.Bind(
                        "Voice Disable",
                        "Disable False Son Voice",
                        DefaultDisableFalseSonVoice,
                        "Disable False Son voicelines.");

            DisableSolusVoice = configFile.Bind(
                        "Voice Disable",
                        "Disable Solus Voice",
                        DefaultDisableSolusVoice,
                        "Disable Solus voicelines.");

            DisableEchoVoice = configFile.Bind(
                        "Voice Disable",
                        "Disable Echo Voice",
                        DefaultDisableEchoVoice,
                        "Disable Echo voicelines.");

            DisableSpexVoice = configFile.Bind(
                        "Voice Disable",
                        "Disable Spex Voice",
                        DefaultDisableSpexVoice,
                        "Disable Spex voicelines.");

            DisableChefVoice = configFile.Bind(
                        "Voice Disable",
                        "Disable CHEF Voice",
                        DefaultDisableChefVoice,
                        "Disable CHEF voicelines.");

            DisableVultureVoice = configFile.Bind(
                        "Voice Disable",
                        "Disable Vulture Voice",
                        DefaultDisableVultureVoice,
                        "Disable Vulture voicelines.");

            // Checked at each play, both when the host posts an event and when a client receives
            // one, so each machine applies its own setting.
            PlayerSourcedVoice = configFile.Bind(
                        "Settings",
                        "Use Player As Voice Source",
                        DefaultPlayerSourcedVoice,
                        "If true, the voice will source directly from the player object rather than the boss, giving more consistent volume without scaling over distance");

            // Read at startup to decide whether the UI is built, and at enable and disable to
            // decide whether the main-menu hook is added and removed.
            DisplayUI = configFile.Bind(
                        "Settings",
                        "Display Voice Changing UI",
                        DefaultDisplayUI,
                        "If false, will no longer display the UI on the title screen and will not allow changing voice without opening config file");
        }
    }
}
