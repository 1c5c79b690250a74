/*
 * Adds a voice-selection panel to the game's title menu. Init registers English hover descriptions
 * and prepares a prefab loaded from an asset bundle beside the plugin, giving each of its four
 * buttons, B1 to B4, a shared panel sprite, an HGButton, a hover token and a VoiceChanger. AddUI
 * runs after the main menu's own Start, places a copy of that prefab under the title menu's
 * SafeZone, points every button's hover text at the menu's description box, and wires each click
 * to its VoiceChanger. VoiceChanger picks the setting it controls from its object's name, advances
 * that setting's index, reloads the voice, plays a sample line and relabels the button. AddUI
 * relies on the prefab that Init has already loaded.
 */
using RoR2;
using RoR2.UI;
using R2API.Utils;
using System.IO;
using UnityEngine;
using MonoMod.RuntimeDetour;
using System;
using RoR2.UI.MainMenu;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.AddressableAssets;
using R2API;
using VoiceActedMithrix;

namespace VoiceActedMithrix.UI
{
    class UIManager
    {
        /// <summary>
        /// Kept in a static field, so the bundle stays loaded for as long as the mod runs.
        /// </summary>
        private static AssetBundle bundle;
        /// <summary>
        /// Set up once in RegisterPrefab, so every copy made by AddUI already carries the added
        /// components.
        /// </summary>
        private static GameObject prefab;
        /// <summary>
        /// Replaced each time the main menu starts and a new copy is placed.
        /// </summary>
        private static GameObject instance;
        /// <summary>
        /// One ColorBlock shared by all four HGButtons, so they tint alike on hover, press and
        /// disable.
        /// </summary>
        private static UnityEngine.UI.ColorBlock colors = new ColorBlock
        {
            colorMultiplier = 1f,
            disabledColor = new Color(0.254f, 0.2f, 0.2f, 0.713f),
            highlightedColor = new Color(0.988f, 1f, 0.693f, 0.733f),
            normalColor = new Color(0.327f, 0.402f, 0.471f, 1f),
            pressedColor = new Color(0.739f, 0.754f, 0.444f, 0.984f),
            selectedColor = new Color(0.988f, 1f, 0.693f, 0.733f)
        };
        private static Sprite sprite;

        private const string BUNDLE_NAME = "vamithrixbundle";
        private const string FOLDER_NAME = "vamr_assets";

        internal static void Init()
        {
            RegisterTokens();
            RegisterPrefab();
        }

        private static void RegisterPrefab()
        {
            // The path is the plugin's own directory, then vamr_assets, then vamithrixbundle.
            var bundlePath = Path.Combine(Path.GetDirectoryName(VoiceActedMithrix.PInfo.Location), FOLDER_NAME, BUNDLE_NAME);
            bundle = AssetBundle.LoadFromFile(bundlePath);


            // The changes below are made to the loaded prefab asset itself, not to a scene copy.
            prefab = bundle.LoadAsset<GameObject>("VoiceSelectionPanel");

            var b1 = prefab.transform.Find("Canvas/B1").gameObject;
            var b2 = prefab.transform.Find("Canvas/B2").gameObject;
            var b3 = prefab.transform.Find("Canvas/B3").gameObject;
            var b4 = prefab.transform.Find("Canvas/B4").gameObject;

            var i1 = b1.GetComponent<Image>();
            var i2 = b2.GetComponent<Image>();
            var i3 = b3.GetComponent<Image>();

            // WaitForCompletion blocks until the sprite has loaded, and the chained assignment
            // gives all four images that same sprite.
            b4.GetComponent<Image>().sprite = i3.sprite = i2.sprite = i1.sprite = Addressables.LoadAssetAsync<Sprite>("RoR2/Base/UI/texUICleanPanel.png").WaitForCompletion();

            // The hover token for each button must describe the voice that the VoiceChanger case
            // of the same name (B1 to B4) cycles.
            ModifyButton(b1).hoverToken = "VMR_TITLE_MITHRIXVOICE_DESC";
            ModifyButton(b2).hoverToken = "VMR_TITLE_FALSESONVOICE_DESC";
            ModifyButton(b3).hoverToken = "VMR_TITLE_SOLUSVOICE_DESC";
            ModifyButton(b4).hoverToken = "VMR_TITLE_ECHOVOICE_DESC";
        }

