/*
 * Holds card data keyed by each card's object id, with lookup, add and remove helpers; deleteCard
 * also deletes the card on the server and drops it from the current player's new-card list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Parse;

public class CardDataList : IEnumerable
{
    public Dictionary<string, CardData> Cards = new Dictionary<string, CardData>();

    public bool isLoading = false;
    public bool isValid = false;

    public CardDataList()
    {
    }

    public void addCard(CardData c)
    {
        // A card whose id is already stored is ignored, so the first instance added is the one
        // kept.
        if (!Cards.ContainsKey(c.cardDataObjectId))
        {
            Cards.Add(c.cardDataObjectId, c);
        }
    }

    public void deleteCard(CardData c)
    {
        CardData card = getCardbyID(c.cardDataObjectId);
        if (card == null)
        {
            Debug.LogError("CARDINSTANCECOLLECTION: attempting to delete a card that isn't there");
            return;
        }

        card.deleteFromServer();
        Cards.Remove(card.cardDataObjectId);

        if (ServerData.Instance.my_player.newCards.Contains(c))
        {
            ServerData.Instance.my_player.newCards.Remove(c);
        }
    }

    public CardData getCardbyID(String c)
    {
        if (Cards.ContainsKey(c))
        {
            return Cards[c];
        }
        return null;
    }

    public CardData getCard(int i)
    {
        return null;
    }

    /// <summary>
    /// Enumeration yields KeyValuePair entries of id and card, not bare CardData values.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        return Cards.GetEnumerator();
    }

    public void Clear()
    {
        Cards.Clear();
    }

    public int Count
    {
        get { return Cards.Count; }
    }

    public void RemoveCardFromDeck(CardData c)
    {
        // Unlike deleteCard, this removes only the local entry and leaves the server record alone.
        if (Cards.ContainsKey(c.cardDataObjectId))
            Cards.Remove(c.cardDataObjectId);
        else
            Debug.Log("Card is not in deck");
    }
}
