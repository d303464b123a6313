/*
 * Holds one daily quest's settings, filled from a Parse object by LoadDailyQuest. Each field is
 * read only when its key exists and otherwise takes a default. Every missing field except the
 * three rewards is also logged.
 */
using UnityEngine;
using Parse;

public class DailyQuestsMeta {
	public ParseObject questPO;
	public string objectId;
	public int difficulty;
	public string name;
	public string description;
	public int questType;
	public bool mustWin;
	public int amountCompleted;
	public int rewardSilver;
	public int rewardGold;
	public string rewardCardId;
	public int stage;
	
	public void LoadDailyQuest(ParseObject p){
		questPO = p;
		objectId = p.ObjectId;
		if(p.ContainsKey("difficulty")){
			difficulty = p.Get<int>("difficulty");
		}else{
			Debug.Log ("difficulty not found");
			difficulty = 0;
		}
		if(p.ContainsKey("stage"))
		{
			stage = p.Get<int>("stage");
		}else{
			Debug.Log ("stage not found");
			stage = 0;
		}
		if(p.ContainsKey("name")){
			name = p.Get<string>("name");
		}else{
			Debug.Log ("name not found");
			name = "Unknown";
		}
		if(p.ContainsKey("description")){
			description = p.Get<string>("description");
		}else{
			Debug.Log ("description not found");
			description = "No Description";
		}
		if(p.ContainsKey("questType")){
			questType = p.Get<int>("questType");
		}else{
			Debug.Log("questType not found");
			questType = 0;
		}
		if(p.ContainsKey("mustWin")){
			mustWin = p.Get<bool>("mustWin");
		}else{
			Debug.Log ("mustWin not found");
			mustWin = false;
		}
		if(p.ContainsKey("amountCompleted")){
			amountCompleted = p.Get<int>("amountCompleted");
		}else{
			Debug.Log ("amountCompleted not found");
			// A missing completion target becomes five, not zero.
			amountCompleted = 5;
		}
		if(p.ContainsKey("rewardSilver")){
			rewardSilver = p.Get<int>("rewardSilver");
		}else{
			rewardSilver = 0;
		}
		
		if(p.ContainsKey("rewardGold")){
			rewardGold = p.Get<int>("rewardGold");
		}else{
			rewardGold = 0;
		}
		
		// The card reward is stored as the id of the referenced Parse object; string.Empty marks
		// "no card", which DailyQuest checks for.
		if(p.ContainsKey("rewardCard")){
			ParseObject card = p.Get<ParseObject>("rewardCard");
			
			rewardCardId = card.ObjectId;
		
		}else{
			rewardCardId = string.Empty;
		}
	}
}