        /// <summary>
        /// Puts the button's existing Image in place as the target graphic and returns the HGButton
        /// so the caller can set its hover token.
        /// </summary>
        private static HGButton ModifyButton(GameObject button)
        {
            button.AddComponent<VoiceChanger>();
            var hgButton = button.AddComponent<HGButton>();
            hgButton.targetGraphic = button.GetComponent<Image>();
            // A button is selected as soon as the pointer enters it and is submitted when the
            // pointer is released.
            hgButton.selectOnPointerEnter = true;
            hgButton.submitOnPointerUp = true;
            hgButton.updateTextOnHover = true;
            hgButton.allowAllEventSystems = true;
            hgButton.colors = colors;

            button.AddComponent<LanguageTextMeshController>();

            return hgButton;
        }

        private static void RegisterTokens()
        {
            LanguageAPI.Add("VMR_TITLE_MITHRIXVOICE_DESC", "Cycle through which voice actor to use for the Mithrix voice.", "en");
            LanguageAPI.Add("VMR_TITLE_FALSESONVOICE_DESC", "Cycle through which voice actor to use for the False Son voice.", "en");
            LanguageAPI.Add("VMR_TITLE_SOLUSVOICE_DESC", "Cycle through which voice actor to use for the Solus Heart voice.", "en");
            LanguageAPI.Add("VMR_TITLE_ECHOVOICE_DESC", "Cycle through which voice actor to use for the Echo voice", "en");
        }

        /// <summary>
        /// Matches the hook signature for MainMenuController.Start. The original method runs first,
        /// so the menu hierarchy exists before it is searched.
        /// </summary>
        internal static void AddUI(On.RoR2.UI.MainMenu.MainMenuController.orig_Start orig, RoR2.UI.MainMenu.MainMenuController self)
        {
            orig.Invoke(self);

            var safeZone = self.transform.Find("MENU: Title/TitleMenu/SafeZone");
            // If the menu has no SafeZone at this path, no panel is added for this menu instance.
            if (safeZone == null) return;

            instance = GameObject.Instantiate(prefab, safeZone);

            // The copy keeps its children's names, so the same paths used on the prefab find the
            // configured buttons here.
            var b1 = instance.transform.Find("Canvas/B1").gameObject;
            var b2 = instance.transform.Find("Canvas/B2").gameObject;
            var b3 = instance.transform.Find("Canvas/B3").gameObject;
            var b4 = instance.transform.Find("Canvas/B4").gameObject;

            HGButton b1HGButton = b1.GetComponent<HGButton>();
            VoiceChanger b1Component = b1.GetComponent<VoiceChanger>();

            HGButton b2HGButton = b2.GetComponent<HGButton>();
            VoiceChanger b2Component = b2.GetComponent<VoiceChanger>();

            HGButton b3HGButton = b3.GetComponent<HGButton>();
            VoiceChanger b3Component = b3.GetComponent<VoiceChanger>();

            HGButton b4HGButton = b4.GetComponent<HGButton>();
            VoiceChanger b4Component = b4.GetComponent<VoiceChanger>();

            // All four buttons share the menu's one description text, so hovering any of them
            // replaces it with that button's hover token.
            b1HGButton.hoverLanguageTextMeshController = b2HGButton.hoverLanguageTextMeshController = b3HGButton.hoverLanguageTextMeshController = b4HGButton.hoverLanguageTextMeshController = safeZone.Find("GenericMenuButtonPanel/JuicePanel/DescriptionPanel, Naked/ContentSizeFitter/DescriptionText").GetComponent<LanguageTextMeshController>();

            // Each lambda captures its own button's VoiceChanger. Passing true makes a click
            // advance the setting rather than only refresh the label.
            b1HGButton.onClick.AddListener(() => b1Component.UpdateText(true));
            b2HGButton.onClick.AddListener(() => b2Component.UpdateText(true));
            b3HGButton.onClick.AddListener(() => b3Component.UpdateText(true));
            b4HGButton.onClick.AddListener(() => b4Component.UpdateText(true));
        }
    }

    /// <summary>
    /// Drives one voice button: its object name picks which configured voice index it reads, cycles
    /// and displays.
    /// </summary>
    public class VoiceChanger : MonoBehaviour
    {
        private static string MithrixPreface = "Mithrix Voice: ";
        private static string FalseSonPreface = "False Son Voice: ";
        private static string SolusHeartPreface = "Solus Heart Voice: ";
        private static string EchoPreface = "Echo Voice: ";

