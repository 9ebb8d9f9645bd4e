/*
 * Drives the game through Program's text commands and checks what the UserManagement and
 * GameManagement singletons, the settings and Engine report back. Each test first calls start. It
 * points PlayerPrefs at a fresh temp file, builds a scene only to save a mode when one is given,
 * then seeds Random and builds the scene that is played, so every deal comes out the same. tap and
 * put turn cards into command lines by sprite name, and the asserts read lift, selection, desk,
 * deck, turn and sound.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Constants.ECardStatus;

// One class, so that the tests run one at a time on the static scene.
public class GameTests {
    /// <summary>
    /// Getters, not fields: each BuildScene makes new singletons, so they are fetched anew on every
    /// use.
    /// </summary>
    static UserManagement users { get { return UserManagement.GetInstance(); } }
    static GameManagement game { get { return GameManagement.GetSharedInstance(); } }
    static SelectGameMode settings { get { return Object.FindObjectsOfType<SelectGameMode>()[0]; } }

    // A new start with nothing saved but the mode given, dealt by seed 108: seat 0's hand is J, 6, 10.
    static void start(string mode = null) {
        PlayerPrefs.FilePath = Path.GetTempFileName();
        // The mode command needs a built scene with its settings; the scene that is played is
        // built after it, and its deal reads the saved mode.
        if (mode != null) { Program.BuildScene(); Program.Run(mode); }
        // Seeded after the first build, so only the played scene's shuffle uses seed 108.
        Random.InitState(108);
        Program.BuildScene();
    }

    static List<CardController> cards(int seat, Constants.ECardStatus status) { return users.GetUserCards(seat).FindAll(c => c.CardStatus == status); }
    static void tap(CardController card) { Program.Run("tap " + card.SpriteName); }
    static void put(params CardController[] put) { Program.Run("put " + string.Join(" ", put.Select(c => c.SpriteName))); }
    static bool lifted(CardController card) { return card.transform.position.y > card.OriginalY; }

    /// <summary>
    /// A refusal leaves the card down, shows the tip and plays the error sound.
    /// </summary>
    static void assertRefused(CardController card) {
        Assert.False(lifted(card));
        Assert.True(game.TipControl.activeSelf);
        Assert.Equal("error", Engine.LastSound.name);
    }

    [Fact]
    public void TapLiftsAndSelectsThenLowers() {
        start();
        CardController jack = cards(0, PLAYING)[0];
        tap(jack);
        Assert.Equal(jack.PopupPosition.y, jack.transform.position.y);
        Assert.Equal(new[] { jack.SpriteName }, users.GetSelectedCards(0));
        Assert.False(game.TipControl.activeSelf);
        Assert.Equal("tap", Engine.LastSound.name);
        tap(jack);
        Assert.Equal(jack.OriginalY, jack.transform.position.y);
        Assert.Empty(users.GetSelectedCards(0));
    }

    [Fact]
    public void TapOnALockedCardWhileHoldingAHandIsRefused() {
        start();
        tap(cards(0, LOCK)[0]);
        assertRefused(cards(0, LOCK)[0]);
    }

    [Fact]
    public void PutLandsOnTheDeskRefillsAndPassesTheTurn() {
        start();
        CardController jack = cards(0, PLAYING)[0];
        put(jack);
        // Only x and y are compared, since each card on the desk gets a z a little nearer the
        // camera.
        Assert.Equal((game.PutTransform.position.x, game.PutTransform.position.y), (jack.transform.position.x, jack.transform.position.y));
        Assert.Equal(new[] { jack.SpriteName }, game.DeskCards);
        Assert.DoesNotContain(jack, users.GetUserCards(0));
        // Worked: the refill drew one card, taking the deck from 18 to 17, and the turn passed to
        // seat 1.
        Assert.Equal((3, 17, 1, "put"), (cards(0, PLAYING).Count, users.DeckCount, game.ActivePlayer, Engine.LastSound.name));
        put(cards(1, LOCK)[0]);
        Assert.Equal(0, game.ActivePlayer);
        // The jack no longer belongs to seat 0, so a tap on it selects nothing and plays no sound.
        tap(jack);
        Assert.Empty(users.GetSelectedCards(0));
        Assert.Equal("put", Engine.LastSound.name);
    }

    [Fact]
    public void TenBurnsTheDeskAndKeepsTheTurn() {
        start();
        CardController jack = cards(0, PLAYING)[0], ten = cards(0, PLAYING)[2];
        put(jack);
        put(ten);
        Assert.Empty(game.DeskCards);
        Assert.False(jack.GetComponent<BoxCollider2D>().enabled || ten.GetComponent<BoxCollider2D>().enabled);
        // The jack passed the turn to seat 1; after the ten's burn the turn is with seat 0, the
        // ten's owner.
        Assert.Equal(0, game.ActivePlayer);
    }

    /// <summary>
    /// Every seat holds three hidden, three locked and three in hand; two seats leave 18 cards in
    /// the deck and four leave none.
    /// </summary>
    static void assertDeal(int seats, int deck) {
        Assert.Equal((seats, deck), (users.UserCount, users.DeckCount));
        for (int seat = 0; seat < seats; seat++) {
            Assert.Equal(new[] { 3, 3, 3 }, new[] { HIDDEN, LOCK, PLAYING }.Select(status => cards(seat, status).Count));
        }
    }

    [Fact]
    public void DealFollowsTheSavedMode() {
        start();
        assertDeal(2, 18);
        Program.Run("multi");
        Program.BuildScene();
        assertDeal(4, 0);
        settings.setMode();
        Program.BuildScene();
        assertDeal(4, 0);
        // With both toggles on, setMode saves the two-seat mode again.
        settings.SingleMode.isOn = settings.MultiMode.isOn = true;
        settings.setMode();
        Program.BuildScene();
        assertDeal(2, 18);
    }

    [Fact]
    public void PanelButtonsAndBackKey() {
        start();
        Program.Run("close");
        Program.Run("help");
        Assert.Equal((false, true), (settings.SettingPanel.activeSelf, settings.HelpPanel.activeSelf));
        Program.Run("closehelp");
        Program.Run("share");
        Assert.Equal((false, "http://www.priterel.example/"), (settings.HelpPanel.activeSelf, Engine.OpenedURL));
        Program.Run("facebook");
        Program.Run("back");
        Assert.Equal(("https://www.facebook.com/priterel/", true), (Engine.OpenedURL, Engine.Quitting));
    }

    [Fact]
    public void TapOnTheLastShownCardTurnsHiddenOnesLocked() {
        // Multi deals the whole deck, so no refill follows the puts and seat 0 ends with only last
        // shown besides its hidden cards.
        start("multi");
        CardController last = cards(0, PLAYING)[0];
        put(users.GetUserCards(0).Where(c => c.CardStatus != HIDDEN && c != last).ToArray());
        game.ActivePlayer = 0;
        tap(last);
        Assert.Equal(3, cards(0, LOCK).Count);
    }

    [Fact]
    public void SeatWithoutCardsEndsTheGame() {
        start("multi");
        // All nine of seat 1's cards, hidden ones too, leave that seat empty.
        put(users.GetUserCards(1).ToArray());
        Assert.True(game.IsGameEnd);
        game.ActivePlayer = 0;
        tap(cards(0, PLAYING)[0]);
        Assert.False(lifted(cards(0, PLAYING)[0]));
    }

    [Fact]
    public void TapsThatNoCardAnswers() {
        start();
        CardController jack = cards(0, PLAYING)[0], hidden = cards(0, HIDDEN)[0];
        // Each tap below fails for its own reason: not seat 0's turn, a card of another seat, a
        // hold instead of a tap, and a hidden card.
        game.ActivePlayer = 1;
        tap(jack);
        tap(cards(1, PLAYING)[0]);
        game.ActivePlayer = 0;
        Program.Run("hold " + jack.SpriteName);
        put(cards(0, LOCK)[0]);
        game.ActivePlayer = 0;
        tap(hidden);
        Assert.False(lifted(jack) || lifted(hidden) || game.TipControl.activeSelf);
        // The last sound is still the put's, so the tap on the hidden card played none.
        Assert.Equal("put", Engine.LastSound.name);
        // During an exchange seat 0's card lifts even when it is not seat 0's turn.
        game.InExchangeProcess = true;
        game.ActivePlayer = 1;
        tap(jack);
        Assert.True(lifted(jack));
    }

    [Fact]
    public void SelectionRules() {
        start();
        CardController jack = cards(0, PLAYING)[0], six = cards(0, PLAYING)[1], ten = cards(0, PLAYING)[2];
        tap(six);
        tap(jack);
        // With the six selected, only another six may join it.
        assertRefused(jack);
        tap(six);
        // This card ranks above the jack, so with nothing selected the jack is refused.
        put(cards(1, LOCK)[1]);
        tap(jack);
        assertRefused(jack);
        tap(six);
        // A six is allowed whatever the desk's top is.
        Assert.True(lifted(six));
        tap(six);
        tap(ten);
        Assert.True(lifted(ten));
    }

    [Fact]
    public void FourOfOneRankInARowBurn() {
        start("multi");
        // Multi deals every card, so all four sevens are in play and can be put by name.
        Program.Run("put 7_clubs 7_diamonds 7_hearts");
        Assert.Equal(3, game.DeskCards.Count);
        Program.Run("put 7_spades");
        Assert.Empty(game.DeskCards);
    }

    [Fact]
    public void TwoCardsPutAtOnceDrawOnceAfterTheLastLands() {
        start();
        put(cards(0, PLAYING).Take(2).ToArray());
        // Only the second card to land draws, two cards at once: the deck goes from 18 to 16 and
        // the hand is back to three.
        Assert.Equal((3, 16), (cards(0, PLAYING).Count, users.DeckCount));
    }
}
