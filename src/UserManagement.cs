using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UserManagement : MonoBehaviour {
    public GameObject CardTemplate;
    public SpawnPos[] SpawnPositions;

    private static UserManagement instance;
    private int userCount = 0;
    private List<string> deck;
    private List<CardController>[] userCards;
    private List<string>[] selectedCards;

    public int UserCount { get { return userCount; } }
    public int DeckCount { get { return deck.Count; } }
    public List<CardController> GetUserCards(int owner) { return userCards[owner]; }
    public List<string> GetSelectedCards(int owner) { return selectedCards[owner]; }

    public static UserManagement GetInstance() { return instance; }

    void Awake() {
        instance = this;
    }

    // Deals in the saved mode: ONEBOT has two seats, THREEBOT MaxUsers. Only seat 0 answers touches.
    void Start() {
        userCount = PlayerPrefs.GetInt("GameMode", (int)Constants.EMode.ONEBOT) == (int)Constants.EMode.THREEBOT ? Constants.MaxUsers : 2;
        deck = Constants.CardOrder.Keys.OrderBy(card => Random.Range(0, int.MaxValue)).ToList();
        userCards = new List<CardController>[userCount];
        selectedCards = new List<string>[userCount];
        for (int user = 0; user < userCount; user++) {
            userCards[user] = new List<CardController>();
            selectedCards[user] = new List<string>();
            for (int i = 0; i < Constants.MaxHiddenCount; i++) spawnCard(user, SpawnPositions[user].Closed[i], Constants.ECardStatus.HIDDEN);
            for (int i = 0; i < Constants.MaxLockedCount; i++) spawnCard(user, SpawnPositions[user].Locked[i], Constants.ECardStatus.LOCK);
            PullCard(new object[] { user, false });
        }
    }

    private void spawnCard(int owner, Transform slot, Constants.ECardStatus status) {
        CardController card = Instantiate(CardTemplate, slot.position, Quaternion.identity).GetComponent<CardController>();
        card.SpriteName = deck[0];
        card.Owner = owner;
        card.CardStatus = status;
        card.SetPlayerMode = owner == 0;
        deck.RemoveAt(0);
        userCards[owner].Add(card);
    }

    public void setGameMode(Constants.EMode mode) {
        PlayerPrefs.SetInt("GameMode", (int)mode);
        PlayerPrefs.Save();
    }

    // With a selection only its rank; else a 6 or a 10 always, any other card not below the desk's top.
    public bool IsSelectCard(int owner, string spriteName) {
        CardController card = userCards[owner].Find(c => c.SpriteName == spriteName);
        if (card.CardStatus == Constants.ECardStatus.LOCK && userCards[owner].Exists(c => c.CardStatus == Constants.ECardStatus.PLAYING)) return false;
        int order = Constants.CardOrder[spriteName];
        if (selectedCards[owner].Count > 0) return Constants.CardOrder[selectedCards[owner][0]] == order;
        return order == Constants.BestCardOrder || order == Constants.TopCardOrder || order >= GameManagement.GetSharedInstance().DeskTopOrder;
    }

    public void AddSelectedCard(int owner, string spriteName) {
        selectedCards[owner].Add(spriteName);
    }

    public void RemoveSelectedCard(int owner, string spriteName) {
        selectedCards[owner].Remove(spriteName);
    }

    // When that card is the last one its owner holds besides hidden ones, the hidden ones turn LOCK.
    void ShowHiddenCards(string spriteName) {
        foreach (List<CardController> cards in userCards) {
            List<CardController> shown = cards.FindAll(c => c.CardStatus != Constants.ECardStatus.HIDDEN);
            if (shown.Count != 1 || shown[0].SpriteName != spriteName) continue;
            foreach (CardController card in cards) {
                if (card.CardStatus == Constants.ECardStatus.HIDDEN) card.CardStatus = Constants.ECardStatus.LOCK;
            }
        }
    }

    public void RemoveCardFromUser(int owner, string spriteName) {
        userCards[owner].RemoveAll(c => c.SpriteName == spriteName);
        selectedCards[owner].Remove(spriteName);
        if (userCards[owner].Count == 0) GameManagement.GetSharedInstance().IsGameEnd = true;
    }

    // param: the owner and bDouble. Of the cards of one put only the last to land draws, one card
    // for each Handed slot that none of the owner's PLAYING cards stands on (a lifted card keeps its x).
    void PullCard(object[] param) {
        int owner = (int)param[0];
        if ((bool)param[1]) return;
        foreach (Transform slot in SpawnPositions[owner].Handed) {
            if (deck.Count > 0 && !userCards[owner].Exists(c => c.CardStatus == Constants.ECardStatus.PLAYING && c.transform.position.x == slot.position.x)) {
                spawnCard(owner, slot, Constants.ECardStatus.PLAYING);
            }
        }
    }
}
