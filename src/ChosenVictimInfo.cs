/*
 * Plain data holder for a chosen victim and its chosen card, keeping both ids and loaded Parse
 * objects.
 */
using UnityEngine;
using Parse;

public class ChosenVictimInfo
{
    public string name;
    public string victimID;
    public string avatarCardID;
    public string avatarMetaID;
    public string chosenCardDataID;
    public string chosenCardMetaID;
    public int level;
    public bool isNPC;
    public CardData chosenCard;
    public ParseObject victimPO;
    public ParseObject chosenCardPO;
}
