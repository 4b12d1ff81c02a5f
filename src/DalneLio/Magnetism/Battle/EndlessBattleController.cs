/*
 * Runs an endless mode as a lazily created singleton, and its owner must call Update each frame.
 * OnInScene subscribes three EasyTouch events, creates the hero and the pools, and resets the
 * round. The first touch while the state is InScene calls PlayGame, which enables the hero's
 * physics and hands out the first obstacle. During play, Update adds up play time and drives
 * obstacle spawning and NowSpeed; Speed, Score, ObstacleDistance and ObstacleScale are recomputed
 * from that play time on every read. OverGame recycles obstacles and finger rings and opens a
 * result window, and OnOutScene destroys everything and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
	public class EndlessBattleController
	{
		#region 常量
		/// <summary>
		/// Number of obstacle prefabs, suffixes 01 to 09, used both to preload one of each and to
		/// pick a random prefab when the idle pool is empty.
		/// </summary>
		private const int _obstacleNum = 9;							//障碍个数

		private const float StartSpeed = 0.75f;						//开始速度（m/s）
		private const float SpeedIncrement = 0.01f;					//速度增量
		private const float SpeedInterval = 1f;						//速度增量间隔（单位：s）

		private const float ScoreIncrement = 50f;					//分数增量

		private const float MaxObstacleDistance = 20f;				//最大障碍间隔
		private const float MinObstacleDistance = 5f;				//最小障碍间隔
		private const float ObstacleDistanceIncrement = 1f;			//障碍间隔增量
		private const float ObstacleDistanceInterval = 1f;			//障碍间隔增量间隔（单位：s）

		private const float MaxObstacleScale = 1f;					//最大障碍缩放
		private const float MinObstacleScale = 0f;					//最小障碍缩放
		private const float ObstacleScaleIncrement = 0.01f;			//障碍缩放增量
		private const float ObstacleScaleInterval = 1f;				//障碍缩放增量间隔（单位：s）
		#endregion

		#region 单例
		private static EndlessBattleController _instance;

		/// <summary>
		/// Created on first access; the constructor looks up NativeRoot, so that object must exist
		/// in the scene at that moment.
		/// </summary>
		public static EndlessBattleController Instance
		{
			get{
				if (_instance == null)
				{
					_instance = new EndlessBattleController();
				}
				return _instance;}
		}
		#endregion

		#region 成员

		private bool isPause;
		public bool IsPause
		{
			get { return isPause; }
			set { isPause = value; }
		}

		/// <summary>
		/// Pausing only stops Update from advancing; the state stays play.
		/// </summary>
		public bool IsPlay { get { return gameState == GameState.play && !isPause; } }

		private int ObstacleNumb;			//已出现障碍个数

		private float speed;				//当前速度
		public float Speed
		{
			get {
				// Rises in whole steps of play time: at 12.5 s, (int)(12.5 / 1) = 12, so 0.75 * (1
				// + 0.01 * 12) = 0.84. The backing field only keeps the last value read.
				speed = StartSpeed * (1f + SpeedIncrement * (int)(playTimeCounter / SpeedInterval));
				return speed; }
		}

		private int score;					//当前分数
		public int Score
		{
			get {
				// Fifty points per second of play, truncated: 3.29 s gives (int)164.5 = 164.
				score = (int)(playTimeCounter * ScoreIncrement); 
				return score; }
		}

		private float playTimeCounter;
		public float PlayTimeCount { get { return playTimeCounter; } }

		private float obstacleDistance;		//障碍间隔
		public float ObstacleDistance
		{
			get {
				// Shrinks by one unit per whole second: 7.9 s gives 20 - 7 = 13. From 15 s on, the
				// result is clamped to 5.
				obstacleDistance = (MaxObstacleDistance - ObstacleDistanceIncrement * (int)(playTimeCounter / ObstacleDistanceInterval));
				return obstacleDistance < MinObstacleDistance ? MinObstacleDistance : obstacleDistance; }
		}

		private float obstacleScale;		//障碍缩放
		public float ObstacleScale
		{
			get {
				// Grows by 0.01 per whole second from 0 and is capped at 1, which it reaches at
				// 100 s.
				obstacleScale = (MinObstacleScale + ObstacleScaleIncrement * (int)(playTimeCounter / ObstacleDistanceInterval));
				return obstacleScale > MaxObstacleScale ? MaxObstacleScale : obstacleScale; }
		}

		private GameObject heroObj;
		public GameObject Hero { get { return heroObj; } set { heroObj = value; } }

		private List<GameObject> fingerFXList;
		/// <summary>
		/// Every ring ever instantiated, pooled or shown; OverGame recycles these and
		/// DestroyAllContainer destroys them.
		/// </summary>
		private List<GameObject> fingerFXAllList;

		private List<GameObject> ObstacleList;
		/// <summary>
		/// Every obstacle GetObstacle has handed out, each added once. Nothing here removes
		/// entries, so the list also holds obstacles that were since recycled.
		/// </summary>
		private List<GameObject> ObstacleOnBattleList;
		/// <summary>
		/// Maps an EasyTouch finger index to its ring; entries stay after the finger lifts.
		/// </summary>
		private Dictionary<int,Transform> fingerFXDic;

		private Transform nativeRoot;
		/// <summary>
		/// Most recently handed-out obstacle, which SpawnHandler asks whether the next one may
		/// appear.
		/// </summary>
		private GameObject lastObstacle;
		#endregion

		private EndlessBattleController()
		{
			nativeRoot  = GameObject.Find("NativeRoot").transform;	
		}

		internal enum GameState
		{
			InScene,
			play,
			Over,
			OutScene
		}

		internal GameState gameState;


		#region 触摸回调
		/// <summary>
		/// All three touch handlers start the round when the state is InScene, so whichever fires
		/// first calls PlayGame and the others then see play.
		/// </summary>
		private void OnTouchDown(Gesture gesture)
		{
			switch (gameState)
			{
				case GameState.InScene:
					PlayGame();
					break;
				case GameState.play:
					break;
			}

			// ScreenToWorldPoint takes z as the distance from the camera, so touches map onto a
			// plane 5.5 units in front of the main camera.
			Vector3 pos = new Vector3(gesture.position.x, gesture.position.y, 5.5f);
			Vector3 newPos = Camera.main.ScreenToWorldPoint(pos);
			SignalManager.SectionTouchSignal.Dispatch(newPos, gesture);
			if (fingerFXDic.ContainsKey(gesture.fingerIndex))
			{
				fingerFXDic[gesture.fingerIndex].position = newPos;
			}
		}

		private void OnFXTouchStart(Gesture gesture)
		{
			switch (gameState)
			{
				case GameState.InScene:
					PlayGame();
					break;
				case GameState.play:
					break;
			}

			// For a finger index seen before, the mapping is replaced by the newly taken ring.
			GameObject go = GetFingerFX();
			if (fingerFXDic.ContainsKey(gesture.fingerIndex))
			{
				fingerFXDic[gesture.fingerIndex] = go.transform;
			}
			else
			{
				fingerFXDic.Add(gesture.fingerIndex, go.transform);
			}
			go.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, 5.5f));
			go.SetActive(true);
		}

		private void OnFXTouchUp(Gesture gesture)
		{
			switch (gameState)
			{
				case GameState.InScene:
					PlayGame();
					break;
				case GameState.play:
					break;
			}

			// The ring is pooled, but its dictionary entry remains until that finger index starts
			// a new touch.
			if (fingerFXDic.ContainsKey(gesture.fingerIndex))
			{
				RecycleFingerFX(fingerFXDic[gesture.fingerIndex].gameObject);
			}
		}

		private void RecycleFingerFX(GameObject go)
		{
			go.SetActive(false);
			// Keeps a ring from entering the pool twice, since OverGame recycles every ring,
			// including idle ones.
			if (!fingerFXList.Contains(go))
			{
				fingerFXList.Add(go);
			}
		}
		#endregion

		#region 获取资源
		private GameObject GetFingerFX()
		{
			GameObject go;
			// Reuses the oldest pooled ring as it is, without calling InitFingerFX again.
			if (fingerFXList.Count > 0)
			{
				go = fingerFXList[0];
				fingerFXList.RemoveAt(0);
				return go;
			}
			// Chooses the prefab by finger id modulo 300; for example, id 305 loads Ring5.
			go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("FingerRing/Ring" + PlayerModel.Instance.CurrentFingerFXId % 300));
			go.GetComponent<FingerFX>().InitFingerFX(BattleModel.Instance.DefaultPhysicConfig.FingerMagnetismRadius);
			go.transform.SetParent(nativeRoot, false);
			fingerFXAllList.Add(go);
			return go;
		}

		private GameObject GetObstacle()
		{
			GameObject go = null;
			// Prefers a random idle obstacle. Only an empty pool leads to a new instance, where
			// index 0 to 8 maps to suffix 01 to 09.
			if (ObstacleList.Count > 0)
			{
				int idx = Random.Range(0, ObstacleList.Count);
				go = ObstacleList[idx];
				ObstacleList.RemoveAt(idx);
			}
			else
			{
				int idx = Random.Range(0, _obstacleNum);
				go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Endless/Endless_Obstacle_0" + (idx + 1)));
				go.transform.SetParent(nativeRoot, false);
			}
			if (!ObstacleOnBattleList.Contains(go))
			{
				ObstacleOnBattleList.Add(go);
			}
			// Reset runs before activation, so a reused obstacle starts fresh.
			go.GetComponent<EndlessBattleObstacle>().Reset();
			go.SetActive(true);

			lastObstacle = go;
			return go;
		}

		public void RecycleObstacle(GameObject go)
		{
			go.SetActive(false);
			// An obstacle that is already pooled is only deactivated; a newly pooled one is parked
			// 10 units below its parent's origin.
			if (!ObstacleList.Contains(go))
			{
				go.transform.localPosition = Vector3.down * 10;
				ObstacleList.Add(go);
			}
		}


		public void StopAllObstacle()
		{
			for (int i = 0; i < ObstacleOnBattleList.Count; i++)
			{
				ObstacleOnBattleList[i].GetComponent<EndlessBattleObstacle>().StopMove();
			}
		}

		public void ContinueAllObstacle()
		{
			for (int i = 0; i < ObstacleOnBattleList.Count; i++)
			{
				ObstacleOnBattleList[i].GetComponent<EndlessBattleObstacle>().ContinueMove();
			}
		}
		#endregion

		#region 缓存池管理

		/// <summary>
		/// Lists are created only when null, so repeated OnInScene calls keep existing pools. The
		/// obstacle pool is preloaded with one instance of each of the nine prefabs.
		/// </summary>
		private void InitAllContainer()
		{
			if (ObstacleOnBattleList == null)
			{
				ObstacleOnBattleList = new List<GameObject>();
			}

			if (ObstacleList == null)
			{
				ObstacleList = new List<GameObject>();
				for (int i = 0; i < _obstacleNum; i++)
				{
					GameObject go = Resources.Load<GameObject>("Endless/Endless_Obstacle_0" + (i + 1));
					GameObject itemObj = UnityEngine.Object.Instantiate(go);
					itemObj.transform.SetParent(nativeRoot, false);
					RecycleObstacle(itemObj);
				}
			}

			if (fingerFXAllList == null)
			{
				fingerFXAllList = new List<GameObject>();
			}

			if (fingerFXList == null)
			{
				fingerFXList = new List<GameObject>();
			}

			if (fingerFXDic == null)
			{
				fingerFXDic = new Dictionary<int, Transform>();
			}
		}

		/// <summary>
		/// Nulls every list afterwards so the next InitAllContainer rebuilds them.
		/// </summary>
		private void DestroyAllContainer()
		{
			UnityEngine.Object.Destroy(heroObj);

			EasyTouch.On_TouchDown -= OnTouchDown;
			EasyTouch.On_TouchStart -= OnFXTouchStart;
			EasyTouch.On_TouchUp -= OnFXTouchUp;
			foreach (GameObject item in ObstacleOnBattleList)
			{
				UnityEngine.Object.Destroy(item);
			}

			foreach (GameObject item in fingerFXAllList)
			{
				UnityEngine.Object.Destroy(item);
			}
			ObstacleList = null;
			ObstacleOnBattleList = null;
			fingerFXAllList = null;
			fingerFXList = null;
			fingerFXDic = null;
		}
		#endregion

		#region 逻辑
		/// <summary>
		/// The hero and containers must exist before OnResetScene, which positions and animates the
		/// hero.
		/// </summary>
		public void OnInScene()
		{
			gameState = GameState.InScene;

			EasyTouch.On_TouchStart += OnFXTouchStart;
			EasyTouch.On_TouchUp += OnFXTouchUp;
			EasyTouch.On_TouchDown += OnTouchDown;

			if (heroObj == null)
			{
				heroObj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Endless/EndlessHero"));
				heroObj.transform.SetParent(nativeRoot, false);
				heroObj.SetActive(true);
			}

			InitAllContainer();

			OnResetScene();
		}

		public void OnOutScene()
		{
			DestroyAllContainer();
			if (heroObj != null)
				UnityEngine.Object.Destroy(heroObj);
			// Removing an unsubscribed handler from a C# event does nothing, so repeating these
			// after DestroyAllContainer has no effect.
			EasyTouch.On_TouchStart -= OnFXTouchStart;
			EasyTouch.On_TouchUp -= OnFXTouchUp;
			EasyTouch.On_TouchDown -= OnTouchDown;
			gameState = GameState.OutScene;
		}

		public void OnResetScene()
		{
			// Restores the spawn and speed tuning from EndlessProperty; _speed_nowSpeed of 0 makes
			// NowSpeed report the start speed again.
			ObstacleNumb = 0;
			score = 0;
			playTimeCounter = 0;
			speed = StartSpeed;
			obstacleScale = MinObstacleScale;
			obstacleDistance = MaxObstacleDistance;

			gameState = GameState.InScene;

			_spawn_Timer = 0;
			_spawn_Interval = EndlessProperty.spawn_Interval;
			_spawn_incrementTimer = 0;
			_spawn_intervalIncrementInterval = EndlessProperty.spawn_intervalIncrementInterval;
			_spawn_intervalIncrement = EndlessProperty.spawn_intervalIncrement;

			_speed_Timer = 0;
			_speed_incrementInterval = EndlessProperty.speed_incrementInterval;
			_speed_intervalIncrement = EndlessProperty.speed_intervalIncrement;
			_speed_startSpeed = EndlessProperty.speed_startSpeed;
			_speed_nowSpeed = 0;

			gameState = GameState.InScene;
			// Places the hero 3 units left of its parent's origin and loops the skeleton animation
			// ani on track 0.
			heroObj.transform.localPosition = Vector3.left * 3;
			heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "ani", true);
			heroObj.SetActive(true);
		}

		private void PlayGame()
		{
			// OnResetScene leaves the state at InScene, so play is set only after the hero's
			// physics and input are re-enabled.
			OnResetScene();
			heroObj.GetComponent<Rigidbody2D>().isKinematic = false;
			heroObj.GetComponent<EndlessNegativeIron>().enabled = true;
			heroObj.transform.position = Vector3.left * 3;
			heroObj.transform.localEulerAngles = Vector3.zero;
			heroObj.SetActive(true);
			gameState = GameState.play;
			GetObstacle();
			isPause = false;
		}

		public void OverGame()
		{
			gameState = GameState.Over;
			heroObj.GetComponent<EndlessNegativeIron>().enabled = false;
			
			heroObj.GetComponent<Rigidbody2D>().isKinematic = true;
			heroObj.transform.position = Vector3.left * 3;
			heroObj.transform.localEulerAngles = Vector3.zero;
			for (int i = 0; i < ObstacleOnBattleList.Count; i++)
			{
				RecycleObstacle(ObstacleOnBattleList[i]);
			}
			foreach (GameObject item in fingerFXAllList)
			{
				RecycleFingerFX(item);
			}
			heroObj.SetActive(false);
			DisplayUtil.OpenWindow(Resources.Load("Window/Win/EndlessWinWindow") as GameObject, null, DisplayUtil.WINDOW_OPEN_TIME);
		}

		public void Update()
		{
			if (isPause)
			{
				return;
			}

			switch (gameState)
			{
				case GameState.InScene:
					// Outside play, the rigidbody is held kinematic each frame so physics cannot
					// move the hero.
					heroObj.GetComponent<Rigidbody2D>().isKinematic = true;
					break;
				case GameState.play:
					playTimeCounter += Time.deltaTime;
					SpawnHandler();
					SpeedHandler();
					break;
				case GameState.Over:
					heroObj.GetComponent<Rigidbody2D>().isKinematic = true;
					break;
				default:
					break;
			}
		}
		#endregion

		#region 障碍生成间隔控制
		private float _spawn_Timer;
		private float _spawn_Interval = EndlessProperty.spawn_Interval;
		private float _spawn_incrementTimer;
		private float _spawn_intervalIncrementInterval = EndlessProperty.spawn_intervalIncrementInterval;
		private float _spawn_intervalIncrement = EndlessProperty.spawn_intervalIncrement;

		private void SpawnHandler()
		{
			_spawn_Timer += Time.deltaTime;
			// Checks run only on frames whose count is a multiple of five. The timer keeps growing
			// while a spawn is blocked, so it happens at the first check that passes.
			if ((Time.frameCount % 5 == 0) && _spawn_Timer >= _spawn_Interval)
			{
				// Once any obstacle has been handed out this list never empties, so from then on
				// the last obstacle must agree through CanSpawnNext.
				if (ObstacleOnBattleList.Count > 0)
				{
					var lastElement = lastObstacle.GetComponent<EndlessBattleObstacle>();
					if (lastElement.CanSpawnNext())
					{
						GetObstacle();
						_spawn_Timer = 0;
					}
				}
				else
				{
					GetObstacle();
					_spawn_Timer = 0;
				}
			}

			_spawn_incrementTimer += Time.deltaTime;
			// Subtracting keeps the overshoot: with an interval of 10, a timer at 10.02 carries on
			// from 0.02.
			if (_spawn_incrementTimer >= _spawn_intervalIncrementInterval)
			{
				_spawn_incrementTimer -= _spawn_intervalIncrementInterval;
				_spawn_Interval -= _spawn_intervalIncrement;
			}
		}
		#endregion

		#region 速度控制

		private float _speed_Timer;
		private float _speed_incrementInterval = EndlessProperty.speed_incrementInterval;
		private float _speed_intervalIncrement = EndlessProperty.speed_intervalIncrement;
		private float _speed_startSpeed = EndlessProperty.speed_startSpeed;
		private float _speed_nowSpeed;

		/// <summary>
		/// The first step reads the start speed through the getter, so NowSpeed becomes start plus
		/// one increment.
		/// </summary>
		private void SpeedHandler()
		{
			_speed_Timer += Time.deltaTime;
			if (_speed_Timer >= _speed_incrementInterval)
			{
				_speed_Timer -= _speed_incrementInterval;
				NowSpeed = NowSpeed + _speed_intervalIncrement;
			}
		}

		public float NowSpeed
		{
			get
			{
				// Zero marks a speed not yet raised this round.
				if (_speed_nowSpeed == 0)
				{
					return _speed_startSpeed;
				}
				else
				{
					return _speed_nowSpeed;
				}
			}
			private set { _speed_nowSpeed = value; }
		}

	}
	#endregion
}
