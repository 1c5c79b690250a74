/*
 * Checks the edge rules under the jobs: where speech goes when there is no live body, how the
 * heretic's name in Mithrix lines follows the chosen voice, and when a received voice message is
 * skipped on the host or the client.
 */
using UnityEngine;
using UnityEngine.Networking;
using VoiceActedMithrix;
using Xunit;

namespace Tests
{
    /// <summary>The rules that the jobs rest on, where a fault could hide from the job tests.</summary>
    public class RuleTests : PluginTest
    {
        [Fact]
        public void SpeechWithoutALiveBodyIsVoicedOnTheController()
        {
            Start().Speak("-", "BROTHER_SEE_1");
            // With no live body named "-", the test expects the event on the speech controller.
            Assert.Equal(1, Posts("VAMR_0_BROTHER_SEE_1", "SpeechController"));
        }

        [Fact]
        public void HereticNameFollowsTheMithrixVoice()
        {
            // The game's own line, which the name fix rewrites for voice 0.
            R2API.LanguageAPI.Add("BROTHER_SEE_HERETIC_1", "Regret this journey, Heretic.", "en");
            var host = Start();
            host.Speak("BrotherBody", "BROTHER_SEE_HERETIC_1");
            host.Menu();
            host.Click("B1");
            host.Speak("BrotherBody", "BROTHER_KILL_HERETIC_2");
            host.Click("B1");
            host.Speak("BrotherBody", "BROTHERHURT_KILL_HERETIC_2");
            // Voice 0 rewrites Heretic to Kur-skan and voice 1 keeps it; after the second click
            // the rewrite is back, even in the upper-case line.
            Assert.Contains("chat: Regret this journey, Kur-skan.", Output);
            Assert.Contains("chat: Die again, Heretic.", Output);
            Assert.Contains("chat: DIE AGAIN, KUR-SKAN.", Output);
        }

        [Fact]
        public void HostSkipsItsOwnCopyAndClientSkipsAGoneObject()
        {
            var host = Start();
            // On the host, a message received for its own voice is not posted a second time.
            new NetworkBossVoiceMessage { name = "VAMR_0_BROTHER_SEE_1", source = host.Spawn("BrotherBody") }.OnReceived();
            Assert.DoesNotContain("post", Output);

            host.Speak("GoneBody", "BROTHER_SEE_1");
            UnityEngine.Object.Destroy(GameObject.Find("GoneBody"));
            host.Client();
            Assert.False(NetworkServer.active);
            // Only the host's post remains, so the client posted nothing on the destroyed body.
            Assert.Equal(1, Posts("VAMR_0_BROTHER_SEE_1", "GoneBody"));
        }
    }
}
