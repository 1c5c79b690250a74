using RoR2;
using RoR2.CharacterSpeech;
using RoR2.UI;
using RoR2.UI.MainMenu;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using R2API.Networking;
using static RoR2.CharacterSpeech.CharacterSpeechController;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Plays BepInEx and the game around the plugin. Each call does only what the game or BepInEx
    /// would; the plugin's own hooks and components do the rest.
    /// </summary>
    public sealed class Host : IDisposable
    {
        private readonly List<GameObject> made = new List<GameObject>();
        private readonly Dictionary<string, CharacterSpeechController> speakers = new Dictionary<string, CharacterSpeechController>();
        private readonly GameObject plugin;
        private Transform panel;
        private LanguageTextMeshController description;
        private OverrideFightBase vultureFight;

        /// <summary>What BepInEx and the game do before any command: the local player, then the plugin.</summary>
        public Host()
        {
            // A single-player game is its own host.
            NetworkServer.active = true;
            var player = Spawn("PlayerMaster").AddComponent<CharacterMaster>();
            player.bodyInstanceObject = Spawn("PlayerBody");
            LocalUserManager.firstLocalUser = new LocalUser { cachedMaster = player };
            plugin = Spawn("BepInEx_Manager");
            plugin.AddComponent<VoiceActedMithrix.VoiceActedMithrix>();
        }

        public static readonly string[] Buttons = { "B1", "B2", "B3", "B4" };

        /// <summary>The title screen; returns the panel's four labels, or null when there is no panel.</summary>
        public string[] Menu()
        {
            var menu = Spawn("MainMenu");
            var safeZone = Under(menu, "MENU: Title/TitleMenu/SafeZone");
            description = Under(safeZone, "GenericMenuButtonPanel/JuicePanel/DescriptionPanel, Naked/ContentSizeFitter/DescriptionText").AddComponent<LanguageTextMeshController>();
            menu.AddComponent<MainMenuController>();
            // The menu starts in the first frame and adds the panel; its buttons start in the next.
            UnityEngine.Time.Pass(2 * UnityEngine.Time.fixedDeltaTime);
            panel = safeZone.transform.Find("VoiceSelectionPanel(Clone)");
            return panel == null ? null : Buttons.Select(Label).ToArray();
        }

        /// <summary>Selects a panel button; returns the description box's text, or null when there is no panel.</summary>
        public string Hover(string button)
        {
            if (panel == null) return null;
            panel.Find("Canvas/" + button).GetComponent<HGButton>().Select();
            return description.text;
        }

        /// <summary>Clicks a panel button; returns its label, or null when there is no panel.</summary>
        public string Click(string button)
        {
            if (panel == null) return null;
            panel.Find("Canvas/" + button).GetComponent<HGButton>().onClick.Invoke();
            return Label(button);
        }

        private string Label(string button) => panel.Find("Canvas/" + button + "/Text").GetComponent<Text>().text;

        /// <summary>The body's speech controller speaks the token; body "-" has no live body.</summary>
        public void Speak(string body, string token)
        {
            var speechInfo = new SpeechInfo { token = token };
            Speaker(body).SpeakNow(ref speechInfo);
        }

        /// <summary>A boss's speech driver answers from the pool of tokens.</summary>
        public void Pool(string boss, string[] tokens)
        {
            var pool = tokens.Select(token => new SpeechInfo { token = token }).ToArray();
            if (boss == "brother") Driver<BrotherSpeechDriver>("BrotherBody").SendReponseFromPool(pool);
            else Driver<FalseSonBossSpeechDriver>("FalseSonBossBody").SendReponseFromPool(pool);
        }

        /// <summary>CHEF, whose key-crafted pool starts as the one line, talks after a craft; returns that pool.</summary>
        public SpeechInfo[] Talk(string token)
        {
            var chef = Driver<MealPrepSpeechDriver>("MealPrepBody");
            chef.thankYouComeAgainDecryptedKeyCreated = new[] { new SpeechInfo { token = token } };
            chef.Talk(0);
            return chef.thankYouComeAgainDecryptedKeyCreated;
        }

        public void Chat(string token) => RoR2.Chat.SendBroadcastChat(new RoR2.Chat.NpcChatMessage { baseToken = token });

        public void Vulture(string token)
        {
            if (!vultureFight) vultureFight = Spawn("VultureFight").AddComponent<OverrideFightBase>();
            vultureFight.NpcMessage(token, "{0}", "Play_vulture_npc");
        }

        public void Wait(float seconds) => UnityEngine.Time.Pass(seconds);

        public void Client() => NetworkingAPI.ReceiveAsClient();

        public void Disable() => Object.Destroy(plugin);

        public GameObject Spawn(string name)
        {
            var spawned = new GameObject(name);
            made.Add(spawned);
            return spawned;
        }

        /// <summary>Destroys what this host made, the plugin's object among them.</summary>
        public void Dispose()
        {
            foreach (var spawned in made) Object.Destroy(spawned);
        }

        private CharacterSpeechController Speaker(string body)
        {
            if (!speakers.TryGetValue(body, out var speaker))
            {
                speaker = Spawn(body == "-" ? "SpeechController" : body + "SpeechController").AddComponent<CharacterSpeechController>();
                if (body != "-") speaker.currentCharacterBody = Spawn(body).AddComponent<CharacterBody>();
                speakers[body] = speaker;
            }
            return speaker;
        }

        private T Driver<T>(string body) where T : BaseCharacterSpeechDriver
        {
            var speaker = Speaker(body);
            var driver = speaker.GetComponent<T>();
            if (!driver)
            {
                driver = speaker.gameObject.AddComponent<T>();
                driver.characterSpeechController = speaker;
            }
            return driver;
        }

        private static GameObject Under(GameObject parent, string path)
        {
            foreach (var name in path.Split('/'))
            {
                var child = new GameObject(name);
                child.transform.parent = parent.transform;
                parent = child;
            }
            return parent;
        }
    }
}
