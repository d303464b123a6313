/*
 * Links the current player to a card collection record on the Parse server. loadFromServerObject
 * reads an existing record, while saveOrCreateNewEntry writes the collection and player pointers,
 * creates the record if none was loaded, and saves it in the background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine;

public class PlayerCollectionData
{
    public string objectId;               // the object id of the record on the server
    public string collectionId;           // the object id for the base collection object the player is assisign to

    public IList<int> rewardsArray;
    public ParseObject collectionRecord;

    public PlayerCollectionData()
    {
    }

    public void loadFromServerObject(ParseObject p)
    {
        collectionRecord = p;
        objectId = p.ObjectId;
        // A record without the pointer leaves collectionId as an empty string rather than null.
        if (p.ContainsKey("card_collectionId"))
            collectionId = sUtil.getParsePointerId(p, "card_collectionId");
        else
            collectionId = String.Empty;

    }

    public void saveOrCreateNewEntry(string collectionId)
    {
        this.collectionId = collectionId;
        if (collectionRecord == null)
        {
            collectionRecord = new ParseObject("playerCollections");
        }

        collectionRecord["card_collectionId"] = ParseObject.CreateWithoutData("card_collection", collectionId);
        collectionRecord["playerId"] = ParseObject.CreateWithoutData("player", ServerData.Instance.my_player.playerObjectId);
        // The save is asynchronous, so objectId is set only after it succeeds; a new record that
        // fails to save keeps objectId unset.
        collectionRecord.SaveAsync().ContinueWith(t =>
        {
            if (sUtil.isNotParseError(t))
            {
                objectId = collectionRecord.ObjectId;
            }
        });
    }
}
