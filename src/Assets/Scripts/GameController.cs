/*
 * Runs one puzzle scene on a grid of target cells, where the player drags block groups by touch or
 * mouse until every target cell is covered. In the normal path, LoadLevel reads a level text
 * resource, spawns each group with its initial and solution positions, and builds one target cell
 * under each block at the solution position. When m_bCreateLevel is set, Start instead draws
 * random shapes onto an 8 by 11 grid one per frame and stores where each group lands as its
 * solution position, and GetAsString writes groups back in the format LoadLevel parses. Update,
 * the touch handlers and the animation coroutines share the state flags and the lists
 * m_blockGroups and m_emptyBlocks. In multiplayer mode, ping, random-number, start and completion
 * messages pass through MPServices, and the side with the larger random number picks the level for
 * both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using System;
using System.Globalization;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>
/// Implements LevelInfo through GetAsString, which serialises the block groups in the scene.
/// </summary>
public class GameController : MonoBehaviour , LevelInfo {
	
	/// <summary>
	/// Grid size used by the generation path: both occupancy matrices are m_rows by m_cols, and
	/// m_emptyBlocks is then laid out row-major, so cell (row, col) is at index row * m_cols + col.
	/// </summary>
	const int m_rows = 8;
	const int m_cols = 11;
 
	public AudioClip m_buttonAudioClip;
	
	public GameObject m_ratingScreenPrefab;
	public GameObject m_pauseScreenPrefab;
	
	public GameObject m_blockEmptyPrefab;	
	/// <summary>
	/// Indexed directly by the integer type read from a level file, so the array order must match
	/// the type numbers written by GetAsString.
	/// </summary>
	public GameObject []m_groupTypePrefabs;
	
	/// <summary>
	/// Parent transform for the grid cells created in generation mode.
	/// </summary>
	public GameObject m_emptyBlockHolder;
	/// <summary>
	/// Selects the generation path in Start instead of loading a level file.
	/// </summary>
	public bool m_bCreateLevel = false;
	
	public GameObject m_LevelCompletedScreen;
	
	public TextMesh m_LevelText;
    public TextMesh m_LevelTextShadow;
	
	public GameObject m_Hand;
	public Material m_BlinkMaterial;
	public TextMesh m_NumOfHintTxt;
	public int m_MaxNumOfHints = 5;
	
	/// <summary>
	/// Set by the pause button, the back or menu key and the help screen; while it is true Update
	/// returns before handling touches. In the code shown, only ContinueFromPausedState clears it.
	/// </summary>
	private bool m_bPause = false;
	
	/// <summary>
	/// While true, the hint button is ignored and the group at index 0 of m_HintObjects cannot be
	/// picked up.
	/// </summary>
	private bool m_bHintON = false;
	
	/// <summary>
	/// True between a touch-down on a moveable group and the following touch-up;
	/// m_currentBlockGroup is the group being dragged.
	/// </summary>
	private bool m_bBlockTracking = false;
	private GameObject m_currentBlockGroup = null;
	
	/// <summary>
	/// Used only on desktop platforms, where it stands in for a touch so that TouchMovedAt runs
	/// every frame while the mouse button is held.
	/// </summary>
	private bool m_bMouseTracking = false;
	
	/// <summary>
	/// When true, Start loads the level stored under the "testinglevels" key instead of
	/// "selectedlevel".
	/// </summary>
	public bool m_bLevelTesting = false;
	public GameObject m_LvlTestingButton;
	public int m_TestingLevel = 1;	
	public int m_StartTestingWith = 1;
	
	/// <summary>
	/// Once set, by level completion or by the connection-problem screen, Update stops handling
	/// input and CheckForLevelCompleted returns immediately.
	/// </summary>
	private bool m_bGameOver = false;
	/// <summary>
	/// Set while DoInitialAnimation runs, so that touches cannot move groups during the slide-in.
	/// </summary>
	private bool m_bAnimating = false;
	
	 
	
	/// <summary>
	/// Groups in play. The index of each group chooses its colour in UpdateMaterialifRequired, and
	/// the list order is the order used by the animations.
	/// </summary>
	ArrayList m_blockGroups = new ArrayList();
	/// <summary>
	/// Target cells. In generation mode this is the full 8 by 11 grid, filled row by row from the
	/// bottom-left. After LoadLevel it holds one cell per block, in the order the blocks appear,
	/// with no grid indexing.
	/// </summary>
	ArrayList m_emptyBlocks = new ArrayList();
	ArrayList m_HintObjects = new ArrayList();
	
	/// <summary>
	/// World offset from the touch point to the group origin, taken at touch-down, so that the
	/// group keeps its place under the finger instead of jumping to it.
	/// </summary>
	Vector3 m_currentBlockGroupTouchDisplacement = Vector3.zero;
	/// <summary>
	/// Where the dragged group was before the drag; every rejected drop restores it.
	/// </summary>
	Vector3 m_currentBlockGroupPreviousPosition = Vector3.zero;
	
	
		
	ArrayList m_PossiblePositions = new ArrayList();
	ArrayList m_BestPositions = new ArrayList();
	
	int m_CurrentLevel = 1;


//************ LEVEL PLACE SHAPES *************
	
	public Material[] m_blockMaterials;
	
	public GameObject []m_shapePrefabs;
	
	ArrayList m_EmptyCellsArroundTheBlock = new ArrayList();
	ArrayList m_AlreadyPlacedShapes = new ArrayList();
	
	/// <summary>
	/// Queue of generated groups still to be placed; PlaceFirstInTheQueue always takes index 0.
	/// </summary>
	ArrayList m_BlockGrpToBePlaced = new ArrayList();
	
	float m_Depth = 0.48f;
	
	/// <summary>
	/// Filled by SortShapedPrefabs with one prefab per type, in type order.
	/// </summary>
	ArrayList m_sortedShapePrefabs = new ArrayList();
	
	public Material m_StoneMaterial;
	
	public int m_nShapesForLevel = 1;
	public int m_nLevelsToCreate = 0;
	public int m_levelNumberToStartWithForSaving = 1;
	
	/// <summary>
	/// Number of draws from m_SpecialPrefabs in generation mode. Start counts it down to zero and
	/// then reuses it as the counter for the m_SpecialPrefabs2 draw.
	/// </summary>
	public int m_nSpecialShapesForLevel = 0;
	
	public Material m_emptyMat;
	public Material m_emptyMat2;
	
	public GameObject[] m_SpecialPrefabs;
	public GameObject[] m_SpecialPrefabs2;

	/// <summary>
	/// m_matrix holds the cells occupied by groups already placed, and m_tempMatrix holds the
	/// footprint of a candidate group. Their rows are allocated in Start only when m_bCreateLevel
	/// is set, so the matrix helpers must not run before that.
	/// </summary>
	int [][]m_matrix = new int[m_rows][];
	int [][]m_tempMatrix = new int[m_rows][];
	/// <summary>
	/// World size of one cell, used to turn block offsets into cell offsets; for example, an offset
	/// of 0.96 divided by 0.48 gives 2 cells.
	/// </summary>
	float m_blockSize = 0.48f;
	
	/// <summary>
	/// Scratch list for the insertion sort in SortAccordingToComplexity; it is cleared before and
	/// after use.
	/// </summary>
	ArrayList m_reUseArray = new ArrayList();
	
	public GameObject[] m_ShapesTobePlaced;
	public GameObject m_EmptyCellHolder;
	
	/// <summary>
	/// Starts true, and LoadLevel sets it again. UpdateMaterialifRequired clears it only after
	/// every block of every group has been given a material.
	/// </summary>
	int m_IndexOfShapesToBePlaced = 0;
	
	bool m_bAssignMaterial = true;
	
	
//***************** MULTIPLAYER ******************

	public TextMesh m_debugMessageTM;
	
	public GameObject m_multiPlayerLevelCompletedPrefab;
	public GameObject m_multiPlayerConnectionProblemPrefab;
	
	public TextMesh m_pleaseWaitTM;
	
	public GameObject m_incomingGameRequestDisplay;
	
	public GameObject m_storeScreenPrefab;
	public GameObject m_hintButtons;
	public GameObject m_multiPlayerIcons;
	
	bool m_bMultiPlayerMode = false;
	
	/// <summary>
	/// Drawn in StartMultiPlayerGameMessaging and sent to the opponent once. The side whose number
	/// is strictly larger chooses and starts the level.
	/// </summary>
	int m_multiPlayerGameRandomNumber = 0;
	/// <summary>
	/// An empty string means single-player mode, so LeavingGame does nothing then.
	/// </summary>
	string m_multiPlayerRoomId = string.Empty;
	
	float m_gameStartTime = 0.0f;
	float m_gameCompletedTime = 0.0f;
	/// <summary>
	/// Set to the opponent's reported completion time; stays -1 until that message arrives.
	/// </summary>
	float m_opponentTimeTakenToComplete = -1.0f;
	
	/// <summary>
	/// Makes sure the random number is sent only once per game, even though pings keep arriving.
	/// </summary>
	bool m_bRandomNumberSent = false;
	
	/// <summary>
	/// Game counter taken from the "GameNumber" key and increased for each multiplayer game.
	/// Incoming messages that carry any other number are ignored, so messages from an earlier round
	/// have no effect.
	/// </summary>
	int m_gamePingNumber = 0;
	
	/// <summary>
	/// Updated on every incoming ping. SendPingMessage shows the connection-problem screen if more
	/// than 10 seconds pass without one.
	/// </summary>
	float m_lastPingTime = 0;

    public AudioClip m_hintAudioClip;
    public AudioClip m_pickAudioClip;
    public AudioClip m_wrongMoveAudioClip;

    public GameObject m_helpPrefab;

    bool m_bFirstAnimation = true;

	/// <summary>
	/// Builds m_sortedShapePrefabs from a working copy of m_shapePrefabs, taking the first prefab
	/// of each type and removing it from the copy. A type with no prefab is logged as missing, and
	/// anything left in the copy is logged as a duplicate.
	/// </summary>
	void SortShapedPrefabs() {
		
		ArrayList ar = new ArrayList();
		for(int i = 0; i < m_shapePrefabs.Length; i++){
			ar.Add(m_shapePrefabs[i]); 
		}	
		
		
		// The counter is increased at the top of the loop body, so the types checked run from 0
		// through BLOCKGROUP_ALIGNED_ROW_COL_START inclusive. For example, if that value were 3,
		// the types checked would be 0, 1, 2 and 3.
		for(int prefabTypeNumber = -1; prefabTypeNumber < (int)TGBlockGroupTypes.BLOCKGROUP_ALIGNED_ROW_COL_START; )
		{
			if(prefabTypeNumber == -1) {
				prefabTypeNumber = 0; 
			}
			else {
				prefabTypeNumber++;
			}
			
			bool bTypeFound = false;
			
			for(int i = 0; i < ar.Count; i++){
				
				GameObject prefab = (GameObject) ar[i];
				
				if(prefab.GetComponent<BlockGroup>().m_type == (TGBlockGroupTypes) prefabTypeNumber){
					
					m_sortedShapePrefabs.Add(prefab);
					
					// Removing the match means a second prefab of the same type stays in the copy
					// and is reported below.
					ar.RemoveAt(i);
					bTypeFound = true;
					break;
					
				}
			}
		
			if(bTypeFound == false){
				Debug.Log("Missing prefabTypeNumber : " + prefabTypeNumber);
			}
		}
		
		
		//reports duplicates
		for(int i = 0; i < ar.Count; i++){
			
			// Anything left here is either a second prefab of a type already taken or a type
			// outside the range checked above; both are logged with the same message.
			GameObject prefab = (GameObject) ar[i];
			Debug.Log("Duplicate prefabTypeNumber: " + prefab.GetComponent<BlockGroup>().m_type);
		}      
	}
	
	
	
	
	// Use this for initialization
	void Start () {
		
		Utilities.EnablePlusOneButton(false, 5, 10, 10, (int) TGPlusOneButtonPosition.TOP_LEFT);
		
		if(TGInAppPurchases.Instance.m_systemReady)
		{
		} 
		
		
		m_pleaseWaitTM.gameObject.SetActive(false);
	
		// Keeps the screen awake for the whole scene.
		Screen.sleepTimeout=SleepTimeout.NeverSleep;
		
		SortShapedPrefabs();
		
		m_Hand.SetActive(false);
		
		
		UpdateNumOfHint();
		
		// The level chosen before this scene loaded; it is also used to update progress in
		// DoFinalAnimation.
		m_CurrentLevel = PlayerPrefs.GetInt("selectedlevel");
		
		m_LevelText.text = "Level: " + m_CurrentLevel;		
		m_LevelTextShadow.text = "Level: " + m_CurrentLevel;
		
		int count = 0;
		
		if(m_bCreateLevel)
		{
			// Draws random shapes until m_nShapesForLevel distinct types are queued. A draw whose
			// type is already queued is thrown away and drawn again, so m_ShapesTobePlaced must
			// offer at least that many distinct types or the loop does not end.
			while(m_BlockGrpToBePlaced.Count < m_nShapesForLevel){
				
				GameObject shapePref = m_ShapesTobePlaced[TGUnityUtilities.RandomNumber(0, m_ShapesTobePlaced.Length-1)];
				count+= 1;
				
				bool bFound = true;
			
				//Unique Gameobject in this scene
				for(int i = 0; i < m_BlockGrpToBePlaced.Count; i++){
					
					GameObject blockGroup =  (GameObject) m_BlockGrpToBePlaced[i];
					
					if(blockGroup.GetComponent<BlockGroup>().m_type == shapePref.GetComponent<BlockGroup>().m_type){
						bFound = false;
						break;
					}
				}
				
				if(bFound){
					
					// Each chosen shape is instantiated at the origin with the prefab's own z and
					// rotation; PlaceFirstInTheQueue moves it later.
					GameObject instance = (GameObject)Instantiate(shapePref, new Vector3(0.0f, 0.0f, shapePref.transform.position.z), shapePref.transform.rotation);
					m_BlockGrpToBePlaced.Add(instance);
					
				}
			}
			
			// Unlike the loop above, this loop counts down on every draw, including rejected
			// duplicates, so it may queue fewer specials than m_nSpecialShapesForLevel asked for.
			while(m_nSpecialShapesForLevel > 0){
				
				GameObject shapePref = m_SpecialPrefabs[TGUnityUtilities.RandomNumber(0, m_SpecialPrefabs.Length-1)];
				
				bool bFound = true;
			
				//Unique Gameobject in this scene
				for(int i = 0; i < m_BlockGrpToBePlaced.Count; i++){
					
					GameObject blockGroup =  (GameObject) m_BlockGrpToBePlaced[i];
					
					if(blockGroup.GetComponent<BlockGroup>().m_type == shapePref.GetComponent<BlockGroup>().m_type){
						bFound = false;
						break;
					}
				}
				
				if(bFound){
					
					GameObject instance = (GameObject)Instantiate(shapePref, new Vector3(0.0f, 0.0f, shapePref.transform.position.z), shapePref.transform.rotation);
					m_BlockGrpToBePlaced.Add(instance);
					
				}
				
				m_nSpecialShapesForLevel--;
			}
			
			
			// Forces exactly one draw from m_SpecialPrefabs2; it is skipped if that type is
			// already queued.
			m_nSpecialShapesForLevel = 1;
			
			while(m_nSpecialShapesForLevel > 0){
				
				GameObject shapePref = m_SpecialPrefabs2[TGUnityUtilities.RandomNumber(0, m_SpecialPrefabs2.Length-1)];
				
				bool bFound = true;
			
				//Unique Gameobject in this scene
				for(int i = 0; i < m_BlockGrpToBePlaced.Count; i++){
					
					GameObject blockGroup =  (GameObject) m_BlockGrpToBePlaced[i];
					
					if(blockGroup.GetComponent<BlockGroup>().m_type == shapePref.GetComponent<BlockGroup>().m_type){
						bFound = false;
						break;
					}
				}
				
				if(bFound){
					
					GameObject instance = (GameObject)Instantiate(shapePref, new Vector3(0.0f, 0.0f, shapePref.transform.position.z), shapePref.transform.rotation);
					m_BlockGrpToBePlaced.Add(instance);
					
				}
				
				m_nSpecialShapesForLevel--;
			}
			
			m_CurrentLevel = 0;
			
			m_LevelText.text = "Level: " + m_CurrentLevel;		
			m_LevelTextShadow.text = "Level: " + m_CurrentLevel;
							
			// Lays out the 8 by 11 grid from the bottom-left. Columns run from -5 to +5 cell
			// widths, centred on x = 0. Rows start at -4 cell heights minus 1.9 and go up one cell
			// per row, so row 0 is the bottom row.
			float scaleX = m_blockEmptyPrefab.transform.localScale.x;
			float scaleY = m_blockEmptyPrefab.transform.localScale.y;
	
			float x = -5 * scaleX;
			float xStart = x;
			float y = -4 * scaleY - 1.9f;
			
			for(int r = 0; r < m_rows; r++){
				
				for(int c = 0; c < m_cols; c++){
					GameObject instance = (GameObject)Instantiate(m_blockEmptyPrefab, new Vector3(x, y, m_blockEmptyPrefab.transform.position.z), m_blockEmptyPrefab.transform.rotation);
					instance.transform.parent = m_emptyBlockHolder.transform;
					
					m_emptyBlocks.Add(instance);
					
					x += scaleX;
				}
				
				x = xStart;
				y += scaleY;
			}
			
			// The rows of both matrices are created here, and only here, before anything zeroes or
			// reads them.
			for(int i = 0; i < m_matrix.Length; i++){
				m_matrix[i] = new int[m_cols];
				m_tempMatrix[i] = new int[m_cols];
			}
			
			ZeroTheMatrix(1);
			ZeroTheMatrix(2);
			
			// The order matters: groups are first sorted by the number of empty edges they have,
			// then moveable-range types are moved to the front, and only then does the coroutine
			// place the queue one group per frame.
			SortAccordingToComplexity();
			
			PlaceAllSpecialTypesAtBeginning();
			
			StartCoroutine("PlaceFirstInTheQueue");
				
		}
		else
		{		
			// Pack number for LoadLevel; defaults to 1.
			int levelsPack = PlayerPrefs.GetInt("LevelsPack", 1);
				
			if(!m_bLevelTesting)
			{
				
				bool bLoadSingleOne = true;
					
				// The multiplayer flags are read and then reset at once, so the next load of this
				// scene is single-player unless MultiPlayerReChallenge sets them again.
				if(PlayerPrefs.GetBool("MultiPlayerGame", false))
				{
					m_multiPlayerRoomId = PlayerPrefs.GetString("MultiPlayerRoomId", string.Empty);
					
					if(m_multiPlayerRoomId.Length > 0){
				
						m_bMultiPlayerMode = true;	
						m_gamePingNumber = PlayerPrefs.GetInt("GameNumber", 0);
						m_gamePingNumber++;
				
						bLoadSingleOne = false;
						PlayerPrefs.SetBool("MultiPlayerGame", false);
						PlayerPrefs.SetString("MultiPlayerRoomId", string.Empty);
					
						// Both durations start at 0. Later, a positive value is a completion time
						// in seconds, and -1 marks a disconnect. CheckForLevelCompleted and
						// MultiPlayerReChallenge both require each value to be at least 0.
						PlayerPrefs.SetFloat("MyDuration", 0.0f);
						PlayerPrefs.SetFloat("OpponentDuration", 0.0f);
					
						PlayerPrefs.SetInt("GameNumber", m_gamePingNumber);
						PlayerPrefs.Flush();
					
						// The waiting text stays visible until LoadLevel runs. The disconnect
						// handlers show the connection-problem screen only while it is visible.
						m_pleaseWaitTM.gameObject.SetActive(true);
					
						m_hintButtons.SetActive(true);
						m_NumOfHintTxt.gameObject.SetActive(true);
						
						m_multiPlayerIcons.gameObject.SetActive(true);
						
						m_LevelText.gameObject.SetActive(false);
					
						// Hands this GameObject's name to MPServices before any messaging starts.
						MPServices.Instance.SetDelegateClass(name);
						
						//Send random number in PingMessage
						//If my random number is greater than opponent's then I start the game
						//otherside it will be self loaded
						StartMultiPlayerGameMessaging();
					}
				}
				
				// Single-player path: shows the hint controls and the level label, hides the
				// multiplayer icons, then loads the selected level from the chosen pack.
				if(bLoadSingleOne){
				
					m_hintButtons.SetActive(true);
					m_NumOfHintTxt.gameObject.SetActive(true);
				
					m_multiPlayerIcons.gameObject.SetActive(false);
					
					m_LevelText.gameObject.SetActive(true);
					
					m_pleaseWaitTM.gameObject.SetActive(false);
				
				    LoadLevel(m_CurrentLevel, levelsPack);
				}
				
			}
			else
			{
				
				// Testing path: the level comes from "testinglevels", and the label shows that
				// number instead of the selected level.
				m_TestingLevel = PlayerPrefs.GetInt("testinglevels", 1);
					
				LoadLevel(m_TestingLevel, levelsPack);
				
				m_LevelText.text = "Level: " + m_TestingLevel;
				m_LevelTextShadow.text = "Level: " + m_TestingLevel;
				
			}
			
		}
		
		// The help screen is shown once: the key is reset to 0 and the game is paused before the
		// help prefab appears.
		if(PlayerPrefs.GetInt("ShowHelp", 0) == 1)
		{
			PlayerPrefs.SetInt("ShowHelp", 0);
			PlayerPrefs.Flush();
			
			m_bPause = true;
			Instantiate(m_helpPrefab, m_helpPrefab.transform.position, m_helpPrefab.transform.rotation);
		}
		
		
	}
	
	/// <summary>
	/// Draws this side's random number and restarts the 10-second silence timer. It then sends a
	/// ping at once and every 0.5 seconds after that.
	/// </summary>
	void StartMultiPlayerGameMessaging()
	{
		m_multiPlayerGameRandomNumber = TGUnityUtilities.RandomNumber(0, 1000); 
		
		m_lastPingTime = Time.time;
		InvokeRepeating("SendPingMessage", 0.0f, 0.5f);
	}
	
	/// <summary>
	/// Shows the connection-problem screen when the opponent has not reported a positive completion
	/// time and no ping has arrived for over 10 seconds; otherwise it sends another ping. Once the
	/// opponent reports a positive time, the timeout can no longer fire.
	/// ShowConnectionProblemScreen acts only once.
	/// </summary>
	void SendPingMessage()
	{
		if(PlayerPrefs.GetFloat("OpponentDuration", 0.0f) <= 0.0f && Time.time - m_lastPingTime > 10.0f)
		{
			ShowConnectionProblemScreen();	
		}
		else
		{
			MPServices.Instance.PassMessageData(m_multiPlayerRoomId, MultiPlayerMessages.GetSendPingMessage(m_gamePingNumber));
		}
	}
	
	/// <summary>
	/// Moves every queued group whose type lies in the moveable range to the front. Because each is
	/// inserted at index 0 in turn, their order is reversed: [A, S1, B, S2] becomes [S1, A, B, S2]
	/// and then [S2, S1, A, B].
	/// </summary>
	void PlaceAllSpecialTypesAtBeginning()
	{
		ArrayList specials = new ArrayList();
		
		for(int i = 0; i < m_BlockGrpToBePlaced.Count; i++)
		{
			GameObject blockGroup = (GameObject) m_BlockGrpToBePlaced[i];
			
			if(blockGroup.GetComponent<BlockGroup>().m_type >= TGBlockGroupTypes.BLOCKGROUP_MOVEABLE_START && 
			   blockGroup.GetComponent<BlockGroup>().m_type <= TGBlockGroupTypes.BLOCKGROUP_MOVEABLE_END){
			
				specials.Add(blockGroup);
			}
		}
		
		while(specials.Count > 0)
		{
			GameObject blockGroup = (GameObject) specials[0];
			m_BlockGrpToBePlaced.Remove(blockGroup);
			
			m_BlockGrpToBePlaced.Insert(0, blockGroup);
			specials.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// Coroutine that places queued groups one per frame. The first group goes on a fixed cell.
	/// Each later group is tried against every empty cell next to occupied cells, and the fit that
	/// leaves the fewest empty edges wins. When the queue is empty, each group's final position is
	/// stored as its solution position.
	/// </summary>
	IEnumerator PlaceFirstInTheQueue()
	{
		bool bIsFirstOne = true;
		while(m_BlockGrpToBePlaced.Count > 0){
			
			GameObject blockGroup = (GameObject) m_BlockGrpToBePlaced[0];
			
			
			
			if(bIsFirstOne){
				
				// Index 49 is row 4, column 5 (49 / 11 = 4 and 49 % 11 = 5), which is the same
				// cell SortAccordingToComplexity uses as its centre.
				int blockNumber = 49;
				GameObject emptyBlock = (GameObject)m_emptyBlocks[blockNumber];
				blockGroup.transform.position = new Vector3(emptyBlock.transform.position.x, emptyBlock.transform.position.y, blockGroup.transform.position.z);
				
				Debug.Log("Placed first block in pos " + blockGroup.transform.position);
				
				bIsFirstOne = false;
			}
			else{
			
				// The occupancy matrix is rebuilt from scratch for each new group, from the
				// current positions of the placed groups.
				ZeroTheMatrix(1);
				
				Debug.Log("m_blockGroups.Count: " + m_blockGroups.Count);
				
				
				for(int i = 0; i < m_blockGroups.Count; i++){
					
					GameObject placedBlockGroup =  (GameObject) m_blockGroups[i]; 
					
					Debug.Log("placedBlockGroup pos at " + i + " is " + placedBlockGroup.transform.position);
					
					Transform []placedBlocks = placedBlockGroup.GetComponentsInChildren<Transform>();
					
					// Row and column stay 0 if no cell centre lies within 0.1 of the group origin.
					int row = 0;
					int col = 0;
						
					for(int j = 0; j < m_emptyBlocks.Count; j++){
						
						GameObject emptyBlock =  (GameObject)m_emptyBlocks[j];
						
						Debug.Log("" + emptyBlock.transform.position + " :: " + placedBlockGroup.transform.position);
						
						// Finds the grid cell whose centre lies within 0.1 world units of the
						// group origin on both axes.
						if(placedBlockGroup.transform.position.x <= emptyBlock.transform.position.x + 0.1f && 
						   placedBlockGroup.transform.position.x >= emptyBlock.transform.position.x - 0.1f &&
						   placedBlockGroup.transform.position.y <= emptyBlock.transform.position.y + 0.1f &&
						   placedBlockGroup.transform.position.y >= emptyBlock.transform.position.y - 0.1f
						){
							
							row = j/m_cols;
							col = j%m_cols;
							
							Debug.Log("Calculated: " + j + "," + row + "," + col);
							
							break;
						}						
					}
					
					for(int j = 0; j < placedBlocks.Length; j++){
						if(placedBlocks[j].tag == "Block"){
							
							// Block offsets are turned into cell units, with y giving the row and
							// x giving the column, because row 0 is at the bottom. For example, a
							// block 0.48 right of and 0.48 above an origin at row 4, column 5
							// marks row 5, column 6.
							Vector3 localPos = new Vector3(placedBlocks[j].position.x - placedBlockGroup.transform.position.x, placedBlocks[j].position.y - placedBlockGroup.transform.position.y, placedBlocks[j].position.z); 
							
							localPos.x = localPos.x/m_blockSize;
							localPos.y = localPos.y/m_blockSize;
							
							
							Debug.Log("("+ localPos.x + "," + localPos.y + "," + localPos.z + ")");
							
							int rowPos = Mathf.RoundToInt(row + localPos.y);
							int colPos = Mathf.RoundToInt(col + localPos.x);
							
							m_matrix[rowPos][colPos] = (int)TMMemptyCellNumber.OCCUPIED;
							
						}
					}
				}
				
				
				Debug.Log("New Matrix");
				PrintTheMatrix(1);
				
				
				ArrayList emptyPoints = new ArrayList();
				// An empty cell that touches several occupied cells is listed once for each, so
				// the list can hold duplicates.
				CalculateAdjacentEmptyEdgesOfTheMatrix2(m_matrix, emptyPoints);
				
				
				
				
				bool bFoundPlace = false;
		
		
				Transform []blocks = blockGroup.GetComponentsInChildren<Transform>();
				
				ArrayList allBlocksPositions = new ArrayList();
				
				for(int i = 0; i < blocks.Length; i++){
					if(blocks[i].tag == "Block"){
						// Offsets of each block from the group origin, in world units;
						// IsValidToDropOnThisPos anchors each one in turn on the target cell.
						allBlocksPositions.Add(new Vector3(blocks[i].position.x - blockGroup.transform.position.x,  blocks[i].position.y - blockGroup.transform.position.y, blocks[i].position.z));
					}
				}
				
				Vector3 oldPosition = blockGroup.transform.position;
				
				ArrayList allPosibleMatrices = new ArrayList();
				
				// Because bFoundPlace is reset to false at the end of every pass, every empty
				// point is tried and each fit is collected, not just the first.
				for(int i = 0; i < emptyPoints.Count && !bFoundPlace; i++){
					
					MatrixPostion pos = (MatrixPostion)emptyPoints[i];
					
					// When this returns true, the group's transform has been moved to the fitting
					// spot and m_tempMatrix holds its footprint, so both are captured right away.
					bFoundPlace = IsValidToDropOnThisPos(pos, allBlocksPositions, blockGroup);
					
					if(bFoundPlace){
						
						PointAndMatrix pmat = new PointAndMatrix();
						pmat.Initialize();
						pmat.m_position = blockGroup.transform.position;
						
						for(int m = 0; m < m_rows; m++){
							for(int n = 0; n < m_cols; n++){
								// Builds the merged board: cells in the candidate footprint are
								// marked occupied, and the rest are copied from the placed-groups
								// matrix.
								pmat.m_matrix[m][n] = m_tempMatrix[m][n] == (int)TMMemptyCellNumber.OCCUPIED ? m_tempMatrix[m][n] : m_matrix[m][n];
							}
						}
						
						// The number of empty edges around the merged board measures how open the
						// result is; fewer edges means a tighter packing.
						CalculateAdjacentEmptyEdgesOfTheMatrix2(pmat.m_matrix, pmat.m_emptyEdges);
						allPosibleMatrices.Add(pmat);
					}
					
					bFoundPlace = false;
				}
					
				if(allPosibleMatrices.Count > 0){
					
					bFoundPlace = true;
					
					PointAndMatrix bestpmat = (PointAndMatrix)allPosibleMatrices[0];
						
					for (int i = 1; i < allPosibleMatrices.Count; i++){
							
						PointAndMatrix pmat = (PointAndMatrix)allPosibleMatrices[i];
							
						// The comparison is strict, so on a tie the earliest candidate in
						// empty-point order is kept.
						if(pmat.m_emptyEdges.Count < bestpmat.m_emptyEdges.Count){
							bestpmat = pmat;
						}
					}
					
					blockGroup.transform.position = bestpmat.m_position;
				}
				
				if(!bFoundPlace){
					// If no spot fits, the group goes back to where it was before the tries, but
					// it is still added to m_blockGroups below.
					blockGroup.transform.position = oldPosition;	
				}
				
				PrintTheMatrix(1);
	
			}
			
			// Yields one frame per group, so each placement can be seen before the next one.
			yield return null;
			
			m_blockGroups.Add(blockGroup);
			m_BlockGrpToBePlaced.RemoveAt(0);
		}
		
		for(int i = 0; i < m_blockGroups.Count; i++){
			GameObject blockGroup = (GameObject) m_blockGroups[i];
			// Whatever position each group ends at becomes its solution position.
			blockGroup.GetComponent<BlockGroup>().m_solutionPosition = blockGroup.transform.position;
		}
		
		yield break;
	}
	
	/// <summary>
	/// Tries to cover the target cell with each block of the group in turn, shifting the group so
	/// that the chosen block sits on that cell. Each try builds the footprint in m_tempMatrix, and
	/// the first footprint that stays on the grid and does not overlap m_matrix is accepted. The
	/// group transform and m_tempMatrix are left as they were at the last try.
	/// </summary>
	bool IsValidToDropOnThisPos(MatrixPostion pos, ArrayList allBlocksPositions, GameObject blockGroup)
	{
		bool bFound = false;
		
		Transform []blocks = blockGroup.GetComponentsInChildren<Transform>();
		
		Debug.Log("----------------- pos " + pos.m_row + "," + pos.m_col);
		
		bool continueFurtherForThisPos = true;
		
		// Row-major index into the generation grid; for example, row 2, column 3 gives 2 * 11 + 3
		// = 25.
		int index = pos.m_row * m_cols + pos.m_col;
	
		GameObject emptyBlock = (GameObject)m_emptyBlocks[index];
		
		for(int m = 0; m < allBlocksPositions.Count && continueFurtherForThisPos; m++){
			
			
			Vector3 blokPos = (Vector3)allBlocksPositions[m];
			
			// Moves the group so that the anchor block, not the group origin, lands on the target
			// cell centre.
			blockGroup.transform.position = new Vector3(emptyBlock.transform.position.x - blokPos.x, emptyBlock.transform.position.y - blokPos.y, blockGroup.transform.position.z);

			// Cleared for each anchor, so that only the current try's footprint is compared.
			ZeroTheMatrix(2);

			for(int j = 0; j < blocks.Length && continueFurtherForThisPos; j++){
				if(blocks[j].tag == "Block"){
					
					// Subtracting the anchor offset gives each block's position relative to the
					// anchor. For example, with the anchor at (0.48, 0) and another block at
					// (0.96, 0), the result is 0.48, which is one column to the right.
					Vector3 localPos = new Vector3(blocks[j].position.x - blockGroup.transform.position.x - blokPos.x, blocks[j].position.y - blockGroup.transform.position.y - blokPos.y, blocks[j].position.z); 
					
					localPos.x = localPos.x/m_blockSize;
					localPos.y = localPos.y/m_blockSize;
					
					int rowPos = Mathf.RoundToInt(pos.m_row + localPos.y);
					int colPos = Mathf.RoundToInt(pos.m_col + localPos.x);
					
					Debug.Log("(" + localPos + "   pos: (" + pos.m_row + "," + pos.m_col + ")   newPos: " + rowPos + "," + colPos);
					
					// A block off the grid also stops the outer loop, through its condition, so
					// the remaining anchors for this cell are not tried.
					if(rowPos < 0 || colPos < 0 || rowPos > (m_rows-1) || colPos > (m_cols-1)){
						
						continueFurtherForThisPos = false;

					}
					else
					{
						m_tempMatrix[rowPos][colPos] = (int)TMMemptyCellNumber.OCCUPIED;
					}
				}
			}
			
			if(!continueFurtherForThisPos)
			{
				Debug.Log("continueFurtherForThisPos");
			}
			else
			{
				PrintTheMatrix(1);
				PrintTheMatrix(2);
						
				// Accepts the first anchor whose footprint overlaps none of the placed cells.
				if(IsMatricesOverlap() == false) {
					
					bFound = true;
					Debug.Log("Placed on a non overlapped place");
						
					break;
				}
			}
		}
		
		return bFound;
	}
	
	/// <summary>
	/// Returns true as soon as any cell is occupied in both m_matrix and m_tempMatrix.
	/// </summary>
	bool IsMatricesOverlap()
	{
		for(int r = 0; r < m_rows; r++){
			for(int c = 0; c < m_cols; c++){
				if(m_matrix[r][c] == (int)TMMemptyCellNumber.OCCUPIED && m_tempMatrix[r][c] == (int)TMMemptyCellNumber.OCCUPIED){
					return true; 
				}
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// For each occupied cell, appends each of its four neighbours that is inside the grid and
	/// empty. For example, occupied cells (0,0) and (0,2) both add (0,1), so the list can contain
	/// repeats.
	/// </summary>
	void CalculateAdjacentEmptyEdgesOfTheMatrix2(int [][]matrix, ArrayList emptyEdges)
	{
		for(int rowIndx = 0; rowIndx < m_rows; rowIndx++){
			for(int colindx = 0; colindx < m_cols; colindx++){
				
				if(matrix[rowIndx][colindx] == (int)TMMemptyCellNumber.OCCUPIED){
					
					if(colindx > 0 && matrix[rowIndx][colindx-1] == (int)TMMemptyCellNumber.EMPTY){
						
						MatrixPostion pos = new MatrixPostion();
						pos.m_row = rowIndx;
						pos.m_col = colindx-1;
						
						emptyEdges.Add(pos);
					}
					
					
					if(colindx < (m_cols-1) && matrix[rowIndx][colindx+1] == (int)TMMemptyCellNumber.EMPTY){
						
						
						MatrixPostion pos = new MatrixPostion();
						pos.m_row = rowIndx;
						pos.m_col = colindx+1;
						
						emptyEdges.Add(pos);
					}
					
					
					if(rowIndx > 0 && matrix[rowIndx-1][colindx] == (int)TMMemptyCellNumber.EMPTY){
						
						
						MatrixPostion pos = new MatrixPostion();
						pos.m_row = rowIndx-1;
						pos.m_col = colindx;
						
						emptyEdges.Add(pos);
					}
					
					if(rowIndx < (m_rows-1) && matrix[rowIndx+1][colindx] == (int)TMMemptyCellNumber.EMPTY){
						
						MatrixPostion pos = new MatrixPostion();
						pos.m_row = rowIndx+1;
						pos.m_col = colindx;
						
						emptyEdges.Add(pos);
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// Same neighbour scan as CalculateAdjacentEmptyEdgesOfTheMatrix2, but it chooses the matrix
	/// with a flag: 1 reads m_matrix, and any other value reads m_tempMatrix.
	/// </summary>
	void CalculateAdjacentEmptyEdgesOfTheMatrix(int type, ArrayList emptyEdges)
	{
		for(int rowIndx = 0; rowIndx < m_rows; rowIndx++){
			for(int colindx = 0; colindx < m_cols; colindx++){
				
				if((type == 1 ? m_matrix[rowIndx][colindx] : m_tempMatrix[rowIndx][colindx]) == (int)TMMemptyCellNumber.OCCUPIED){
					
					if(colindx > 0){
						if((type == 1 ? m_matrix[rowIndx][colindx-1] : m_tempMatrix[rowIndx][colindx-1]) == (int)TMMemptyCellNumber.EMPTY){
							
							MatrixPostion pos = new MatrixPostion();
							pos.m_row = rowIndx;
							pos.m_col = colindx-1;
							
							emptyEdges.Add(pos);
						}
					}
					
					if(colindx < (m_cols-1)){
						if((type == 1 ? m_matrix[rowIndx][colindx+1] : m_tempMatrix[rowIndx][colindx+1]) == (int)TMMemptyCellNumber.EMPTY){
							
							
							MatrixPostion pos = new MatrixPostion();
							pos.m_row = rowIndx;
							pos.m_col = colindx+1;
							
							emptyEdges.Add(pos);
						}
					}
					
					
					if(rowIndx > 0){
						if((type == 1 ? m_matrix[rowIndx-1][colindx] : m_tempMatrix[rowIndx-1][colindx]) == (int)TMMemptyCellNumber.EMPTY){
							
							
							MatrixPostion pos = new MatrixPostion();
							pos.m_row = rowIndx-1;
							pos.m_col = colindx;
							
							emptyEdges.Add(pos);
						}
					}
					
					if(rowIndx < (m_rows-1)){
						if((type == 1 ? m_matrix[rowIndx+1][colindx] : m_tempMatrix[rowIndx+1][colindx]) == (int)TMMemptyCellNumber.EMPTY){
							
							MatrixPostion pos = new MatrixPostion();
							pos.m_row = rowIndx+1;
							pos.m_col = colindx;
							
							emptyEdges.Add(pos);
						}
					}
					
				}
			}
		}
	}
	
	
	/// <summary>
	/// Scores each queued group by drawing its footprint on an empty matrix, centred on row 4,
	/// column 5, and counting its empty edges. It then orders the queue by that score, highest
	/// first, with an insertion sort; groups with equal scores keep their original order.
	/// </summary>
	void SortAccordingToComplexity()
	{
		

		for(int i = 0; i < m_BlockGrpToBePlaced.Count; i++){
			
			GameObject blockGroup = (GameObject) m_BlockGrpToBePlaced[i];
			
			BlockGroup bg = blockGroup.GetComponent<BlockGroup>();
			
			Transform []blocks = blockGroup.GetComponentsInChildren<Transform>();
				
			ZeroTheMatrix(2);
				
			for(int j = 0; j < blocks.Length; j++){
				
				if(blocks[j].tag == "Block"){
					Vector3 localPos = new Vector3(blocks[j].position.x -blockGroup.transform.position.x, blocks[j].position.y - blockGroup.transform.position.y, blocks[j].position.z); 
					localPos.x = localPos.x/m_blockSize;
					localPos.y = localPos.y/m_blockSize;
					// Casting with (int) truncates toward zero, unlike the RoundToInt used during
					// placement. Every block offset must stay within -4 to +3 rows and -5 to +5
					// columns of the centre, or the index goes out of range.
					m_tempMatrix[4+(int)localPos.y][5+(int)localPos.x] = (int)TMMemptyCellNumber.OCCUPIED;
				}
			}
			
			
			bg.m_emptyEdges.Clear();
			// The scan runs once for each of the 8 * 11 = 88 cells, so each group's list holds its
			// edges 88 times over. Since every group gets the same factor, the sorted order is the
			// same as with a single pass.
			for(int rowIndx = 0; rowIndx < m_rows; rowIndx++){
				for(int colindx = 0; colindx < m_cols; colindx++){
					
					CalculateAdjacentEmptyEdgesOfTheMatrix2(m_tempMatrix, bg.m_emptyEdges);
				}
			}
			
			PrintTheMatrix(2);
		}
		
		m_reUseArray.Clear();
		
		for(int i = 0; i < m_BlockGrpToBePlaced.Count; i++){
			
			GameObject blockGroup = (GameObject) m_BlockGrpToBePlaced[i];
			BlockGroup bg = blockGroup.GetComponent<BlockGroup>();
			
			if(m_reUseArray.Count == 0){
				m_reUseArray.Add(blockGroup);
			}
			else
			{
				bool bInserted = false;
				for(int j = 0; j < m_reUseArray.Count; j++){
					
					GameObject sortedBlockGroup = (GameObject) m_reUseArray[j];

					// Inserts before the first group with a strictly lower score, so the list
					// stays in descending order.
					if(bg.m_emptyEdges.Count > sortedBlockGroup.GetComponent<BlockGroup>().m_emptyEdges.Count){
						{
							bInserted = true;
							m_reUseArray.Insert(j, blockGroup);
							break;
						}
					}
				}
					
				if(!bInserted){
					m_reUseArray.Add(blockGroup);
				}
			}
		}
		
		// Copies the sorted order back into the placement queue.
		m_BlockGrpToBePlaced.Clear();
		for(int i = 0; i < m_reUseArray.Count; i++){
			m_BlockGrpToBePlaced.Add(m_reUseArray[i]);
		}
		m_reUseArray.Clear();
		
		
		
		Debug.Log("Complex shape...");
		
		for(int i = 0; i < m_BlockGrpToBePlaced.Count; i++){
			
			GameObject blockGroup = (GameObject) m_BlockGrpToBePlaced[i];
			PrintBlockGroupAsMatrix(blockGroup);
			
		}
	
		Debug.Log("---------------------------------");
	}
	
	/// <summary>
	/// Logging aid that overwrites m_tempMatrix with the group's footprint centred on row 4, column
	/// 5.
	/// </summary>
	void PrintBlockGroupAsMatrix(GameObject blockGroup)
	{
		ZeroTheMatrix(2);
				
		Transform []blocks = blockGroup.GetComponentsInChildren<Transform>();
				
		for(int j = 0; j < blocks.Length; j++){
			
			if(blocks[j].tag == "Block"){
				Vector3 localPos = new Vector3(blocks[j].position.x -blockGroup.transform.position.x, blocks[j].position.y - blockGroup.transform.position.y, blocks[j].position.z); 
				localPos.x = localPos.x/m_blockSize;
				localPos.y = localPos.y/m_blockSize;
				m_tempMatrix[4+(int)localPos.y][5+(int)localPos.x] = (int)TMMemptyCellNumber.OCCUPIED;
			}
		}
		
		PrintTheMatrix(2);
	}
	
	/// <summary>
	/// A type of 1 clears m_matrix and 2 clears m_tempMatrix; any other value leaves both
	/// unchanged.
	/// </summary>
	void ZeroTheMatrix(int type)
	{
		for(int i = 0; i < m_rows; i++){
			for(int j = 0; j < m_cols; j++){
				
				if(type == 1)
					m_matrix[i][j] = (int)TMMemptyCellNumber.EMPTY;
				else if(type == 2)
					m_tempMatrix[i][j] = (int)TMMemptyCellNumber.EMPTY;
			}
		}

	}
	
	/// <summary>
	/// Prints the top row first, because row 0 is at the bottom, so the log matches the screen
	/// layout. A type other than 1 or 2 prints blank rows.
	/// </summary>
	void PrintTheMatrix(int type)
	{
		string msg = string.Empty;
		for(int i = (m_matrix.Length-1); i >= 0; i--){
			
			for(int j = 0; j < m_cols; j++){
				if(type == 1)
					msg += " " + m_matrix[i][j];
				else if(type == 2)
					msg += " " + m_tempMatrix[i][j];
			}
			
			msg += "\n";
			
		}
		
		Debug.Log(msg);
		
	}
	
//*************** END PLACE SHAPES *************
	
	
	// Update is called once per frame
	void Update () {
	
		// Runs before the animation and pause checks, so materials are assigned even while input
		// is blocked.
		UpdateMaterialifRequired();
		
		if(m_bAnimating){
			return;
		}
		
		if(m_bPause || m_bGameOver){
			return;
		}
		
		// The back or menu key pauses the game and opens the rating screen instead of handling
		// touches.
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu)){
			m_bPause = true;
			
			Instantiate(m_ratingScreenPrefab, m_ratingScreenPrefab.transform.position, m_ratingScreenPrefab.transform.rotation);
			
			return;
		}
		
		HandleTouchActions();
	}
	
	
	/// <summary>
	/// Runs every frame while m_bAssignMaterial is set. Every Block child gets the stone material
	/// if its group type is in the moveable range and the group is not moveable; otherwise it gets
	/// m_blockMaterials[index % count]. For example, with 3 materials, group 4 gets material 1. If
	/// a renderer reports no material, it stops and tries again next frame.
	/// </summary>
	void UpdateMaterialifRequired()
	{
		if(m_bAssignMaterial){
			bool bAssigned = true;
				
			for(int i = 0; i < m_blockGroups.Count && bAssigned; i++){
					
				GameObject blockGroup = (GameObject)m_blockGroups[i];
				
				Transform []blocks = blockGroup.GetComponentsInChildren<Transform>();
				
				for(int j = 0; j < blocks.Length; j++){
					
					GameObject block = blocks[j].gameObject;
						
					if(block.tag == "Block"){
						
						// Stops this frame's pass as soon as any block reports no material,
						// leaving the flag set so the next frame tries again.
						if(block.renderer.material == null){
							bAssigned = false;
							break;
						}
						
						Debug.Log("blockGroup.GetComponent<BlockGroup>().m_type.................   : " + blockGroup.GetComponent<BlockGroup>().m_type);
						if(blockGroup.GetComponent<BlockGroup>().m_type >= TGBlockGroupTypes.BLOCKGROUP_MOVEABLE_START && 
						   blockGroup.GetComponent<BlockGroup>().m_type <= TGBlockGroupTypes.BLOCKGROUP_MOVEABLE_END
						   &&
						   !blockGroup.GetComponent<BlockGroup>().m_bMoveable
						  ){
							block.renderer.material = m_StoneMaterial;
						}
						else{
							block.renderer.material = m_blockMaterials[ i % m_blockMaterials.Length];	
						}
						
					}
				}
			}
			
			
			
			// Queued groups are coloured by their own index in the queue, so their colours start
			// again from material 0.
			if(bAssigned){
			
				//Placed shapes are not materialized
				for(int i = 0; i < m_BlockGrpToBePlaced.Count && bAssigned; i++){
					
					GameObject blockGroup = (GameObject)m_BlockGrpToBePlaced[i];
					
					Transform []blocks = blockGroup.GetComponentsInChildren<Transform>();
					
					for(int j = 0; j < blocks.Length; j++){
						
						GameObject block = blocks[j].gameObject;
							
						if(block.tag == "Block"){
							
							if(block.renderer.material == null){
								bAssigned = false;
								break;
							}
							
							if(blockGroup.GetComponent<BlockGroup>().m_type >= TGBlockGroupTypes.BLOCKGROUP_MOVEABLE_START && 
							   blockGroup.GetComponent<BlockGroup>().m_type <= TGBlockGroupTypes.BLOCKGROUP_MOVEABLE_END
							  &&
							   !blockGroup.GetComponent<BlockGroup>().m_bMoveable
							  ){
								block.renderer.material = m_StoneMaterial;
							}
							else{
								block.renderer.material = m_blockMaterials[ i % m_blockMaterials.Length];	
							}
						}
					}
				}
				
				
				// Cleared only when both lists have been fully assigned.
				m_bAssignMaterial = false;
				
				Debug.Log("Assigned Material");
				
			}
		}
	}
	
	void UpdateNumOfHint(){
		
		// Shows the stored hint count, or 0 if none is stored.
		int numOfHint = PlayerPrefs.GetInt("hints", 0);
		m_NumOfHintTxt.text = ""+numOfHint;

	}
	
	/// <summary>
	/// On iPhone, Android and WP8 only the first touch is read; its Began, Moved, Ended and
	/// Canceled phases go to the matching handlers, and Stationary is ignored. On other platforms
	/// the left mouse button stands in for the touch.
	/// </summary>
	void HandleTouchActions()
	{
	
		
		if(Application.platform == RuntimePlatform.IPhonePlayer ||
		 	Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.WP8Player){
			
			if(Input.touchCount > 0){
				
				if(Input.GetTouch(0).phase == TouchPhase.Began){
					TouchDownAt(Input.GetTouch(0).position);
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Moved){
					TouchMovedAt(Input.GetTouch(0).position);
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Ended){
					TouchUpAt(Input.GetTouch(0).position);
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Canceled){
					TouchCanceled(Input.GetTouch(0).position);
				}
				
			}
		}
		else
		{
			if(Input.GetMouseButtonDown(0) && !m_bMouseTracking){
				
				TouchDownAt(Input.mousePosition);
				m_bMouseTracking = true;
				
			}else if(Input.GetMouseButtonUp(0)){
				
				TouchUpAt(Input.mousePosition);
				m_bMouseTracking = false;
				
			}else if(m_bMouseTracking){
				TouchMovedAt(Input.mousePosition);
			}
		}
		
	}
	
	/// <summary>
	/// Casts a ray 1000 units into the scene. A Button gets its pressed state and a click sound. A
	/// Block picks up its parent group, but only if that group is moveable and is not the current
	/// hint object; the group's position and its offset from the touch are recorded.
	/// </summary>
	void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit = new RaycastHit(); 
		if(Physics.Raycast (ray, out hit, 1000)){
			
			if(hit.transform.tag == "Button"){
				ButtonState state = hit.transform.GetComponent<ButtonState>();
				state.TouchDown();
				
				if(SoundManager.IsSoundEnabled()){
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
				}
			}
			else if(hit.transform.tag == "Block"){
				
				// If the group is not moveable, m_currentBlockGroup keeps its earlier value, which
				// is null after any finished drag, and the else branch below clears it.
				if(hit.transform.parent.gameObject.GetComponent<BlockGroup>().m_bMoveable){
					m_currentBlockGroup = hit.transform.parent.gameObject;
				}
				
				if(m_bHintON && m_HintObjects.Count > 0){
					GameObject hintObject = (GameObject) m_HintObjects[0];
					
					if(m_currentBlockGroup == hintObject){
						m_currentBlockGroup = null;
						return;
					}
				}
				
				BlockGroup selBlockGroup = null;
				
				if(m_currentBlockGroup){
					selBlockGroup = m_currentBlockGroup.GetComponent<BlockGroup>();
				}
				
				if(selBlockGroup != null){
					
					if(SoundManager.IsSoundEnabled()){
						AudioSource.PlayClipAtPoint(m_pickAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
					}
					
					m_bBlockTracking = true;
					m_currentBlockGroupPreviousPosition = m_currentBlockGroup.transform.position;
					
					Vector3 touchPos = Camera.main.ScreenToWorldPoint(position);
					
					// Example: with the group at (1.0, 2.0) and the touch at (1.2, 1.9), the
					// offset is (-0.2, 0.1). Moving the touch to (2.2, 1.9) then puts the group at
					// (2.0, 2.0).
					m_currentBlockGroupTouchDisplacement.x = m_currentBlockGroupPreviousPosition.x - touchPos.x;
					m_currentBlockGroupTouchDisplacement.y = m_currentBlockGroupPreviousPosition.y - touchPos.y;
				}
				else{
					m_currentBlockGroup = null;
					Debug.Log("Something wrong");
				}
			}
		}
	}
	
	void TouchMovedAt(Vector3 position)
	{
		if(m_bBlockTracking){
			
			Vector3 touchPos = Camera.main.ScreenToWorldPoint(position);
			// Only x and y follow the touch; z is kept so the group stays in front of the cells.
			m_currentBlockGroup.transform.position = new Vector3(touchPos.x + m_currentBlockGroupTouchDisplacement.x, touchPos.y + m_currentBlockGroupTouchDisplacement.y, m_currentBlockGroup.transform.position.z);
			
		}
	}
	
	/// <summary>
	/// A button acts only if it was pressed on touch-down. A dragged group is then either reverted,
	/// snapped onto a cell or left where it was dropped, and finally every button is released.
	/// </summary>
	void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit = new RaycastHit(); 
		if(Physics.Raycast (ray, out hit, 1000)){
			
			if(hit.transform.tag == "Button"){
				
				ButtonState state = hit.transform.GetComponent<ButtonState>();
				if(state.m_bPressed){
					
					if(hit.transform.name == "PauseButton")
					{
						m_bPause = true;
				
						Instantiate(m_pauseScreenPrefab, m_pauseScreenPrefab.transform.position, m_pauseScreenPrefab.transform.rotation);
						
					}
					else if(hit.transform.name == "LoadLevelButton")
					{
						// Advances both level counters, saves them and reloads the GamePlay scene.
						m_TestingLevel++;
						m_CurrentLevel++;
						
						PlayerPrefs.SetInt("selectedlevel", m_CurrentLevel);
						PlayerPrefs.SetInt("testinglevels", m_TestingLevel);
						PlayerPrefs.Flush();
				
						Application.LoadLevel("GamePlay");
					}
					else if(hit.transform.name == "ResetButton"){
						
						// Resets the board by sliding every group back to its initial position.
						StartCoroutine("DoInitialAnimation");
						
					}
					else if(hit.transform.name == "HintButton" && !m_bHintON){
						
						// Uses a hint only if at least one is stored; a missing key counts as 1
						// here. The stored count is reduced even if no group qualifies below.
						int numOfHint = PlayerPrefs.GetInt("hints", 1);
						if(numOfHint > 0){
						
							if(SoundManager.IsSoundEnabled()){
				AudioSource.PlayClipAtPoint(m_hintAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
			}
							
							
						
							for(int i = 0; i < m_blockGroups.Count ; i++){
								
								GameObject blockGroup = (GameObject)m_blockGroups[i];
								BlockGroup bg = blockGroup.GetComponent<BlockGroup>();
								
								// The first group in list order whose y is above 0 becomes the
								// hinted group.
								if(blockGroup.transform.position.y > 0){
									
									Transform []blocks = blockGroup.GetComponentsInChildren<Transform>();
									for(int j = 0; j < blocks.Length; j++){
										
										GameObject block = blocks[j].gameObject;
										if(block.tag == "Block"){
											
											// Where this block would be if its group sat at its
											// solution position. A ray is cast there, and any
											// group it hits is sent back to its initial position
											// to clear the spot.
											Vector3 hintPos = new Vector3(block.transform.position.x - blockGroup.transform.position.x + bg.m_solutionPosition.x, 
											                              block.transform.position.y - blockGroup.transform.position.y + bg.m_solutionPosition.y, 
											                              blockGroup.transform.position.z);
											
											Vector3 hintScreenPos = Camera.main.WorldToScreenPoint(hintPos);
											
											Ray hintRay = Camera.main.ScreenPointToRay(hintScreenPos);
											RaycastHit hintHit = new RaycastHit();

											if(Physics.Raycast (hintRay, out hintHit, 100)){
												
												
												if(hintHit.transform.tag == "Block"){
												
													GameObject hintBlockGroup = hintHit.transform.parent.gameObject;
														
													StartCoroutine("MoveBlockToInitialPosition", hintBlockGroup);
												}
											}
										
											
										}
									}
									
									// Only one group is hinted per press; m_bHintON blocks further
									// presses until the hint animation's drop step clears it.
									StartCoroutine("ShowHintAnmimation", blockGroup);
									
									m_bHintON = true;
									break;
									
								}
							}
							
							numOfHint--;
							
							PlayerPrefs.SetInt("hints", numOfHint);
							PlayerPrefs.Flush();
							
							UpdateNumOfHint();
						}
					}
						
			
				}
			}
		}
			
			if(m_bBlockTracking){
				
				Vector3 screenTopRight = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight, 0.0f));
				
				Vector3 screenBottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f));
				
				// A drop with the origin outside the screen bounds, or above y = 3.22, is reverted
				// with the wrong-move sound.
				if(m_currentBlockGroup.transform.position.x < screenBottomLeft.x
				    || m_currentBlockGroup.transform.position.x > screenTopRight.x
				    || m_currentBlockGroup.transform.position.y < screenBottomLeft.y
				    || m_currentBlockGroup.transform.position.y > screenTopRight.y
					|| m_currentBlockGroup.transform.position.y > 3.22f
				){
					
					if(SoundManager.IsSoundEnabled()){
						AudioSource.PlayClipAtPoint(m_wrongMoveAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
					}
					
					m_currentBlockGroup.transform.position = m_currentBlockGroupPreviousPosition;
				}
				else{
				
					Vector3 pos = m_currentBlockGroup.transform.position;
					// Uses the cells' z for the bounds test, so the point lies in the plane of the
					// cells.
					pos.z = m_blockEmptyPrefab.transform.position.z;
				
					bool bFoundEmptyBlock = false;
				
					for(int i = 0; i < m_emptyBlocks.Count; i++){
					
						GameObject emptyBlock = (GameObject) m_emptyBlocks[i];
					
						if(emptyBlock.renderer.bounds.Contains(pos)){
							// Snaps the group origin to the centre of the first cell whose bounds
							// contain it.
							m_currentBlockGroup.transform.position = new Vector3(emptyBlock.transform.position.x, emptyBlock.transform.position.y, m_currentBlockGroup.transform.position.z);
						
							bFoundEmptyBlock = true;
						
							break;
						}
					}
				
					if(bFoundEmptyBlock){
					
						bool bCheckEmptyBlocksPosition = false;
						
						// Rejects the drop if any block of the group does not fall inside some
						// target cell.
						if(!bCheckEmptyBlocksPosition){
						
							Transform []blocks = m_currentBlockGroup.GetComponentsInChildren<Transform>();
						
							for(int i = 0; i < blocks.Length; i++){
							
								bool bIsPartFounForThisBlock = false;
							
								GameObject block = blocks[i].gameObject;
							
								if(block.tag == "Block"){
									for(int j = 0; j < m_emptyBlocks.Count; j++){
									
										GameObject emptyBlock = (GameObject) m_emptyBlocks[j];
									
										Vector3 blockPos = new Vector3(block.transform.position.x, block.transform.position.y, emptyBlock.transform.position.z);
									
										if(emptyBlock.renderer.bounds.Contains(blockPos)){
											bIsPartFounForThisBlock = true;
											break;
										}
									}
								
									if(!bIsPartFounForThisBlock){
										bCheckEmptyBlocksPosition = true;
										break;
									}
								
								}
							}
						
						}
					
					
						bool bCheckBlockCollision = false;
						// Rejects the drop if any block's bounds contain the centre of a block
						// from another group; groups are told apart by name.
						if(!bCheckBlockCollision){
						
							Transform []blocks = m_currentBlockGroup.GetComponentsInChildren<Transform>();
						
							for(int i = 0; i < blocks.Length && !bCheckBlockCollision; i++){
							
								GameObject block = blocks[i].gameObject;
							
								if(block.tag == "Block"){
								
									for(int j = 0; j < m_blockGroups.Count && !bCheckBlockCollision; j++){
									
										GameObject bGroup = (GameObject)m_blockGroups[j];
									
										if(bGroup.name == m_currentBlockGroup.name){
											continue;
										}
									
										Transform []bGroupBlocks = bGroup.GetComponentsInChildren<Transform>();
									
										for(int k = 0; k < bGroupBlocks.Length; k++){
											GameObject bGroupBlock = bGroupBlocks[k].gameObject;
											
											if(bGroupBlock.tag == "Block"){
												if(block.renderer.bounds.Contains(bGroupBlock.transform.position)){
													bCheckBlockCollision = true;
													break;
												}
											}
										}
									}
									
								}
							
							}
						}
					
						if(bCheckEmptyBlocksPosition || bCheckBlockCollision){
							
							if(SoundManager.IsSoundEnabled()){
								AudioSource.PlayClipAtPoint(m_wrongMoveAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
							}
							
							m_currentBlockGroup.transform.position = m_currentBlockGroupPreviousPosition;
						}else{
							
							if(SoundManager.IsSoundEnabled()){
					AudioSource.PlayClipAtPoint(m_pickAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
				}
							
							
							// Completion is checked at once, while the drop pulse animation is
							// still running.
							StartCoroutine("DoDroppedAnimation", m_currentBlockGroup);
							CheckForLevelCompleted();
							
							if(m_bHintON && m_HintObjects.Count > 0)
							{
								GameObject hintGObject = (GameObject)m_HintObjects[0];
								// Ends the hint when the dragged group lands exactly where the
								// hint object sits; the hint object is destroyed half a second
								// later.
								if(m_currentBlockGroup.transform.position == hintGObject.transform.position)
								{
									m_bHintON = false;
									
									Invoke("DestroyHintObject", 0.5f);
								}
							}
							
							
						}
					}
					else if(m_currentBlockGroup.transform.position.y < 0.0f){
						
						// If the origin is outside every cell and below y = 0, the drop is
						// reverted. At or above 0, the group stays where it was dropped.
						if(SoundManager.IsSoundEnabled()){
							AudioSource.PlayClipAtPoint(m_wrongMoveAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
						}
						
						m_currentBlockGroup.transform.position = m_currentBlockGroupPreviousPosition;
					}
				}
				
				// Ends the drag whatever the outcome.
				m_currentBlockGroup = null;
				m_bBlockTracking = false;
			}
		
		// Every button is released on touch-up, even ones the ray did not hit.
		GameObject []buttons = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0;i < buttons.Length; i++){
			ButtonState state = buttons[i].GetComponent<ButtonState>();
			if(state != null) state.TouchUp();
		}
	}
	
	/// <summary>
	/// Releases every button and returns a dragged group to its position from before the drag.
	/// </summary>
	void TouchCanceled(Vector3 position)
	{
		GameObject []buttons = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0;i < buttons.Length; i++){
			ButtonState state = buttons[i].GetComponent<ButtonState>();
			if(state != null) state.TouchUp();
		}
		
		if(m_bBlockTracking && m_currentBlockGroup != null){
			m_currentBlockGroup.transform.position = m_currentBlockGroupPreviousPosition;
		}
	}
	
	/// <summary>
	/// Runs half a second after the hinted group is placed, and removes the first hint object.
	/// </summary>
	void DestroyHintObject()
	{
		GameObject hintGObject = (GameObject)m_HintObjects[0];
		m_HintObjects.RemoveAt(0);
		Destroy(hintGObject);
		hintGObject = null;
	}
	
	/// <summary>
	/// Casts a ray from the camera through each target cell. If any ray hits the cell itself, that
	/// cell is uncovered and the level is not done. If no ray does, the game ends: multiplayer
	/// sends this side's time, and single-player plays the final animation.
	/// </summary>
	void CheckForLevelCompleted()
	{
		if(m_bGameOver)
		{
			return;
		}
		
		for(int i = 0; i < m_emptyBlocks.Count; i++){
			
			GameObject emptyBlock = (GameObject) m_emptyBlocks[i];
			
			Vector3 screenPos = Camera.main.WorldToScreenPoint(emptyBlock.transform.position);
			
			Ray ray = Camera.main.ScreenPointToRay(screenPos);
			RaycastHit hit = new RaycastHit();
			
			if(Physics.Raycast (ray, out hit, 1000)){
				
				if(hit.transform) {
					
					if(hit.transform.tag == "BlockEmpty"){
						Debug.Log("Level Not Completed");
						return;
					}
					
				}
				
			}
		}
		
		m_bGameOver = true;
		m_gameCompletedTime = Time.time;
		
		if(m_bMultiPlayerMode)
		{
			float myDur = PlayerPrefs.GetFloat("MyDuration");
			float opDur = PlayerPrefs.GetFloat("OpponentDuration");
			
			// Both durations at 0 or above means neither side has been marked as disconnected with
			// -1.
			if(myDur >= 0 && opDur >= 0)
			{
				// Seconds since LoadLevel ran for this round.
				float secondsTaken = m_gameCompletedTime - m_gameStartTime;
					
				UpdateDebugMessageList("secondsTaken : " + secondsTaken);
				MPServices.Instance.PassMessageData(m_multiPlayerRoomId, MultiPlayerMessages.GetGameCompletedMessage(m_gamePingNumber, secondsTaken));
			
				PlayerPrefs.SetFloat("MyDuration", secondsTaken);
				PlayerPrefs.Flush();
			
				Instantiate(m_multiPlayerLevelCompletedPrefab, m_multiPlayerLevelCompletedPrefab.transform.position, m_multiPlayerLevelCompletedPrefab.transform.rotation);
			}
			else
			{
				Instantiate(m_multiPlayerConnectionProblemPrefab, m_multiPlayerConnectionProblemPrefab.transform.position, m_multiPlayerConnectionProblemPrefab.transform.rotation);
			}
		}
		else
		{
			StartCoroutine("DoFinalAnimation");	
		}
		
		
		
		Debug.Log("Level Completed");
			
	}
	
	
	
	
	//Animation
	IEnumerator MoveBlockToInitialPosition(GameObject blockgroup)
	{
		BlockGroup blockGroupScript = blockgroup.GetComponent<BlockGroup>();
		
		float step = 0;
		
		while(step < 1.0f){
			
			step += 0.2f;
			blockgroup.transform.position = Vector3.Lerp(blockgroup.transform.position, new Vector3(blockGroupScript.m_initialPosition.x, blockGroupScript.m_initialPosition.y, blockgroup.transform.position.z), step);
			
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	/// <summary>
	/// The 0.2-second wait lets the groups sent away from the solution spot start moving first. The
	/// hinted group then moves in ten steps and pulses, and that pulse clears the hint and checks
	/// for completion.
	/// </summary>
	IEnumerator ShowHintAnmimation(GameObject blockgroup)
	{
		yield return new WaitForSeconds(0.2f);
		
		BlockGroup blockGroupScript = blockgroup.GetComponent<BlockGroup>();
		
		float step = 0;
		
		while(step < 1.0f){
			
			step += 0.1f;
			blockgroup.transform.position = Vector3.Lerp(blockgroup.transform.position, new Vector3(blockGroupScript.m_solutionPosition.x, blockGroupScript.m_solutionPosition.y, blockgroup.transform.position.z), step);
			
			yield return new WaitForSeconds(0.01f);
		}
		
		StartCoroutine("DoDroppedAnimation", blockgroup);
	}
	
	/// <summary>
	/// Slides the groups to their initial positions one after another, in ten steps each, while
	/// m_bAnimating blocks input. After LoadLevel, each group starts at x = -10, so this is the
	/// slide-in; the Reset button uses it too.
	/// </summary>
	IEnumerator DoInitialAnimation()
	{
		m_bAnimating = true;
		
		float step = 0.0f;
		
		
		
		for(int i = 0; i < m_blockGroups.Count; i++)
		{
			step = 0.0f;

			if(m_bFirstAnimation)
            {
            }
                   

			GameObject blockGroup =  (GameObject)m_blockGroups[i];
			
			BlockGroup blockGroupScript = blockGroup.GetComponent<BlockGroup>();
			
			while(step < 1.0f)
			{
				step += 0.1f;
				
				// Lerps toward the full initial position, z included.
				blockGroup.transform.position = Vector3.Lerp(blockGroup.transform.position, blockGroupScript.m_initialPosition, step);
				
				yield return new WaitForSeconds(0.01f);
			}
		}
		
		m_bAnimating = false;

        m_bFirstAnimation = false;
	}
	
	/// <summary>
	/// Pulses a group: its scale rises to 1.2 times the original in five steps of 0.05 seconds and
	/// comes back down in five more; for example, a scale of 1 goes to 1.04, 1.08 and so on up to
	/// 1.2. The exact original scale is then restored.
	/// </summary>
	IEnumerator DoDroppedAnimation(GameObject blockGroup)
	{
		Vector3 originalScale = blockGroup.transform.localScale;
		Vector3 newScale = originalScale*1.2f;
		
		Vector3 tempScale = Vector3.zero;
		
		float step = 0;
		
		while(step < 1.0f){
			
			step += 0.2f;
			
			tempScale.x = originalScale.x + (newScale.x - originalScale.x) * step;	
			tempScale.y = originalScale.y + (newScale.y - originalScale.y) * step;
			tempScale.z = originalScale.z;
			
			blockGroup.transform.localScale = tempScale;
			
			yield return new WaitForSeconds(0.05f);
		}
		

		
		step = 0;
		while(step < 1.0f){
			
			step += 0.2f;
			
			tempScale.x = newScale.x - (newScale.x - originalScale.x) * step;	
			tempScale.y = newScale.y - (newScale.y - originalScale.y) * step;
			tempScale.z = originalScale.z;
			
			blockGroup.transform.localScale = tempScale;
			
			yield return new WaitForSeconds(0.05f);
		}
		
		// Guards the final reset in case the group was destroyed during the pulse.
		if(blockGroup != null){
			
			blockGroup.transform.localScale = originalScale;
		}
		
		// A hinted group reaches its solution through this pulse rather than through a drop, so
		// completion is checked here, after the hint flag is cleared.
		if(m_bHintON){
			m_bHintON = false;
			CheckForLevelCompleted();
		}
	}
	
	/// <summary>
	/// Moves each group back to its initial position in turn, then moves all of them together to
	/// their solution positions. If the current level is higher than the completed count saved for
	/// this pack, that count is raised and NewLevelUnlocked is set; the completion screen follows
	/// 0.1 seconds later.
	/// </summary>
	IEnumerator DoFinalAnimation()
	{
		yield return new WaitForSeconds(0.5f);
		
		float step = 0.0f;
		
		for(int i = 0; i < m_blockGroups.Count; i++)
		{
			step = 0.0f;
			
			GameObject blockGroup =  (GameObject)m_blockGroups[i];
			
			BlockGroup blockGroupScript = blockGroup.GetComponent<BlockGroup>();
			
			while(step < 1.0f)
			{
				step += 0.3f;
				
				blockGroup.transform.position = Vector3.Lerp(blockGroup.transform.position, blockGroupScript.m_initialPosition, step);
				
				yield return new WaitForSeconds(0.05f);
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		
		step = 0;
		
		while(step < 1.0f){
			
			step += 0.1f;
			
			for(int i = 0; i < m_blockGroups.Count; i++)
			{
				GameObject blockGroup =  (GameObject)m_blockGroups[i];
			
				BlockGroup blockGroupScript = blockGroup.GetComponent<BlockGroup>();
				
				blockGroup.transform.position = Vector3.Lerp(blockGroup.transform.position, blockGroupScript.m_solutionPosition, step);
			}
			
			yield return new WaitForSeconds(0.05f);
		}
		
		int levelsPack = PlayerPrefs.GetInt("LevelsPack", 1);
		int completedLevelNumber = PlayerPrefs.GetInt("LevelsCompletedInPack" + levelsPack, 0);
				
		if(m_CurrentLevel > completedLevelNumber){
						
			PlayerPrefs.SetInt("LevelsCompletedInPack" + levelsPack, m_CurrentLevel);
			PlayerPrefs.SetBool("NewLevelUnlocked", true);
			PlayerPrefs.Flush();			
					
		}
		
		Invoke("ShowLevelCompleted", 0.1f);
	}
	
	void ShowLevelCompleted(){
		
		Instantiate(m_LevelCompletedScreen, m_LevelCompletedScreen.transform.position, m_LevelCompletedScreen.transform.rotation);
	}
	
	
	#region LevelInfo implementation
	/// <summary>
	/// Writes ":blockgroup:_type_sx_sy_sz_px_py_pz" for every object tagged BlockGroup, with
	/// numbers in the invariant culture so the decimal point is always a dot. For example, type 3
	/// with solution (0.48, -1, 0) at position (2, 1.5, 0) gives
	/// ":blockgroup:_3_0.48_-1_0_2_1.5_0". LoadLevel reads the last three values as the initial
	/// position.
	/// </summary>
	public string GetAsString()
	{
		
		string levelStr = string.Empty;
		GameObject []blockGroups = GameObject.FindGameObjectsWithTag("BlockGroup");
		
		foreach(GameObject blockGroup in blockGroups){
			BlockGroup bg = blockGroup.GetComponent<BlockGroup>();
			
			string str = ":blockgroup:_" + (int)bg.m_type +"_" + bg.m_solutionPosition.x.ToString(CultureInfo.InvariantCulture) + "_" + bg.m_solutionPosition.y.ToString(CultureInfo.InvariantCulture) + "_" + bg.m_solutionPosition.z.ToString(CultureInfo.InvariantCulture) + "_"+ blockGroup.transform.position.x.ToString(CultureInfo.InvariantCulture) + "_" + blockGroup.transform.position.y.ToString(CultureInfo.InvariantCulture) + "_" + blockGroup.transform.position.z.ToString(CultureInfo.InvariantCulture);	
			levelStr +=str; 
		}
		
		return levelStr;
	}
	
	/// <summary>
	/// Loads the resource "PackN/LevelM" and returns false if it is missing; a pack outside 1 to 5
	/// gives the path "/LevelM". For each record it creates the group at its initial position, adds
	/// one target cell per block at the solution position, then moves the group to x = -10 so that
	/// DoInitialAnimation slides it in.
	/// </summary>
	bool LoadLevel(int levelNumber, int levelsPack)
	{
		
		UpdateDebugMessageList("LoadLevel: " + levelNumber + " pack: " + levelsPack);
		
		string filePath = string.Empty;
		
		switch(levelsPack){
			case 1 : filePath = "Pack1"; break;
			case 2 : filePath = "Pack2"; break;
			case 3 : filePath = "Pack3"; break;
			case 4 : filePath = "Pack4"; break;
			case 5 : filePath = "Pack5"; break;
		}
		
		filePath += "/Level" + levelNumber;
		
		string data = string.Empty;
		
		
		// Resources paths leave out the file extension, so this loads Level<number>.txt from the
		// pack folder.
		TextAsset textAsset = (TextAsset) Resources.Load(filePath, typeof(TextAsset));
		
		if(textAsset == null){
			Debug.Log(string.Empty + filePath + ".txt not found or not readable");
			return false;
		}
		
		StringReader reader = new StringReader(textAsset.text); 
		
		if(reader == null){
			Debug.Log(string.Empty + filePath + ".txt not found or not readable");
			return false;
		}  
		
		while(true){
			
			string line = reader.ReadLine();
			
			if(line == null)
				break;
			
			// Lines are joined with no separator, so a record can be split across several lines of
			// the file.
			data += line;
			
		}; 
		
		string []dataStr = {":blockgroup:"}; 
		string []parameterStr = {"_"};
		
		
		// Splitting on ":blockgroup:" and dropping empty parts leaves one string per group.
		// Splitting each of those on "_" drops the empty piece before the leading underscore, so
		// the type is parameters[0].
		string [] blockGroupsData = data.Split(dataStr, System.StringSplitOptions.RemoveEmptyEntries);
		
		int indx = 0;
		
		for(int i = 0; i < blockGroupsData.Length; i++)
		{
			string blockGroupData = blockGroupsData[i];
			
			string [] parameters = blockGroupData.Split(parameterStr, System.StringSplitOptions.RemoveEmptyEntries );
			
			//Type
			int tp = Convert.ToInt32(parameters[0]);
			
			//Solution position
			Vector3 solutionPos = Vector3.zero;
			solutionPos.x = (float)Convert.ToDouble(parameters[1], CultureInfo.InvariantCulture);
			solutionPos.y = (float)Convert.ToDouble(parameters[2], CultureInfo.InvariantCulture);
			solutionPos.z = (float)Convert.ToDouble(parameters[3], CultureInfo.InvariantCulture);
			
			//Initial position
			Vector3 initialPos = Vector3.zero;
			initialPos.x = (float)Convert.ToDouble(parameters[4], CultureInfo.InvariantCulture);
			initialPos.y = (float)Convert.ToDouble(parameters[5], CultureInfo.InvariantCulture);
			initialPos.z = (float)Convert.ToDouble(parameters[6], CultureInfo.InvariantCulture);
			
			indx++;
			
			// The type number indexes m_groupTypePrefabs directly, with no range check.
			GameObject block = m_groupTypePrefabs[tp];
			
			GameObject instance = (GameObject)Instantiate(block, initialPos, block.transform.rotation);
			
			instance.GetComponent<BlockGroup>().m_solutionPosition = solutionPos;
			instance.GetComponent<BlockGroup>().m_initialPosition = initialPos;
			// These names, "BlockGroup_1", "BlockGroup_2" and so on, let the collision check in
			// TouchUpAt skip the dragged group.
			instance.name = "BlockGroup_" + indx;
			
			m_blockGroups.Add(instance);
			
			
			Transform []childTransforms = instance.GetComponentsInChildren<Transform>();
			for(int j = 0; j < childTransforms.Length; j++){
				
				GameObject childBlock = childTransforms[j].gameObject;
				
				if(childBlock.tag == "Block"){
					
					// Each block's offset from the group's initial position is added to the
					// solution position. For example, with solution (1, 2), initial (3, -1) and a
					// block at (3.48, -1), the cell goes at (1.48, 2).
					Vector3 emptyBlockRelativePosition = new Vector3(solutionPos.x + childBlock.transform.position.x - initialPos.x, 
					                                                 solutionPos.y + childBlock.transform.position.y - initialPos.y,
					                                                 m_blockEmptyPrefab.transform.position.z);
					
					
					GameObject emptyBlock = (GameObject)Instantiate(m_blockEmptyPrefab, emptyBlockRelativePosition, m_blockEmptyPrefab.transform.rotation);
					
					m_emptyBlocks.Add(emptyBlock);
				}
			}

			instance.transform.position = new Vector3(-10, instance.transform.position.y, instance.transform.position.z);
		}
		
		// The slide-in starts, the waiting text is hidden (which ends the window for the
		// disconnect screen), and material assignment is requested for the new groups.
		StartCoroutine("DoInitialAnimation");
		
		m_pleaseWaitTM.gameObject.SetActive(false);
		
		m_bAssignMaterial = true;
		return true;
	}
	#endregion
	
	/// <summary>
	/// Clears the pause so that Update handles input again.
	/// </summary>
	public void ContinueFromPausedState()
	{
		m_bPause = false;
	}
	
	/// <summary>
	/// Starts or stops this object's AudioSource to match the sound setting.
	/// </summary>
	public  void WorkOnBackgroundSounds()
	{
		if(SoundManager.IsSoundEnabled()){
			audio.Play();
		}
		else{
			audio.Stop();
		}
	}	
	
	public void OnApplicationQuit()
	{
		Utilities.EndSessionLog();
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Sets m_bGameOver before showing the screen, so the screen appears at most once and input
	/// stops.
	/// </summary>
	void ShowConnectionProblemScreen()
	{
		if(m_bGameOver)
		{
			return;
		}
		
		m_bGameOver = true;
		Instantiate(m_multiPlayerConnectionProblemPrefab, m_multiPlayerConnectionProblemPrefab.transform.position, m_multiPlayerConnectionProblemPrefab.transform.rotation);
	}
	
	/// <summary>
	/// Saves a flag for the next scene, leaves the current room, then loads the
	/// MultiPlayerConnection scene.
	/// </summary>
	public void PlayWithNewIncomingRequest()
	{		
		PlayerPrefs.SetBool("AccceptNewRequestFromGamePlay", true);
		PlayerPrefs.Flush();
		
		LeavingGame();
		
		Application.LoadLevel("MultiPlayerConnection");
	}
	
	/// <summary>
	/// Appends only while the debug TextMesh is active; the text grows with each message.
	/// </summary>
	void UpdateDebugMessageList(string message)
	{
		if(this.m_debugMessageTM.gameObject.activeSelf)
		{
			this.m_debugMessageTM.text += (message + "\n");
		}
	}
	
//*** MULTIPLAYER ****
	public void OnGPGSignedIn(string result){
		
		// Most of these handlers only log their result; the message, disconnect and invitation
		// handlers also act on it.
		UpdateDebugMessageList("OnGPGSignedIn:: " + result);
	}
	
	public void OnTGGPGRoomCreated(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomCreated:: " + result);
	}
	
	public void OnTGGPGRoomJoined(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomJoined:: " + result);
	}
	
	public void OnTGGPGRoomConnected(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomConnected:: " + result);
	}
	
	public void OnTGGPGMessageRecieved(string result){
		
		UpdateDebugMessageList("OnTGGPGMessageRecieved:: " + result);
		
		// Passes the raw message and this controller to MultiPlayerMessages.ParseMessage.
		MultiPlayerMessages.ParseMessage(result, GetComponent<GameController>());
	}
	
	public void OnTGGPGRoomStatusConnected(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomStatusConnected:: " + result);
	}
	
	public void OnTGGPGRoomStatusDisconnected(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomStatusDisconnected:: " + result);
		
		// Acts only on a disconnect from this game's room. If the opponent has not reported a time
		// yet, MyDuration is set to -1, which then blocks both the completion message and a
		// rechallenge.
		if(result == m_multiPlayerRoomId)
		{
			if(PlayerPrefs.GetFloat("OpponentDuration", 0.0f) <= 0.0f)
			{
				PlayerPrefs.SetFloat("MyDuration", -1.0f);
				PlayerPrefs.Flush();
				//If status got complete then don't show connection problem screen
				if(m_pleaseWaitTM.gameObject.activeSelf){
					ShowConnectionProblemScreen();
				}
			}
		}
	}
	
	public void OnTGGPGRoomPeerStatusConnected(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomPeerStatusConnected:: " + result);
	}
	
	public void OnTGGPGRoomPeerStatusDisconnected(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomPeerStatusDisconnected:: " + result);
		
		{
			// Records that the opponent left. If no completion time has been received,
			// OpponentDuration is set to -1, and the connection-problem screen is shown only while
			// the level has not loaded yet.
			PlayerPrefs.SetBool("OpponentLeft", true);
			PlayerPrefs.Flush();
			
			if(PlayerPrefs.GetFloat("OpponentDuration", 0.0f) <= 0.0f)
			{
				PlayerPrefs.SetFloat("OpponentDuration", -1.0f);
				PlayerPrefs.Flush();
				//If status got complete then don't show connection problem screen
				if(m_pleaseWaitTM.gameObject.activeSelf){
					ShowConnectionProblemScreen();
				}
			}
			
		}
	}
	
	public void OnTGGPGRoomPeerStatusDeclined(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomPeerStatusDeclined:: " + result);
	}
	
	public void OnTGGPGRoomPeerStatusInvited(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomPeerStatusInvited:: " + result);
	}
	
	public void OnTGGPGRoomPeerStatusJoined(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomPeerStatusJoined:: " + result);
	}
	
	public void OnTGGPGRoomPeerStatusLeft(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomPeerStatusLeft:: " + result);
		
		{
			// Does the same as the peer-disconnected handler: flags the opponent as gone and marks
			// the duration -1 if no time has arrived.
			PlayerPrefs.SetBool("OpponentLeft", true);
			PlayerPrefs.Flush();
			
			if(PlayerPrefs.GetFloat("OpponentDuration", 0.0f) <= 0.0f)
			{
				PlayerPrefs.SetFloat("OpponentDuration", -1.0f);
				PlayerPrefs.Flush();
				//If status got complete then don't show connection problem screen
				if(m_pleaseWaitTM.gameObject.activeSelf){
					ShowConnectionProblemScreen();
				}
			}
		}
	}
	
	public void OnTGGPGRoomAutoMatching(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomAutoMatching:: " + result);
	}
	
	public void OnTGGPGRoomConnecting(string result){
		
		UpdateDebugMessageList("OnTGGPGRoomConnecting:: " + result);
	}
	
	public void OnTGGPGDebugMessage(string result){
		
		UpdateDebugMessageList("OnTGGPGDebugMessage:: " + result);
	}
	
	public void OnTGGPGGotInvitation(string result){
		
		UpdateDebugMessageList("OnTGGPGGotInvitation:: " + result);
		
		// Shows the text passed in on the incoming-request panel, plays its show animation and
		// hides it again after 8 seconds.
		m_incomingGameRequestDisplay.GetComponent<IncomingGameRequestDisplayController>().m_name.text = result;
		
		m_incomingGameRequestDisplay.animation.Play("IncomingGameAnimation");
		Invoke("RemoveIncomingRequestDisplay", 8.0f);
	}
	
	public void OnTGGPGGotInvitationCancelled(string result){
		
		UpdateDebugMessageList("OnTGGPGGotInvitationCancelled:: " + result);
		
		// Plays the hide animation when the invitation is cancelled.
		m_incomingGameRequestDisplay.animation.Play("ReverseIncomingGameAnimation");
	}
	
	void RemoveIncomingRequestDisplay()
	{
		m_incomingGameRequestDisplay.animation.Play("ReverseIncomingGameAnimation");
	}
	
	/// <summary>
	/// Runs when the opponent's random number arrives for this game. Only a strictly larger local
	/// number starts the game; on a tie, neither side starts. The winner picks level 1 to 500 and
	/// pack 1 to 3, sends them, loads the level and starts the clock.
	/// </summary>
	public void OnMultiPlayerRandomNumberMessage(int pingNumber, int randomNumber)
	{
		if(pingNumber == m_gamePingNumber && 
			m_multiPlayerGameRandomNumber > randomNumber){
			
			int levelNumber = TGUnityUtilities.RandomNumber(1, 500);
			int packNumber = TGUnityUtilities.RandomNumber(1, 3);
			
			MPServices.Instance.PassMessageData(m_multiPlayerRoomId, MultiPlayerMessages.GetGameStartMessage(m_gamePingNumber, levelNumber, packNumber));
			
			UpdateDebugMessageList("Start LevelNumber : " + levelNumber + " PackNumber: " + packNumber);
			
			LoadLevel(levelNumber, packNumber);
			
			m_gameStartTime = Time.time;
		}
	}
	
	/// <summary>
	/// The side with the smaller number loads the level the other side chose and starts its own
	/// clock.
	/// </summary>
	public void OnMultiPlayerGameStartMessage(int pingNumber, int levelNumber, int packNumber)
	{
		if(pingNumber == m_gamePingNumber){
			
			UpdateDebugMessageList("Recieved LevelNumber : " + levelNumber + " PackNumber: " + packNumber);
			
			LoadLevel(levelNumber, packNumber);
			
			m_gameStartTime = Time.time;
			
		}
	}
	
	/// <summary>
	/// Stores the opponent's time. A positive value also stops the ping timeout and keeps the
	/// disconnect handlers from marking -1.
	/// </summary>
	public void OnMultiPlayerGameCompletedMessage(int pingNumber, float secondTaken)
	{
		if(pingNumber == m_gamePingNumber)
		{
			UpdateDebugMessageList("Completed Peer secondsTaken : " + secondTaken);

			m_opponentTimeTakenToComplete = secondTaken;
			
			PlayerPrefs.SetFloat("OpponentDuration", secondTaken);
			PlayerPrefs.Flush();
		}
	}
	
	public void OnMultiPlayerGameProgressStatusMessage(int pingNumber, int progress)
	{
		if(pingNumber == m_gamePingNumber)
		{
		}
	}
	 
	public void OnMultiPlayerGamePingMessage(int pingNumber)
	{
		// Any ping counts as a sign of life, even one from another round.
		m_lastPingTime = Time.time;
		
		// Answers the first matching ping with this side's random number, once per game.
		if(pingNumber == m_gamePingNumber && !m_bRandomNumberSent){
			
			MPServices.Instance.PassMessageData(m_multiPlayerRoomId, MultiPlayerMessages.GetSendRandomNumberMessage(m_gamePingNumber, m_multiPlayerGameRandomNumber));
			m_bRandomNumberSent = true;
		}
	}
	
	
	public void MultiPlayerReChallenge()
	{
		// Replays only if neither side is marked -1: it sets the flags that Start reads and then
		// reloads the GamePlay scene.
		float myDur = PlayerPrefs.GetFloat("MyDuration");
		float opDur = PlayerPrefs.GetFloat("OpponentDuration");
		
		if(myDur >=0 && opDur >= 0)
		{
			PlayerPrefs.SetBool("MultiPlayerGame", true);
			PlayerPrefs.SetString("MultiPlayerRoomId", m_multiPlayerRoomId);
		
			PlayerPrefs.Flush();
		
			Application.LoadLevel("GamePlay");
		}
		else
		{
			Instantiate(m_multiPlayerConnectionProblemPrefab, m_multiPlayerConnectionProblemPrefab.transform.position, m_multiPlayerConnectionProblemPrefab.transform.rotation);
		}
	}
	
	public void LeavingGame()
	{
		// Does nothing in single-player mode, where the room id is empty; otherwise it leaves the
		// room and clears the delegate name set in Start.
		if(m_multiPlayerRoomId.Length > 0){
			MPServices.Instance.LeaveRoom(m_multiPlayerRoomId);
			MPServices.Instance.SetDelegateClass(string.Empty);
		}
	}
	
	
}
