// The host's part, one command a line from standard input (see README.md for the commands).
using System.Globalization;
using Example;

// Printed for an unknown command and for a known one whose words fail its case's when guard. For
// example, "hover B5" and "wait abc" both end here.
const string Usage = "usage: menu | hover B1..B4 | click B1..B4 | speak BODY|- TOKEN | pool brother|falseson TOKEN... | spawn NAME | chat TOKEN | talk TOKEN | vulture TOKEN | wait SECONDS | client | disable";

// The host is built before the first line is read. By then the player is signed in and the
// plugin's component is added, so every command runs against a loaded plugin.
var host = new Host();
string line;
while ((line = Console.ReadLine()) != null)
{
    // Runs of spaces collapse, so "  speak  -  HELLO" gives the three words speak, - and HELLO.
    // Tokens can therefore never contain a space.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith('#')) continue;
    // As in the game, an exception in a frame is logged and the game goes on.
    try
    {
        Run(words);
    }
    catch (Exception e)
    {
        // Only the exception's type name and message are printed. The loop then reads the next
        // line, so later commands still run after a failing one.
        Console.WriteLine($"{e.GetType().Name}: {e.Message}");
    }
}

void Run(string[] words)
{
    // Null when the line holds the command word alone. The when guards below test for that null.
    var arg = words.Length > 1 ? words[1] : null;
    switch (words[0])
    {
        case "menu":
            var labels = host.Menu();
            Console.WriteLine(labels == null ? "no panel" : "panel: " + string.Join(" | ", labels));
            break;
        case "hover" when Host.Buttons.Contains(arg):
            Console.WriteLine("description: " + (host.Hover(arg) ?? "no panel"));
            break;
        case "click" when Host.Buttons.Contains(arg):
            Console.WriteLine("label: " + (host.Click(arg) ?? "no panel"));
            break;
        // Exactly three words are needed: a body name, or "-" for a speaker without a live body,
        // then one token.
        case "speak" when words.Length == 3:
            host.Speak(arg, words[2]);
            break;
        // Any number of tokens follows the boss name, zero included, which passes an empty pool.
        case "pool" when arg == "brother" || arg == "falseson":
            host.Pool(arg, words.Skip(2).ToArray());
            break;
        case "spawn" when arg != null:
            host.Spawn(arg);
            break;
        case "chat" when arg != null:
            host.Chat(arg);
            break;
        case "talk" when arg != null:
            // Only the size of the pool that the host returns is shown, not its lines.
            Console.WriteLine($"pool: {host.Talk(arg).Length} lines");
            break;
        case "vulture" when arg != null:
            host.Vulture(arg);
            break;
        // Parsing with the invariant culture reads "0.5" the same under every system locale.
        case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
            host.Wait(seconds);
            break;
        case "client":
            host.Client();
            break;
        case "disable":
            host.Disable();
            break;
        default:
            Console.WriteLine(Usage);
            break;
    }
}