        /// <summary>
        /// Display names indexed by the configured value, so that value must be 0 or 1 for these
        /// two-entry tables.
        /// </summary>
        private static String[] voiceMapM = new String[] { "ActorAlpha", "ActorBeta" };
        private static String[] voiceMapFS = new String[] { "ActorGamma", "ActorBeta" };
        private static String[] voiceMapSH = new String[] { "ActorDelta", "ActorEpsilon" };
        private static String[] voiceMapEP = new String[] { "ActorBeta", "ActorAlpha" };

        private static string BrotherSampleString = "BROTHER_SAMPLE";
        private static string FalseSonSampleString = "FALSESON_SAMPLE";
        private static string SolusSampleString = "SOLUS_SAMPLE";
        private static string EchoSampleString = "PROVI_SAMPLE";

        private string voiceTarget;
        private Text textAsset;

        void Start()
        {
            // On the placed copy, only the root object gets a "(Clone)" suffix, so the button's
            // child name still reads B1 to B4.
            voiceTarget = gameObject.name;
            textAsset = transform.Find("Text").GetComponent<Text>();
            // Passing false shows the current setting without changing it, so the label is correct
            // when the menu opens.
            UpdateText(false);
        }

        /// <summary>
        /// An object named anything other than B1 to B4 matches no case, and the label is left
        /// unchanged.
        /// </summary>
        public void UpdateText(bool changeConfig)
        {
            switch (voiceTarget)
            {
                case "B1":
                    if (changeConfig)
                    {
                        // The value wraps within the table length: 0 becomes 1, and 1 becomes (1 +
                        // 1) % 2 = 0. The voice is reloaded before the sample for the new index is
                        // played.
                        Configuration.MithrixVoice.Value = (Configuration.MithrixVoice.Value + 1) % voiceMapM.Length;
                        VoiceActedMithrix.LoadBrotherVoice();
                        PlaySampleLine(Configuration.MithrixVoice.Value, BrotherSampleString);
                    }
                    textAsset.text = MithrixPreface + voiceMapM[Configuration.MithrixVoice.Value];
                    // This also runs on the Start refresh, so the matching string is applied when
                    // the menu opens, not only on a click.
                    if (Configuration.MithrixVoice.Value == 0)
                        VoiceActedMithrix.HereticKurskanFix("Kur-skan");
                    else
                        VoiceActedMithrix.HereticKurskanFix("Heretic");
                    break;
                case "B2":
                    if (changeConfig)
                    {
                        Configuration.FalseSonVoice.Value = (Configuration.FalseSonVoice.Value + 1) % voiceMapFS.Length;
                        VoiceActedMithrix.LoadFalseSonVoice();
                        PlaySampleLine(Configuration.FalseSonVoice.Value, FalseSonSampleString);
                    }
                    textAsset.text = FalseSonPreface + voiceMapFS[Configuration.FalseSonVoice.Value];
                    break;
                case "B3":
                    if (changeConfig)
                    {
                        Configuration.SolusHeartVoice.Value = (Configuration.SolusHeartVoice.Value + 1) % voiceMapSH.Length;
                        VoiceActedMithrix.LoadSolusHeartVoice();
                        PlaySampleLine(Configuration.SolusHeartVoice.Value, SolusSampleString);
                    }
                    textAsset.text = SolusHeartPreface + voiceMapSH[Configuration.SolusHeartVoice.Value];
                    break;
                case "B4":
                    if (changeConfig)
                    {
                        Configuration.EchoVoice.Value = (Configuration.EchoVoice.Value + 1) % voiceMapEP.Length;
                        VoiceActedMithrix.LoadEchoVoice();
                        PlaySampleLine(Configuration.EchoVoice.Value, EchoSampleString);
                    }
                    textAsset.text = EchoPreface + voiceMapEP[Configuration.EchoVoice.Value];
                    break;
            }
        }

        private void PlaySampleLine(int index, string token)
        {
            // The event name is built from the index and the token. For example, index 1 with
            // BROTHER_SAMPLE gives "VAMR_1_BROTHER_SAMPLE". It is posted on the button's own game
            // object, as Camera.current is null outside a camera's render callbacks.
            AkSoundEngine.PostEvent(string.Format("VAMR_{0}_{1}", index, token), gameObject);
        }
    }
}
