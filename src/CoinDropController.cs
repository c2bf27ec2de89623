/*
 * Runs a round of tappable coins plus one bomb that jump out from an origin spot and land at
 * random points in a rectangle. DropCoins picks the landing points, then a coroutine on the next
 * frame takes objects from per-type pools, wires their touch handlers and starts their jump
 * tweens. The end of each jump makes that object tappable. Idle objects are parked at the pool
 * holder's position, and that position is how the clear and destroy methods tell objects in use
 * from idle ones. Tapping the bomb, or collecting every coin, makes all remaining objects shrink
 * away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ixreLia.UI;
using MemorySecurity;
using ixreLia.Audio;
using GameAnalyticsSDK;

public class CoinDropController : MonoBehaviour
{
	public Transform droppableAreaCenter;
	public Transform droppableObjectOriginSpot;
	/// <summary>
	/// Full width and height of the landing rectangle; points fall within half of each on either
	/// side of droppableAreaCenter.
	/// </summary>
	public Vector2 droppableAreaSize = Vector2.one;

	public GameObject coin;
	public GameObject bomb;

	public Transform droppableObjectPoolHolder;

	public int droppedCoinCount = 10;

	public Camera offscreenCamera;

	private CheckedInt _coinsCollected = new CheckedInt(0);
	private CheckedInt _bombsCollected = new CheckedInt(1, 0);

	private int _coinsGenerated;
	private int _bombsGenerated;
	/// <summary>
	/// Objects of the current round not yet collected or removed.
	/// </summary>
	private int _currentDroppedObjectCount;
	private bool _isThereBomb;
	
	private List<DroppableObject> _coinPool = new List<DroppableObject>();
	private List<DroppableObject> _bombPool = new List<DroppableObject>();
	
	/// <summary>
	/// Landing offsets for the next round with the bomb slot included, written by
	/// CalculateDroppedObjectPositions and read by the spawning coroutine.
	/// </summary>
	private List<Vector2> _recentDroppedObjectPositions = new List<Vector2>();
	
	private AudioPlayer _audioPlayer;
	
	/// <summary>
	/// The generated counters only grow here, once per spawned coin or bomb.
	/// </summary>
	public int coinsGenerated
	{
		get{ return _coinsGenerated; }
		set{ _coinsGenerated = value; }
	}

	public int coinsCollected
	{
		get{ return _coinsCollected.Get(); }
		set{ _coinsCollected.Set(value); }
	}

	public int bombsGenerated
	{
		get{ return _bombsGenerated; }
		set{ _bombsGenerated = value; }
	}

	public int bombsCollected
	{
		get{ return _bombsCollected.Get(); }
		set{ _bombsCollected.Set(value); }
	}

	//	Certainly could be optimized, but who cares...
	public int currentDroppedObjectCount
	{
		get{ return _currentDroppedObjectCount; }
		set{
			_currentDroppedObjectCount = value;

			// A count of exactly one with a bomb present means every coin is taken, so the lone
			// bomb shrinks away. DestroyAllDroppableObjects then sets the count to zero, which
			// does not retrigger this.
			if( _currentDroppedObjectCount == 1 && _isThereBomb )
			{
				DestroyAllDroppableObjects();
			}
		}
	}
	
	/// <summary>
	/// Tween configs shared by all objects, cleared and refilled per use; their ease types are set
	/// once in Start.
	/// </summary>
	GoTweenConfig _upConfig = new GoTweenConfig();
	GoTweenConfig _downConfig = new GoTweenConfig();
	GoTweenConfig _horizontalConfig = new GoTweenConfig();
	GoTweenConfig _scaleUpConfig = new GoTweenConfig();
	GoTweenConfig _scaleDownConfig = new GoTweenConfig();

	private void Start()
	{
		// Sorts the holder's existing children into the coin or bomb pool by component and parks
		// each one.
		for( int i = 0; i < droppableObjectPoolHolder.transform.childCount; ++i )
		{
			Transform child = droppableObjectPoolHolder.transform.GetChild(i);

			if( child.GetComponent<Coin>() != null )
			{
				_coinPool.Add(child.GetComponent<DroppableObject>());
			}
			else if( child.GetComponent<Bomb>() != null )
			{
				_bombPool.Add(child.GetComponent<DroppableObject>());
			}

			DisableDroppableObject(child.GetComponent<DroppableObject>());
		}

		_upConfig.setEaseType(GoEaseType.QuadOut);
		_downConfig.setEaseType(GoEaseType.QuadInOut);
		_horizontalConfig.setEaseType(GoEaseType.QuadOut);
		_scaleUpConfig.setEaseType(GoEaseType.CircInOut);
		_scaleDownConfig.setEaseType(GoEaseType.BackIn);
		
		//Precache/Prerender
		offscreenCamera.Render();
		// Takes one coin, starts its appear tween toward its own current position and scale, then
		// parks it at once.
		DroppableObject tempDO = GetAvailableDroppableObject(_coinPool, coin);
		AddInstantiateTweenToDroppableObject(tempDO, tempDO.transform.position, tempDO.transform.localScale);
		DisableDroppableObject(tempDO);
	}

	/// <summary>
	/// Parks objects at once with no tweens and resets collected coins and the live count;
	/// generated counts and bombs collected are kept.
	/// </summary>
	public void ClearAllDroppableObjects()
	{
		foreach( DroppableObject droppableObject in _coinPool )
		{
			if( droppableObject.transform.position != droppableObjectPoolHolder.position )
				DisableDroppableObject(droppableObject);
		}

		foreach( DroppableObject droppableObject in _bombPool )
		{
			if( droppableObject.transform.position != droppableObjectPoolHolder.position )
				DisableDroppableObject(droppableObject);
		}

		coinsCollected = 0;
		currentDroppedObjectCount = 0;
	}
	
	/// <summary>
	/// Spawning happens only if this object is active in the hierarchy.
	/// </summary>
	public void DropCoins(AudioPlayer audioPlayer, int coinsToDrop)
	{
		this._audioPlayer = audioPlayer;

		CalculateDroppedObjectPositions(coinsToDrop);
		InstantiateDroppableObjects();
	}

	private void CalculateDroppedObjectPositions(int coinCount)
	{
		int droppableObjectCount = coinCount;
		_recentDroppedObjectPositions.Clear();
		
		// A bomb is always added here, so 5 coins give 6 landing points.
		bool shouldAddBomb = true;
		if( shouldAddBomb )
		{
			droppableObjectCount++;
			_isThereBomb = true;
		}
		
		for( int i = 0; i < droppableObjectCount; ++i )
		{
			Vector2 randomPosition = Vector2.zero;
			bool willCauseOverlap = true;
			
			// Each point gets up to six random tries to stay at least 1.2 units from all earlier
			// points. If all six collide, the sixth try is kept anyway.
			for( int giveUp = 0; willCauseOverlap && giveUp < 6; ++giveUp )
			{
				willCauseOverlap = false;
				
				randomPosition = new Vector2(UnityEngine.Random.Range(-droppableAreaSize.x * 0.5f, droppableAreaSize.x * 0.5f),
				                             UnityEngine.Random.Range(-droppableAreaSize.y * 0.5f, droppableAreaSize.y * 0.5f));
				
				//	Collision checking
				bool isOverlapping = false;
				for( int j = 0; j < _recentDroppedObjectPositions.Count && isOverlapping == false; ++j )
				{
					if( (_recentDroppedObjectPositions[j] - randomPosition).sqrMagnitude < 1.2f * 1.2f )
					{
						isOverlapping = true;
						willCauseOverlap = true;
					}
				}
			}
			
			_recentDroppedObjectPositions.Add(randomPosition);
		}
	}
	
	private void InstantiateDroppableObjects()
	{
		if( gameObject.activeInHierarchy )
		{
			StartCoroutine(InstantiateDroppableObjectsDelayed());
		}
	}
	
	
	private IEnumerator InstantiateDroppableObjectsDelayed()
	{
		yield return null;
		
		// Leftovers from an earlier round shrink away before the new objects spawn.
		if( currentDroppedObjectCount > 0 )
		{
			DestroyAllDroppableObjects();
		}
		
		currentDroppedObjectCount = _recentDroppedObjectPositions.Count;
		
		//	Check bomb
		int bombIndex = -1;
		if( _isThereBomb )
		{
			// Integer Random.Range excludes its upper bound, so any slot from 0 to Count-1 can be
			// the bomb.
			bombIndex = UnityEngine.Random.Range(0, _recentDroppedObjectPositions.Count);
		}
		
		for( int i = 0; i < _recentDroppedObjectPositions.Count; ++i )
		{
			var droppableObjectPosition = _recentDroppedObjectPositions[i];
			
			float randomScale = 1f;
			
			DroppableObject newDroppableObject = null;
			
			if( i == bombIndex )
			{
				bombsGenerated++;

				newDroppableObject = GetAvailableDroppableObject(_bombPool, bomb);
				newDroppableObject.GetComponent<TouchableGameObject>().onTouchDown = BombTouchDown;
				newDroppableObject.transform.position = droppableObjectOriginSpot.position;
				
				// The bomb starts right at the origin spot and shrinks half as much per unit of x
				// as a coin; at x = 2 its scale is 0.95.
				randomScale += -droppableObjectPosition.x * 0.025f;
			}
			else
			{
				coinsGenerated++;

				newDroppableObject = GetAvailableDroppableObject(_coinPool, coin);
				newDroppableObject.GetComponent<TouchableGameObject>().onTouchDown = CoinTouchDown;
				
				randomScale = UnityEngine.Random.Range(0.9f, 1.1f);
				// Coins start 4 - 3·scale along z, so a 0.9 coin starts at +1.3 and a 1.1 coin at
				// +0.7. Landing further right then shrinks them by 0.05 per unit of x.
				newDroppableObject.transform.position = droppableObjectOriginSpot.position + new Vector3(0f, 0f, 4f - randomScale * 3f);
				
				randomScale += -droppableObjectPosition.x * 0.05f;
			}
			
			AddInstantiateTweenToDroppableObject(newDroppableObject, droppableAreaCenter.position + new Vector3(droppableObjectPosition.x, droppableObjectPosition.y, 0f), new Vector3(randomScale, randomScale, randomScale * 0.95f));
		}
		
		// This runs while NextState accepts Fight2 for the saved tutorial progress and the Coins
		// step flag is clear. After half a second it shows a pointer over the area. Clicking the
		// pointer logs a design event and sets the flag, so this check then fails.
		if( TutorialManager.instance.NextState<TutorialManager.TutorialStates>(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight2)
			&& !FlagsHelper.IsSet<TutorialManager.TutorialStates_Fight2>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight2.Coins) )
		{
			yield return new WaitForSeconds(0.5f);
			
			TutorialManager.instance.ShowTutorialForArea(droppableAreaCenter.position, (Vector3)droppableAreaSize + Vector3.one, TutorialPopup.PointerAxis.DownLeft, 1f,
			                                             TranslationManager.instance.GetTranslationString("TUTORIAL_FIGHT2_COINS"),
			                                             4.9f,
			                                             true,
			                                             (GameObject clickedObject) =>
			                                             {
				GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.Fight2 + ":" + TutorialManager.TutorialStates_Fight2.Coins + ":" + clickedObject.name);
				
				FlagsHelper.Set<TutorialManager.TutorialStates_Fight2>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight2.Coins);
			},
			                                             true,
			                                             0f);
		}
	}
	
	/// <summary>
	/// Objects away from the holder lose their collider at once so they can't be tapped while
	/// shrinking. Setting the count to zero here cannot trigger the count setter's bomb check.
	/// </summary>
	public void DestroyAllDroppableObjects()
	{
		StopCoroutine(InstantiateDroppableObjectsDelayed());
		
		foreach( DroppableObject droppableObject in _coinPool )
		{
			if( droppableObject.transform.position != droppableObjectPoolHolder.position )
				DisableDroppableObjectWithTween(droppableObject);
		}
		
		foreach( DroppableObject droppableObject in _bombPool )
		{
			if( droppableObject.transform.position != droppableObjectPoolHolder.position )
				DisableDroppableObjectWithTween(droppableObject);
		}
		
		currentDroppedObjectCount = 0;
	}

	/// <summary>
	/// Returns the first Disabled object, or else a new clone of the sample parented under the
	/// holder and added to the pool. Either way it comes back Enabling.
	/// </summary>
	private DroppableObject GetAvailableDroppableObject(List<DroppableObject> droppableObjectPool, GameObject sampleDroppableObject)
	{
		DroppableObject result = null;


		if( droppableObjectPool == null )
			droppableObjectPool = new List<DroppableObject>();


		int i = 0;
		for( ; i < droppableObjectPool.Count; ++i )
		{
			if( droppableObjectPool[i].currentState == DroppableObject.DropState.Disabled )
				break;
		}
		
		if( i < droppableObjectPool.Count )
		{
			droppableObjectPool[i].currentState = DroppableObject.DropState.Enabling;
			result = droppableObjectPool[i];
		}
		else
		{
			GameObject newGameObject = Instantiate(sampleDroppableObject, droppableObjectPoolHolder.transform.position, Quaternion.identity) as GameObject;
			newGameObject.transform.parent = droppableObjectPoolHolder.transform;
			result = newGameObject.GetComponent<DroppableObject>();
			result.currentState = DroppableObject.DropState.Enabling;
			droppableObjectPool.Add(result);
		}
		
		
		return result;
	}
	
	private void DisableDroppableObject(DroppableObject droppableObject)
	{
		// The holder position marks the object idle, and the small scale is what the appear tween
		// grows it from.
		droppableObject.transform.position = droppableObjectPoolHolder.position;
		
		if( droppableObject.GetComponent<Collider>().enabled )
			droppableObject.GetComponent<Collider>().enabled = false;
		
		droppableObject.transform.localScale = new Vector3(0.2f, 0.2f, 0.18f);
		droppableObject.currentState = DroppableObject.DropState.Disabled;
	}
	
	private void DisableCoinWithGlitter(DroppableObject coin)
	{
		coin.currentState = DroppableObject.DropState.Disabling;
		// Glitter runs before parking so the particles appear where the coin was.
		coin.GetComponent<Coin>().Glitter();
		DisableDroppableObject(coin);
	}
	
	private void DisableBombWithExplosion(DroppableObject bomb)
	{
		bomb.currentState = DroppableObject.DropState.Disabling;
		bomb.GetComponent<Bomb>().Explode();
		DisableDroppableObject(bomb);
	}
	
	private void DisableDroppableObjectWithTween(DroppableObject droppableObject)
	{
		droppableObject.currentState = DroppableObject.DropState.Disabling;
		droppableObject.GetComponent<Collider>().enabled = false;
		
		AddDisappearTweenToDroppableObject(droppableObject);
	}
	
	private void AddInstantiateTweenToDroppableObject(DroppableObject droppableObject, Vector3 targetPosition, Vector3 targetScale)
	{
		droppableObject.currentState = DroppableObject.DropState.Enabling;

		_upConfig.clearProperties();
		// Rises to 2 units above the midpoint of start and target heights; going from y 0 to y -1
		// it peaks at 1.5 before falling to the target.
		_upConfig.addTweenProperty(new Vector3YTweenProperty("position", (targetPosition.y + droppableObject.transform.position.y) * 0.5f + 2, false));
		
		_downConfig.clearProperties();
		_downConfig.addTweenProperty(new Vector3YTweenProperty("position", targetPosition.y, false));
		
		_horizontalConfig.clearProperties();
		_horizontalConfig.addTweenProperty(new Vector3XTweenProperty("position", targetPosition.x, false));
		
		_scaleUpConfig.clearProperties();
		_scaleUpConfig.scale(targetScale, false);
		
		// Up and down each take half of this 0.3 to 0.5 second time. The sideways move takes all
		// of it and ends with the callback that makes the object tappable. Scale reaches its
		// target within the first 40%.
		float animationTime = UnityEngine.Random.Range(0.3f, 0.5f);
		
		
		GoTween upTween	= new GoTween(droppableObject.transform, animationTime * 0.5f,
		                              _upConfig);
		
		GoTween downTween = new GoTween(droppableObject.transform, animationTime * 0.5f,
		                                _downConfig);
		
		GoTween horizontalTween = new GoTween(droppableObject.transform, animationTime,
		                                      _horizontalConfig, DroppableObjectFinishedTweeningAfterInstantiate);
		
		GoTween scaleUpTween = new GoTween(droppableObject.transform, animationTime * 0.4f,
		                                   _scaleUpConfig);
		
		GoTweenChain verticalJump = new GoTweenChain();
		
		verticalJump.append(upTween);
		verticalJump.append(downTween);
		verticalJump.autoRemoveOnComplete = true;
		verticalJump.play();

		Go.addTween(horizontalTween);
		Go.addTween(scaleUpTween);
	}
	
	private void AddDisappearTweenToDroppableObject(DroppableObject droppableObject)
	{
		_scaleDownConfig.clearProperties();
		// Shrinks to 0.1 over 40% of 0.5 to 0.8 seconds, i.e. 0.2 to 0.32 seconds, then the
		// callback parks it.
		_scaleDownConfig.scale(0.1f, false);
		
		float animationTime = UnityEngine.Random.Range(0.5f, 0.8f);
		
		
		GoTween scaleDownTween = new GoTween(droppableObject.transform, animationTime * 0.4f,
		                                     _scaleDownConfig, DroppableObjectFinishedTweeningAfterDisappearing);

		Go.addTween(scaleDownTween);
	}
	
	private void CoinTouchDown(ITouchable sender, TouchAndMouse touch)
	{
		DroppableObject coin = ((TouchableGameObject)sender).GetComponent<DroppableObject>();
		
		// Only real touches on landed objects count; objects still jumping in or shrinking away
		// ignore taps.
		if( (touch.touchWasReal == true) && coin.currentState == DroppableObject.DropState.Enabled )
		{
			coinsCollected++;
			DisableCoinWithGlitter(((TouchableGameObject)sender).GetComponent<DroppableObject>());
			// This may leave only the bomb, which the count setter then removes.
			currentDroppedObjectCount--;
			
			_audioPlayer.PlaySound("CoinPickUp");
		}
	}
	
	private void BombTouchDown(ITouchable sender, TouchAndMouse touch)
	{
		DroppableObject bomb = ((TouchableGameObject)sender).GetComponent<DroppableObject>();

		if( (touch.touchWasReal == true) && bomb.currentState == DroppableObject.DropState.Enabled )
		{
			bombsCollected++;
			FightScreenToGameObjectLinker.instance.fight3D.GetComponent<FightCamerasController>().ShakeCameras();
			DisableBombWithExplosion(((TouchableGameObject)sender).GetComponent<DroppableObject>());
			currentDroppedObjectCount--;
			
			// A tapped bomb ends the round, and every remaining coin shrinks away uncollected.
			_isThereBomb = false;
			DestroyAllDroppableObjects();
			
			_audioPlayer.PlaySound("Bomb");
		}
	}
	
	private void DroppableObjectFinishedTweeningAfterInstantiate(AbstractGoTween droppableObjectGoTween)
	{
		GoTween droppableObjectGoTween2 = (GoTween)droppableObjectGoTween;
		
		Transform droppableObject = (Transform)droppableObjectGoTween2.target;
		
		// Called when the sideways tween ends, so an object becomes tappable only once it has
		// landed.
		droppableObject.GetComponent<Collider>().enabled = true;
		droppableObject.GetComponent<DroppableObject>().currentState = DroppableObject.DropState.Enabled;
	}
	
	private void DroppableObjectFinishedTweeningAfterDisappearing(AbstractGoTween droppableObjectGoTween)
	{
		GoTween droppableObjectGoTween2 = (GoTween)droppableObjectGoTween;
		
		Transform droppableObject = (Transform)droppableObjectGoTween2.target;
		
		DisableDroppableObject(droppableObject.GetComponent<DroppableObject>());
	}
}
