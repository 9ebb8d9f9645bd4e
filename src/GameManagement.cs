using UnityEngine;
using System.Collections.Generic;

public class GameManagement : MonoBehaviour {
    public Transform PutTransform;
    public GameObject TipControl;

    public bool InExchangeProcess;
    public bool IsGameEnd;
    public int ActivePlayer;

    private static GameManagement sharedInstance;
    private List<string> deskCards = new List<string>();
    private int movingCount = 0;

    public List<string> DeskCards { get { return deskCards; } }
    // The rank of the desk's top card, 0 on an empty desk.
    public int DeskTopOrder { get { return deskCards.Count == 0 ? 0 : Constants.CardOrder[deskCards[deskCards.Count - 1]]; } }

    public static GameManagement GetSharedInstance() { return sharedInstance; }

    void Awake() {
        sharedInstance = this;
    }

    // A little nearer the camera for each card on the desk or on its way (until PutCardOnDesktop).
    public Vector3 GetPutPosition() {
        movingCount++;
        Vector3 position = PutTransform.position;
        position.z -= 0.01f * (deskCards.Count + movingCount);
        return position;
    }

    public bool isDoubleCard() {
        return movingCount > 1;
    }

    // A 10, or SameCardCount cards of one rank in a row on top, burns the desk and returns true.
    public bool PutCardOnDesktop(string spriteName) {
        movingCount--;
        deskCards.Add(spriteName);
        int order = Constants.CardOrder[spriteName];
        int same = 0;
        for (int i = deskCards.Count - 1; i >= 0 && Constants.CardOrder[deskCards[i]] == order; i--) same++;
        if (order != Constants.TopCardOrder && same < Constants.SameCardCount) return false;

        foreach (CardController card in FindObjectsOfType<CardController>()) {
            if (deskCards.Contains(card.SpriteName)) card.Deactive();
        }
        deskCards.Clear();
        return true;
    }

    public void ShowTipControl(bool show) {
        TipControl.SetActive(show);
    }
}
