using UnityEngine;
using System;
using ixreLia.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class LeaderboardEntry : MonoBehaviour
{
	public Vector3 localPosition;
	
	public Sprite defaultImage;
	
	public Texture2D userIconTexture;
	public SpriteRenderer userIcon;
	
	public Text2D userName;
	public Text2D userScore;
	public Text2D userPlace;
	
	public Vector3 startingUserPlacePosition;
	
	public Color localPlayerTextColor = Color.yellow;
	public Color otherPlayersTextColor = Color.white;
	
	public float placeToScorePadding = 0.2f; 	//distance between user's score and place
	public float nameToPlacePadding = 0.2f; 	// distance between user name and position
	
	public void UpdateEntry(bool localEntry)
	{
		if (localEntry)
		{
			userName.color = localPlayerTextColor;
			
			if (userScore != null)
				userScore.color = localPlayerTextColor;
			
			if (userPlace != null)
			{
				Color tmpColor = localPlayerTextColor;
				tmpColor.a = userPlace.color.a;
				userPlace.color = tmpColor;
			}
		}
		else
		{
			userName.color = otherPlayersTextColor;
			
			if (userScore != null)
				userScore.color = otherPlayersTextColor;
			
			if (userPlace != null)
			{
				Color tmpColor = otherPlayersTextColor;
				tmpColor.a = userPlace.color.a;
				userPlace.color = tmpColor;
			}
		}
	}
	
	public void SetNameNScore(string username, string score, bool showPlace, int? rank = null, UInt64? rankCount = null)
	{
		score = score ?? string.Empty;
		
		userScore.text = score;
		float userScoreWidth = userScore.MeasureStringWidth();

		if (!showPlace)
			userPlace.text = String.Empty;
		else if (rank.HasValue && rankCount.HasValue)
		{
			//show place in this format: # 12
			if (rank.HasValue && rank.Value < 100)
			{
				userPlace.text = TranslationManager.instance.GetTranslationStringFormated("LEADERBOARD_PLACE", rank);
			}
			else // show place in percents: in top 29% (rank / (float)rankCount)
			{
				int percentage = (int)((rank.Value / (float)rankCount.Value) * 100);
				userPlace.text = TranslationManager.instance.GetTranslationStringFormated("LEADERBOARD_IN_TOP", percentage);
			}
		}
		
		//change rank position to make sure it fits in between user name and score
		Vector3 rankPosition = startingUserPlacePosition;
		rankPosition.x -= placeToScorePadding + userScoreWidth;
		userPlace.transform.localPosition = rankPosition;
		float userPlaceWidth = userPlace.MeasureStringWidth();
	
		if (username != null)
			userName.text = username;
		
		float totalWidthToCrop = showPlace ? (nameToPlacePadding + placeToScorePadding + userPlaceWidth + userScoreWidth) :
			 								 (nameToPlacePadding + userScoreWidth);
		CropName("...", userName.frame.width - totalWidthToCrop);
	}
	
	public void ClearData()
	{
		userIcon.sprite = defaultImage;		
		userName.text = String.Empty;
		if (userPlace != null)
			userPlace.text = String.Empty;
		if (userScore != null)
			userScore.text = String.Empty;
		
		UpdateEntry(false);
		
		//remove distant player texture from memory
		if (userIconTexture != null)
		{
			Destroy(userIconTexture);
			userIconTexture = null;
		}
	}
	
	/// <summary>Repeatedly removes one symbol plus the suffix length from the end of the name and appends the given suffix, like "test text" to "test t...", until the name fits the target width</summary>
	private void CropName(string append, float targetWidth)
	{
		int symbolsToRemove = 1 + append.Length;
		
		while (userName.MeasureStringWidth() > targetWidth && userName.text.Length >= symbolsToRemove)
			userName.text = userName.text.Substring(0, userName.text.Length - symbolsToRemove) + append;
	}
}
