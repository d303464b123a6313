/*
 * Plain record describing one store pack: its identifiers, pricing and sale terms, what it grants
 * (currency value, power-ups, locks, card ids) and its display data. Purchase delivery uses
 * saleItemValue and saleDesc in place of itemValue and packDesc when onSale is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StoreData {

	public string objectId;
	public storePackType type;
	public string packId;
	public string packName;
	public string packDesc;
	public int platform;
	public string moneyType;
	public storePriceTypes priceType;
	public float price;
	
	public bool onSale;
	public float salePrice;
	public DateTime saleTime;
	public string saleDesc;
	public int saleItemValue;
	
	public storePackType storeType;
	public int itemValue;
	public bool isFeatured;
	public int commonPowerUps;
	public int elitePowerUps;
	public int locksInCardPack;
	public List<string> cardIds = new List<string>();
	public string bundleName;
	public Uri imgUri;
	public string imgName;

	public string bonusText;
	public string extraCardPackId;
	public bool bestValue;
}
