// The start: does what Unity and the scene would do. It builds the scene, runs frames, turns each
// line typed into touches, key presses or button presses, and prints the screen.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene state is held in statics: each BuildScene replaces the scene and settings, and Run and
/// Screen reach it through settings and the singleton getters.
/// </summary>
public static class Program {
    /// <summary>
    /// Seconds per simulated frame; touch and frames turn durations into frame counts with it, so a
    /// 0.1 s tap is Math.Round(0.1 / 0.02) = 5 steps.
    /// </summary>
    private const float step = 0.02f;
    private static SelectGameMode settings;

    public static void Main() {
        BuildScene();
        Console.WriteLine(Screen());
        string line;
        // Ends when a command sets Engine.Quitting, as back does in the tests, or when input runs
        // out.
        while (!Engine.Quitting && (line = Console.ReadLine()) != null) {
            Run(line);
            Console.WriteLine(Screen());
        }
    }

    public static void BuildScene() {
        Engine.Clear();
        // touch reads Camera.main to turn a card's world position into the screen point it
        // presses.
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        GameManagement game = new GameObject("GameManagement").AddComponent<GameManagement>();
        game.PutTransform = place(3.5f, 0, 0);
        game.TipControl = new GameObject("Tip");
        game.TipControl.SetActive(false);

        // The template lies off screen and never answers a touch.
        GameObject card = place(0, 20, 0).gameObject;
        // The collider is what touches hit; the tests read its enabled flag to see that a burnt
        // card is out of play.
        card.AddComponent<BoxCollider2D>().size = new Vector2(1, 1.4f);
        card.AddComponent<AudioSource>();
        place(0, 20, 0).gameObject.AddComponent<SpriteRenderer>().transform.parent = card.transform;
        CardController controller = card.AddComponent<CardController>();
        controller.PopupTransform = place(0, -5.5f, 0);
        controller.Clips = new[] { new AudioClip { name = "put" }, new AudioClip { name = "error" }, new AudioClip { name = "tap" } };

        // Seat s has its hand at y = -8.5 + 4.5 s, and its Closed row, under the Locked one, above it.
        UserManagement users = new GameObject("UserManagement").AddComponent<UserManagement>();
        users.CardTemplate = card;
        // One set of slots for each possible seat, so both the two-seat deal and the MaxUsers deal
        // find theirs.
        users.SpawnPositions = Enumerable.Range(0, Constants.MaxUsers).Select(seat => new SpawnPos {
            Closed = row(-7 + 4.5f * seat, 0), Locked = row(-7 + 4.5f * seat, -0.1f), Handed = row(-8.5f + 4.5f * seat, 0)
        }).ToArray();

        settings = new GameObject("Settings").AddComponent<SelectGameMode>();
        settings.SettingPanel = new GameObject("SettingPanel");
        settings.SingleMode = new GameObject("SingleMode").AddComponent<Toggle>();
        settings.MultiMode = new GameObject("MultiMode").AddComponent<Toggle>();
        settings.HelpPanel = new GameObject("HelpPanel");
        settings.HelpPanel.SetActive(false);
        // The first frame deals; the second starts the dealt cards.
        Engine.Frame(step);
        Engine.Frame(step);
    }

    private static Transform place(float x, float y, float z) {
        Transform slot = new GameObject("Point").transform;
        slot.position = new Vector3(x, y, z);
        return slot;
    }

    private static Transform[] row(float y, float z) {
        return new[] { place(-1.2f, y, z), place(0, y, z), place(1.2f, y, z) };
    }

    public static void Run(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every word after the command is a sprite name, looked up among all CardControllers in
        // the scene, whichever seat holds them.
        CardController[] cards = words.Skip(1).Select(name => UnityEngine.Object.FindObjectsOfType<CardController>().FirstOrDefault(c => c.SpriteName == name)).ToArray();
        // One unknown name aborts the whole line, even for commands that take no cards.
        if (cards.Contains(null)) {
            Console.WriteLine("error: no such card in: " + line);
            return;
        }
        // The when guards send a tap or hold with other than one card, or a put with none, to the
        // unknown command branch.
        switch (words.FirstOrDefault()) {
            case "tap" when cards.Length == 1: touch(cards[0], 0.1f); break;
            case "hold" when cards.Length == 1: touch(cards[0], 0.5f); break;
            case "put" when cards.Length > 0:
                // Put skips the touch path: each card is marked as dragged and sent by
                // ForceMoveCard, so the tests can play any seat's cards; the second of frames
                // after lets them land.
                foreach (CardController card in cards) {
                    card.TouchStatus = Constants.ETouchStatus.OnDrag;
                    card.ForceMoveCard();
                }
                frames(1f);
                break;
            case "single": mode(true); break;
            case "multi": mode(false); break;
            case "close": settings.closePanel(); break;
            case "help": settings.openHelp(); break;
            case "closehelp": settings.closeHelp(); break;
            case "share": settings.GoShare(); break;
            case "facebook": settings.GoFacebook(); break;
            case "back":
                // One frame is enough for the Escape press to be handled; the tests see
                // Engine.Quitting set after it.
                Engine.KeyDown = KeyCode.Escape;
                Engine.Frame(step);
                break;
            default: Console.WriteLine("error: unknown command: " + line); break;
        }
    }

    private static void mode(bool single) {
        // The toggles are set opposite before setMode reads them, so the saved mode follows the
        // single flag.
        settings.SingleMode.isOn = single;
        settings.MultiMode.isOn = !single;
        settings.setMode();
    }

    private static void touch(CardController card, float seconds) {
        Vector2 point = Camera.main.WorldToScreenPoint(card.transform.position);
        // Worked: a tap gives 5 and a hold 25; the loop runs count + 1 frames, 6 for a tap.
        int count = (int)Math.Round(seconds / step);
        for (int i = 0; i <= count; i++) {
            // The first frame begins the touch, the last ends it, and those between hold it still
            // at the card's point.
            Engine.Touches = new[] { new Touch { position = point, phase = i == 0 ? TouchPhase.Began : i == count ? TouchPhase.Ended : TouchPhase.Stationary } };
            Engine.Frame(step);
        }
        // A second more of frames lets what the touch set off run to its end before the screen is
        // read.
        frames(1f);
    }

    private static void frames(float seconds) {
        // Float steps of 0.02 up to one second, about 50 frames.
        for (float t = 0; t < seconds; t += step) Engine.Frame(step);
    }

    public static string Screen() {
        UserManagement users = UserManagement.GetInstance();
        GameManagement game = GameManagement.GetSharedInstance();
        string screen = "";
        for (int seat = 0; seat < users.UserCount; seat++) {
            // A card shows as lifted while its y is above OriginalY, the same check the tests use.
            screen += $"seat {seat}: {string.Join(", ", users.GetUserCards(seat).Select(c => c.SpriteName + " " + c.CardStatus + (c.transform.position.y > c.OriginalY ? " lifted" : "")))} | selected: {string.Join(" ", users.GetSelectedCards(seat))}\n";
        }
        return screen + $"desk: {string.Join(" ", game.DeskCards)} | deck: {users.DeckCount} | active seat: {game.ActivePlayer} | tip shown: {game.TipControl.activeSelf} | sound: {Engine.LastSound?.name} | game end: {game.IsGameEnd}"
            + $"\nsettings panel: {settings.SettingPanel.activeSelf} | help panel: {settings.HelpPanel.activeSelf} | address: {Engine.OpenedURL}";
    }
}
