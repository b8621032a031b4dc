/*
 * Builds a side-scrolling run ahead of the camera by choosing section templates and queuing copies
 * of them along the x axis. SetDataObject collects the section data for this plane, and
 * StartGenerate places the first spawn point ahead of the player, gathers DataSection templates,
 * starts the queue coroutine and turns generation on. While the spawn point is not far enough past
 * the camera's right edge, Update calls GenerateNewObstacle, which walks data sets, their parts
 * and each part's obstacles. GenerateSection only enqueues a placement and advances nextPos.x by
 * the template's collider width. ProcessGenQueueCR later instantiates each clone, copies its
 * children over several frames, activates it and thins its power-ups. Init, called from Start,
 * clears the list SetDataObject fills, so SetDataObject must run after Start.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace LORVINEX
{
		
/// <summary>
/// Every clone it makes becomes its child; StartGenerate deletes them all before starting again.
/// </summary>
[System.Serializable]
public class GenerateSectionNew : ALTBehaviour 
{
	/// <summary>
	/// Placed instead of a picked section once the run would reach its target distance;
	/// RefreshAllSections replaces it with the last DataSection flagged terminal.
	/// </summary>
	public GameObject terminalSection;
	public GameObject enemySpawn;
	/// <summary>
	/// Data sets and section templates whose plane differs from this one are ignored.
	/// </summary>
	public RunnerPlane runnerPlane;
	public float startSpace = 20f;
	/// <summary>
	/// When false, wrapping past the last data set skips index 0, as long as there is more than one
	/// set.
	/// </summary>
	bool repeatFirst = true;
	
	/// <summary>
	/// Only x is used: the left edge of the next placement, copied into each queued
	/// GenSectionParam.
	/// </summary>
	Vector3 nextPos;
	/// <summary>
	/// Player position at the last disable, used by RefreshAllSections to age section usage by the
	/// distance covered since.
	/// </summary>
	Vector3 disabledPos;
	DataProcSections currProcSections;
	bool hasGenerated = false;
	/// <summary>
	/// Makes RunGenerateFinished post only once between calls to Init.
	/// </summary>
	bool notifiedGenerated = false;
	/// <summary>
	/// Unchosen coin groups are destroyed only when this is true.
	/// </summary>
	bool isPlayMode = false;
	bool generateActive = false;
	public float lookAhead = 30f;
	/// <summary>
	/// World x of the farthest power-up kept so far; 0 means none kept yet.
	/// </summary>
	float lastPowerUpX = 0f;
	float cameraOrthSize = 0f;
	float cameraHalfWidth = 0f;
	
	int currProcSectionsIdx = 0;
	int currPartIdx = 0;
	int currSubPartIdx = 0;
	/// <summary>
	/// Space plus width placed so far in the current part, compared with part.length by random and
	/// auto parts.
	/// </summary>
	int currTotalLength = 0;
	/// <summary>
	/// Index of the last obstacle placed; -1 after a part change so any first roll is accepted.
	/// </summary>
	int prevSubPartIdx = 0;
	/// <summary>
	/// Part whose obstacles are loaded in obstacleSet; a different part triggers a reload.
	/// </summary>
	InfoProcPart prevPart;
	string currTheme = string.Empty;
	
	/// <summary>
	/// Once ready, it is reset only when the spawn point is far enough ahead, so while behind, one
	/// placement is made per frame.
	/// </summary>
	Counter delay = new Counter(0.5f);
	GSRun gsRun;
	
	List<GameObject> obstacleSet = new List<GameObject>();
	List<DataProcSections> procSectionsSet = new List<DataProcSections>();
	/// <summary>
	/// DataSection templates that auto parts pick from.
	/// </summary>
	List<GameObject> allSections = new List<GameObject>();
	RunnerController player;
	
	/// <summary>
	/// One pending placement: the template, whether it came from an auto part, the difficulty
	/// window passed on to activation, and its x.
	/// </summary>
	class GenSectionParam
	{
		public GameObject source;
		public bool auto;
		public float diffMin;
		public float diffMax;
		public float posX;
	};
	
	/// <summary>
	/// Filled by GenerateSection and drained one item at a time by ProcessGenQueueCR.
	/// </summary>
	Queue<GenSectionParam> genQueue = new Queue<GenSectionParam>();
	
	/// <summary>
	/// Appends to procSectionsSet in holder order, so index 0 plays first; the list is not cleared
	/// here.
	/// </summary>
	public void SetDataObject(GameObject goDataSource)
	{
		if(goDataSource == null)
		{
			return;
		}
		
		DataProcHolder dataHolder = goDataSource.GetComponent<DataProcHolder>();
		if(dataHolder == null)
		{
			return;
		}

		repeatFirst = dataHolder.repeatFirst;
		
		currTheme = dataHolder.theme;
		Util.Log("SetDataObject theme " + currTheme);
		
		foreach(GameObject go in dataHolder.dataSet)
		{
			DataProcSections data = go.GetComponent<DataProcSections>();
			if(data == null)
			{
				continue;
			}
			
			if(data.plane != this.runnerPlane)
			{
				continue;
			}
			
			if(NemesisDatas.MultiPlayer && data.name == "Ground00")
			{
				continue;
			}		
			
			// A flag that is absent or stored as 0 keeps the data.
			if(!string.IsNullOrEmpty(data.prefsIgnoreFlag) && GameMgr.GetUDM().HasKey(data.prefsIgnoreFlag))
			{
				int ignore = GameMgr.GetUDM().GetInt(data.prefsIgnoreFlag, 0);
				if(ignore != 0)
				{
					continue;
				}
			}

			procSectionsSet.Add(data);
		}
		
		
	}
	
	public void StartGenerate()
	{	
		
		Util.Log(GetType().Name + "::" + System.Reflection.MethodBase.GetCurrentMethod().Name);
		
		GameObject goPlayer = GameMgr.Instance.GetPlayerGO();
		if(goPlayer != null && goPlayer.transform != null)
		{
			// Without a player, nextPos.x keeps its previous value.
			nextPos.x = goPlayer.transform.position.x + startSpace;
			player = goPlayer.GetComponent<RunnerController>();
		}		
		
		lastPowerUpX = 0f;
		// Appends to allSections; only Init empties that list.
		RefreshAllSections();
		
		StopCoroutine("ProcessGenQueueCR");
		StopCoroutine("CopyChildrenCR");
		genQueue.Clear();
		Util.DeleteAllChildren(this.gameObject, string.Empty);
		// Started by name so the StopCoroutine(string) calls here and in OnDisable can stop it.
		StartCoroutine("ProcessGenQueueCR");
		
		this.gameObject.SetActive(true);
		
        currProcSections = null;
		
		if(procSectionsSet.Count > 0)
		{
			currProcSections = procSectionsSet[0];
			
			if(GetAudioMgr() != null)
			{
				GetAudioMgr().SetBGMusic(currProcSections.bgMusic, true);
			}
		}
		
		// With no data, finished is posted at once so listeners do not wait, and Update stays
		// idle.
		if(currProcSections == null)
		{
			UnityEngine.Debug.LogWarning("NO DATA TO GENERATE RUN");
			
			// If no data, notify GameObject is ready
			GetNotifyMgr().PostNotify(NotifyType.RunGenerateFinished, this);

			generateActive = false;
			return;
		}
		
		generateActive = true;
	}
	
	// Use this for initialization
	void Start () 
	{
		Init();
		
		GameStateMgr gameStateMgr = GameMgr.Instance.GetGameStateMgr();
		gsRun = gameStateMgr.GetGameState("run") as GSRun;
		
	}
	
	// Update is called once per frame
	void Update () 
	{	
		// When the delay is ready, either the spawn point is far enough ahead and the 0.5 s wait
		// restarts, or one more placement is made.
		if(!generateActive)
		{
			return;
		}
		
		delay.Update(Time.deltaTime);
		if(delay.IsReady())
		{
			if(CheckNextPosTooFar())
			{
				delay.Reset();
			}
			else
			{
				GenerateNewObstacle();
			}
		}
		
	}
	
	void OnEnable()
	{
	}
	
	/// <summary>
	/// Queued placements are dropped; the player position is recorded for RefreshAllSections.
	/// </summary>
	void OnDisable()
	{
		StopCoroutine("ProcessGenQueueCR");
		StopCoroutine("CopyChildrenCR");
		genQueue.Clear();
		if(player != null)
		{
			disabledPos = player.transform.position;
		}		
		
		Util.LogDebug("GenerateSectionNew::OnDisable()");
		Util.LogDebug("disabledPos = " + disabledPos);
	}
	
	public void Init()
	{
		currProcSections	= null;
		nextPos			= new Vector3();
		notifiedGenerated	= false;
		isPlayMode			= false;
		generateActive		= false;
		hasGenerated		= false;
		lastPowerUpX		= 0f;
		cameraOrthSize		= 0f;
		cameraHalfWidth		= 0f;
		
		currProcSectionsIdx = 0;
		currPartIdx 			= 0;
		currSubPartIdx 		= 0;
		currTotalLength		= 0;
		prevSubPartIdx		= 0;
		prevPart				= null;
		
		obstacleSet.Clear();
		procSectionsSet.Clear();
		allSections.Clear();
		genQueue.Clear();
		// Lets the first Update after StartGenerate check without waiting.
		delay.ForceReady();
	}
	
	void IncSubPartIdx()
	{
		currSubPartIdx++;
	}
	
	void IncPartIdx()
	{
		currPartIdx++;
		currSubPartIdx = 0;
		prevSubPartIdx = -1;
		currTotalLength = 0;
	}
	
	/// <summary>
	/// Example: with 3 sets, index 3 wraps to 0, or to 1 when repeatFirst is false; with 1 set it
	/// stays 0.
	/// </summary>
	void IncProcSectionsIdx()
	{
		currProcSectionsIdx++;
		currPartIdx = 0;
		currSubPartIdx = 0;
		prevSubPartIdx = -1;
		currTotalLength = 0;
		
		if(currProcSectionsIdx >= procSectionsSet.Count)
		{
			currProcSectionsIdx = currProcSectionsIdx % procSectionsSet.Count;
			
			if(currProcSectionsIdx == 0 && !repeatFirst)
			{
				if(procSectionsSet.Count > 1)
				{
					currProcSectionsIdx++;
				}
			}
		}
		
		DataProcSections procData = GetDataProcSections(currProcSectionsIdx);
		currProcSections = procData;
		if(procData != null && GetAudioMgr() != null)
		{
			GetAudioMgr().SetBGMusic(procData.bgMusic, true);
		}
		
		Util.Log("Current section data = " + currProcSectionsIdx);
	}
	
	/// <summary>
	/// Half-width is the visible width over two: orthographicSize 5 at 1920x1080 gives 10/1080*1920
	/// ≈ 17.78, so half ≈ 8.89. With the camera at x 0 and lookAhead 30, this is true once
	/// nextPos.x exceeds 38.89. Without a main camera it returns false.
	/// </summary>
	bool CheckNextPosTooFar()
	{
		if(Camera.main == null)
		{
			return false;
		}

		if(cameraOrthSize != Camera.main.orthographicSize)
		{
			float orthSize = Camera.main.orthographicSize * 2f;
			float fullWidth = orthSize / Screen.height * Screen.width;
			cameraHalfWidth = fullWidth * 0.5f;
		}
		
		float camPosX = Camera.main.transform.position.x + cameraHalfWidth;
		if(nextPos.x > camPosX + lookAhead)
		{
			if(!notifiedGenerated && GetNotifyMgr() != null)
			{
				GetNotifyMgr().PostNotify(NotifyType.RunGenerateFinished, this);
				notifiedGenerated = true;
			}
			
			return true;
		}
		
		return false;
	}
	
	void RefreshAllSections()
	{
		if(GetGameStateMgr() == null)
		{
			return;
		}
		GameState gs = GetGameStateMgr().GetCurrentState();
		if(gs == null)
		{
			return;
		}
		
		GameObject goBase = gs.goBase;
		if(goBase == null)
		{
			return;
		}
		
		
		
		// Example: disabled at x 120 and now at 150, each section gets 30 added to its last-used
		// distance instead of being reset.
		float useDistance = 0f;
		if(this.player != null)
		{
			Vector3 currPos = this.player.transform.position;
			if(disabledPos.x > 0f && disabledPos.x < currPos.x)
			{
				useDistance = currPos.x - disabledPos.x;
			}
		}
		if(useDistance != 0f)
		{
			Util.LogDebug("lastUsedDistance += " + useDistance);
		}
		
		// Includes inactive objects, since templates are usually kept disabled.
		DataSection[] sections = goBase.GetComponentsInChildren<DataSection>(true);
		foreach(DataSection ds in sections)
		{
			if(ds == null || ds.gameObject == null)
			{
				continue;
			}
			
			if(ds.plane != this.runnerPlane)
			{
				continue;
			}
			
			if(useDistance <= 0f)
			{
				ds.InitUsed();
			}
			else
			{
				ds.AddLastUsedDistance(useDistance);
			}
			
			allSections.Add(ds.gameObject);
			ds.ComputeMinMax();

			if(ds.terminalSection)
			{
				terminalSection = ds.gameObject;
			}
		}
		
	}
	
	/// <summary>
	/// The list is cleared first, so it stays empty if the base object cannot be reached.
	/// </summary>
	void RefreshObstacleSet(InfoProcPart part)
	{
		this.obstacleSet.Clear();
		
		if(GetGameStateMgr() == null)
		{
			return;
		}
		GameState gs = GetGameStateMgr().GetCurrentState();
		if(gs == null)
		{
			return;
		}
		
		GameObject goBase = gs.goBase;
		if(goBase == null)
		{
			return;
		}
		
		// A null separator splits the names on whitespace; names that are not found are skipped.
		string[] obstacleNames = part.obstacleNames.Split( (char[])null, StringSplitOptions.RemoveEmptyEntries );
		foreach(string s in obstacleNames)
		{
			GameObject go = Util.Find(goBase, s);
			if(go == null)
			{
				continue;
			}
			
			this.obstacleSet.Add(go);
		}
		
		currSubPartIdx = 0;
	}
	
	DataProcSections GetDataProcSections(int index)
	{
		if(index < 0 || index >= procSectionsSet.Count)
		{
			return null;
		}
		if(procSectionsSet.Count <= 0)
		{
			return null;
		}
		return procSectionsSet[index];
	}
	
	bool InRange(float val, float min, float max, bool inclusive = true)
	{
		if(inclusive)
		{
			return min <= val && val <= max;
		}
		return min < val && val < max;
	}
	
	/// <summary>
	/// Returns true when something was placed or a part was skipped as empty space. A null data set
	/// stops generation; a null part moves on to the next data set on the next call.
	/// </summary>
	bool GenerateNewObstacle()
	{
		DataProcSections procData = GetDataProcSections(currProcSectionsIdx);
		if(procData == null)
		{
			generateActive = false;
			return false;
		}
		
		InfoProcPart part = procData.GetPart(currPartIdx);
		
		if(part == null)
		{
			IncProcSectionsIdx();
			return false;
		}

		if(part != prevPart)
		{
			RefreshObstacleSet(part);
			prevPart = part;
			// A non-auto part with no obstacles just becomes a gap of part.length.
			if(obstacleSet.Count <= 0 && !part.auto)
			{
				nextPos.x += part.length;
				IncPartIdx();
				return true;
			}
		}
		
		// Random and auto parts keep placing while currTotalLength is at most part.length; after
		// that control reaches IncPartIdx below.
		if(part.random || part.auto)
		{
			// spawn section using random pick
			
			if(currTotalLength <= part.length)
			{
				if(part.auto)
				{
					float diffInc = 0;
					if(part.diffIncDist > 0)
					{
						// The difficulty window rises with the distance placed in this part; with
						// diffIncDist not positive it stays fixed.
						diffInc = currTotalLength / part.diffIncDist;
					}
					float diffMin = part.diffMinMax.min + diffInc;
					float diffMax = part.diffMinMax.max + diffInc;
					
					

					int activeSectionFrequency = 0;
					int validSectionFrequency = 0;
					int noDiffIncFrequency = 0;
					int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
					List<DataSection> activeSet = new List<DataSection>();
					List<DataSection> validNoDiffIncSet = new List<DataSection>();
					List<DataSection> validSetNoDiff = new List<DataSection>();
					
					foreach(GameObject go in allSections)
					{
						if(go == null)
						{
							continue;
						}
						
						DataSection ds = go.GetComponent<DataSection>();
						if(ds == null)
						{
							continue;
						}
						
						if(ds.playerLevel > playerLevel)
						{
							continue;
						}
						
						if(!ds.CanUse(nextPos.x))
						{
							continue;
						}
						
						if(!ds.ValidWithTheme(currTheme))
						{
							continue;
						}
						
						// A section matches when its min or max difficulty falls inside the raised
						// window, and alwaysUsed sections always match. Others go only into the
						// fallback sets: those matching the unraised window into both, the rest
						// into validSetNoDiff.
						if(!ds.alwaysUsed) 
						{
							if( InRange(ds.GetDiffMin(), diffMin, diffMax) ||
								InRange(ds.GetDiffMax(), diffMin, diffMax)
							  )
							{
								// ok
							}
							else
							{
								if( InRange(ds.GetDiffMin(), diffMin-diffInc, diffMax-diffInc) ||
									InRange(ds.GetDiffMax(), diffMin-diffInc, diffMax-diffInc)
								  )
								{
									noDiffIncFrequency += ds.frequency;
									validSectionFrequency += ds.frequency;
									validNoDiffIncSet.Add(ds);
									validSetNoDiff.Add(ds);
								}
								else
								{
									validSectionFrequency += ds.frequency;
									validSetNoDiff.Add(ds);
								}
								
								continue;
							}
						}

						activeSectionFrequency += ds.frequency;
						noDiffIncFrequency += ds.frequency;
						validSectionFrequency += ds.frequency;
						activeSet.Add(ds);
						validNoDiffIncSet.Add(ds);
						validSetNoDiff.Add(ds);
						
					}
					
					// Falls back first to the unraised window, then to every section that passed
					// the level, usage and theme checks.
					if(activeSet.Count <= 0)
					{
						Util.LogWarning("Can't pick a valid section: diffMin=" + diffMin + 
							"; diffMax=" + diffMax + 
							"; playerLevel=" + playerLevel + 
							"; currTheme=" + currTheme 
						);
						if(validNoDiffIncSet.Count > 0)
						{
							Util.LogWarning("Using validSetNoDiffInc. Count = " + validNoDiffIncSet.Count);
							activeSet = validNoDiffIncSet;
							activeSectionFrequency = noDiffIncFrequency;
						}
						else
						{
							Util.LogWarning("Using validSetNoDiff. Count = " + validSetNoDiff.Count);
							activeSet = validSetNoDiff;
							activeSectionFrequency = validSectionFrequency;
						}
					}
					
					{
						int fixedFreq = 0;
						// Picks in [0, activeSectionFrequency); the walk takes the first section
						// whose running total passes the pick. Example: frequencies 3 and 5 give
						// totals 3 and 8, so picks 0 to 2 choose the first and 3 to 7 the second.
						// A section with frequency 0 is never chosen.
						int randFreq = UnityEngine.Random.Range(0, activeSectionFrequency);
						foreach(DataSection ds in activeSet)
						{
							fixedFreq += ds.frequency;
							if(randFreq < fixedFreq)
							{
								// A skipped section has already added its frequency, so a later
								// section can take the pick.
								if(ds.plane != this.runnerPlane)
								{
									continue;
								}
								
								BoxCollider2D box = ds.gameObject.GetComponent<BoxCollider2D>();
								
								int dist = this.GetUserDataMgr().GetInt("RunLevelTargetDistance", 0);
								bool isEndlessMode = this.GetUserDataMgr().GetBool("RunIsEndlessMode", false);
								
								// Example: target 1000, nextPos.x 960 and a picked width of 50
								// give 1010, so the terminal section is placed instead;
								// currTotalLength is not updated.
								if(		!NemesisDatas.MultiPlayer &&
										box != null && !isEndlessMode && 
										(int)box.size.x + (int)nextPos.x >= dist && 
										terminalSection != null
								)
								{
									GenerateSection(terminalSection);
									return true;
								}
								
								int posXOld = (int)nextPos.x;
								
								float randSpace = part.space.GetRandomInt();
								nextPos.x += randSpace;
							
								// Marked used at its left edge, after the spacing.
								ds.SetUsed(nextPos.x);
								GenerateSection(ds.gameObject, true, diffMin, diffMax);
								
								// Example: nextPos.x 100, space 5, width 40 leave nextPos.x at 145
								// and add 45.
								currTotalLength += (int)nextPos.x - posXOld;
								
								return true;
							}
						}
					}

				}
				else
				{
					int length = obstacleSet.Count;
					int lastIdx = length - 1;
					int index = UnityEngine.Random.Range(0, lastIdx+1);

					// When there are several obstacles, a roll that repeats the previous index
					// places nothing and returns false, and the next call rolls again.
					if(length == 1 || (prevSubPartIdx != index && length > 1 ) )
					{
						int posXOld = (int)nextPos.x;
						
						float randSpace = part.space.GetRandomInt();
						nextPos.x += randSpace;
						
						GenerateSection(obstacleSet[index]);
						prevSubPartIdx = index;
						
						currTotalLength += (int)nextPos.x - posXOld;
						
						return true;
					}
					return false;
				}

			}
		}
		else
		{
			// spawn section ordered
			if(currSubPartIdx >= 0 && currSubPartIdx < obstacleSet.Count)
			{
				float randSpace = part.space.GetRandomInt();
				nextPos.x += randSpace;

				GenerateSection(obstacleSet[currSubPartIdx]);
				prevSubPartIdx = currSubPartIdx;
				
				IncSubPartIdx();
				
				return true;
			}
		}

		// Also reached when the weighted walk picks nothing, e.g. when all frequencies are 0, so
		// the part ends.
		IncPartIdx();
		return false;

	}
	
	void GenerateSection(GameObject section)
	{
		GenerateSection(section, false, 0f, 0f);
	}
	
	/// <summary>
	/// posX records the left edge before nextPos.x moves past the section; a template without a
	/// BoxCollider2D adds no width.
	/// </summary>
	void GenerateSection(GameObject section, bool auto, float diffMin, float diffMax)
	{
		
		if(section != null)
		{
			GenSectionParam param = new GenSectionParam();
			param.source = section;
			param.auto = auto;
			param.diffMin = diffMin;
			param.diffMax = diffMax;
			param.posX = nextPos.x;
			
			genQueue.Enqueue(param);
		}
		
		BoxCollider2D box = section.GetComponent<BoxCollider2D>();
		if(box)
		{
			nextPos.x += box.size.x;
		}
		
	}
	
	IEnumerator ProcessGenQueueCR()
	{
		while(true)
		{
			// Polls about 30 times a second while the queue is empty.
			if(genQueue.Count <= 0)
			{
				yield return new WaitForSeconds(1 / 30f);
				continue;
			}
		
			GenSectionParam param = genQueue.Dequeue();
			if(param == null || param.source == null)
			{
				continue;
			}
			
			GameObject source = param.source;
			
			// The template's children are parked on a temporary object so Instantiate copies only
			// the root and its components; they are put back right after and copied by
			// CopyChildrenCR.
			GameObject temp = new GameObject("Temp");
			temp.transform.parent = source.transform.parent;
			temp.transform.localPosition = source.transform.localPosition;

			List<Transform> children = new List<Transform>();
			foreach(Transform t in source.transform)
			{
				children.Add(t);
			}
			
			foreach(Transform t in children)
			{
				t.parent = temp.transform;
			}
			
			GameObject clone = (GameObject)GameObject.Instantiate(source);
			clone.SetActive(true);
			
			clone.transform.parent = this.transform;
			clone.transform.localPosition = Vector3.zero;

			foreach(Transform t in children)
			{
				t.parent = source.transform;
			}
			
			GameObject.Destroy(temp);
			children = null;
			
			Vector3 tempPos = new Vector3();
			// Shifts the clone so its collider's left edge sits at posX. Example: center 10 and
			// width 40 give a left edge of -10, so with posX 200 the clone goes to 210.
			BoxCollider2D box = clone.GetComponent<BoxCollider2D>();
			if(box)
			{
				float halfWidth = box.size.x * 0.5f;
				
				float minX = box.center.x - halfWidth;
				float xOffset = -minX;
				
				tempPos.x += xOffset;
			}
			tempPos.x += param.posX;
			clone.transform.localPosition = tempPos;
			
			clone.AddComponent("DeleteSection");
			
			CopyChildrenParam copy = new CopyChildrenParam();
			copy.parentSrc = param.source;
			copy.parentDst = clone;
			// Waits until every child is copied before activating the section.
			yield return StartCoroutine("CopyChildrenCR", copy);
			
			// Sections from non-auto parts keep one random coin group, and their GenerateCurvy
			// objects move under this object.
			if(!param.auto)
			{
				List<GameObject> genCoinSet = new List<GameObject>();
				Util.GetObjectsWithTag(clone, "GenCoin", genCoinSet, true);
				ProcessCoinGroup(genCoinSet);

				GenerateCurvy[] curvies = clone.GetComponentsInChildren<GenerateCurvy>();
				foreach(GenerateCurvy c in curvies)
				{
					c.transform.parent = this.transform;
					
					if(c.gameObject != null)
					{
						c.gameObject.AddComponent<DeleteObject>();
					}
				}
			}
			
			clone.SetActive(true);
			
			DataSection ds = clone.GetComponent<DataSection>();
			if(ds != null)
			{
				// anyDiff is set when the last kept power-up lies before this clone's x, at most
				// 100 units behind it.
				bool anyDiff = false;
				// anyDiff is set when the last kept power-up is within 100 units of this clone.
				if(param.posX - lastPowerUpX <= 100f && lastPowerUpX > 0f)
				{
					anyDiff = true;
				}
				
				yield return StartCoroutine(ds.ActivateCoroutine(param.diffMin, param.diffMax, anyDiff));
			}
			
			// All power-ups in one clone are kept or destroyed together.
			if(param.auto)
			{
				List<GameObject> powerUpSet = new List<GameObject>();
				SpawnPrefab[] powerups = clone.GetComponentsInChildren<SpawnPrefab>(true);
				foreach(SpawnPrefab p in powerups)
				{
					if(p.source.CompareTag("GenPowerUp"))
					{
						powerUpSet.Add(p.gameObject);
					}
				}
				Util.GetObjectsWithTag(clone, "GenPowerUp", powerUpSet, true);				
				Util.GetObjectsWithTag(clone, "PowerUp", powerUpSet, true);
				
				
				if(powerUpSet.Count > 0)
				{
					float farthestX = 0f;
					
					foreach(GameObject go in powerUpSet)
					{
						float posX = go.transform.position.x;
						if(farthestX < posX)
						{
							farthestX = posX;
						}
					}
					
					
					float minPowerUpSpace = currProcSections.minPowerUpSpace;
					
					if(player != null)
					{
						minPowerUpSpace *= player.GetBoostPowerUpDistMult();
					}
					else
					{
						UnityEngine.Debug.LogWarning("player == null");
					}
					
					// Example: last 300, minimum space 150: a farthest power-up at 420 is 120
					// away, so all are destroyed; one at 460 is kept and becomes the new last.
					if(	lastPowerUpX <= 0f || 
							farthestX - lastPowerUpX >= minPowerUpSpace
					)
					{
						lastPowerUpX = farthestX;
					}
					else
					{
						foreach(GameObject go in powerUpSet)
						{
							GameObject.Destroy(go);
						}
					}
					
					yield return new WaitForEndOfFrame();
				}
				
				
				
			}
			
		}
		
	}
	
	class CopyChildrenParam
	{
		public GameObject parentSrc;
		public GameObject parentDst;
	};
	
	/// <summary>
	/// Copies each direct child, with its descendants, local transform and active state, then waits
	/// two frames, so a template with 5 children takes at least 10 frames.
	/// </summary>
	IEnumerator CopyChildrenCR(CopyChildrenParam p)
	{
		if(p == null)
		{
			yield break;
		}
		
		GameObject parentDst = p.parentDst;
		GameObject parentSrc = p.parentSrc;
		
		if(parentDst == null || parentSrc == null)
		{
			yield break;
		}
		
		foreach (Transform tSrc in parentSrc.transform) 
		{
			GameObject childSrc = tSrc.gameObject;
			GameObject childDst = (GameObject)GameObject.Instantiate(tSrc.gameObject);
			
			if(childSrc == null || childDst == null)
			{
				yield return new WaitForEndOfFrame();
				continue;
			}
			
			childDst.transform.parent = parentDst.transform;
			childDst.transform.localPosition	= childSrc.transform.localPosition;
			childDst.transform.localScale		= childSrc.transform.localScale;
			childDst.transform.localRotation	= childSrc.transform.localRotation;
			childDst.SetActive(childSrc.activeSelf);
			
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// An empty list does nothing; otherwise the one chosen group is activated.
	/// </summary>
	void ProcessCoinGroup(List<GameObject> genCoinSet)
	{
		int coinIdx = UnityEngine.Random.Range(0, genCoinSet.Count);
		
		for(int i = 0; i < genCoinSet.Count; ++i)
		{
			if(i == coinIdx)
			{
				genCoinSet[i].SetActive(true);
			}
			else
			{
				if(isPlayMode)
				{
					GameObject.Destroy(genCoinSet[i]);
				}
			}
		}
	}
	
};

}
