/*
 * Builds a vertical column of level chunks as play goes on, each slot 27 units above the last. One
 * instance waits for GameManager and starts a spawn coroutine on StartGameEvent; RemoveNearLevels
 * also replaces chunks near the camera. For each level number, SetEasyChunk (EasyMode) or
 * SetCorrectChunk picks a difficulty, and SetCurrentChunks points _levels and the current
 * fresh/trash index lists at that pool. With randomLevel set, GetIndexer draws indices without
 * repeats until a pool is used up and then refills it; otherwise chunks are taken in order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour {
    /// <summary>
    /// GetNearLevels and RemoveLevel read the list and the level counter through this, so they act
    /// on the singleton's state whichever component they are called on.
    /// </summary>
    public static LevelManager instance;
    /// <summary>
    /// The next level number (offset) to spawn. It starts at 1, the offset that the first-chunk and
    /// tutorial branches test for.
    /// </summary>
    private int Level = 1;
    /// <summary>
    /// Chunks spawned and not yet removed; tutorial and space slots add nothing here.
    /// </summary>
    private List<GameObject> SpawnedLevels = new List<GameObject>();
    public delegate void LevelManagerEvent();
    public event LevelManagerEvent SpawnedLevelEvent;
    public bool randomLevel;

    public bool EasyMode = true;

   

    public float _offset;
    [Header("Chunks")]
    public GameObject _levelParent;
    public eChunkType _chunkType;
    public GameObject[] _levels;
    public GameObject[] easyChunks;
    public GameObject[] hardChunks;
    public GameObject[] insaneChunks;
    public GameObject[] giftyChunks;
    public GameObject[] normalChunks;

    /// <summary>
    /// Per-pool shuffle bags: a Fresh list holds indices into its chunk array that are not yet
    /// drawn, and the matching Trash list holds those already drawn.
    /// </summary>
    private List<int> EasyLevelsFresh = new List<int>();
    private List<int> HardLevelsFresh = new List<int>();
    private List<int> InsaneLevelsFresh = new List<int>();
    private List<int> GiftyLevelsFresh = new List<int>();
    private List<int> NormalLevelsFresh = new List<int>();

    private List<int> EasyLevelsTrash = new List<int>();
    private List<int> HardLevelsTrash = new List<int>();
    private List<int> InsaneLevelsTrash = new List<int>();
    private List<int> GiftyLevelsTrash = new List<int>();
    private List<int> NormalLevelsTrash = new List<int>();

    /// <summary>
    /// The offset at which SetCorrectChunk picks Insane; it stays 999 until offset 1 reaches the
    /// type picker and schedules a real value.
    /// </summary>
    private int InsaneSpawn = 999;
    public GameObject TutorialChunk;
    public GameObject FirstGiftyChunk;
    /// <summary>
    /// LevelIterator steps through _levels when randomLevel is off; the tutorial and space slots
    /// advance it too, which shifts which entry comes next.
    /// </summary>
    private int LevelIterator,SpawnInsaneIndex;

    bool Tutorial;

    bool spaceLevelSpawned;

    /// <summary>
    /// Spawn position of the last slot, tutorial and space slots included; each new chunk goes 27
    /// units above it.
    /// </summary>
    Vector3 PreviousLevelPosition;

    [Header("Test Levels")]
    [Tooltip("When enabled the level spawn will use the levels on this list.")]
    public bool isTesting;

    public List<GameObject> TestingLevels;


    int lastLevelID;


    public IEnumerator _levelSpawner;
    /// <summary>
    /// When the first three levels exist, each true value makes the spawn coroutine spawn one chunk
    /// and clear the flag.
    /// </summary>
    public bool SpawnNewLevel;

    // Use this for initialization
    IEnumerator Start()
    {

        // A second LevelManager destroys its GameObject and stops here, keeping one instance.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            yield break;
        }


        // The tutorial runs until the TutorialDisabled PlayerPrefs key exists.
        Tutorial = !PlayerPrefs.HasKey("TutorialDisabled");

        // Waits a frame at a time, because the subscription and the flags below read from
        // GameManager.
        while (GameManager.instance == null)
        {
            yield return null;
        }
        GameManager.instance.StartGameEvent += StartSpawningLevels;
        EasyMode = GameManager.instance.EasyMode;

        // Without the tutorial the safe floor is hidden; the tutorial branch of SpawnLevel turns
        // it back on.
        if (!Tutorial)
        {
            GameManager.instance.SafeFloor.SetActive(false);
        }

        // Fills each Fresh list with 0..n-1 for its array, so four easyChunks give [0,1,2,3]; an
        // empty array leaves its list empty.
        GenerateLevelIndexeres(EasyLevelsFresh, easyChunks);
        GenerateLevelIndexeres(HardLevelsFresh, hardChunks);
        GenerateLevelIndexeres(InsaneLevelsFresh, insaneChunks);
        GenerateLevelIndexeres(GiftyLevelsFresh, giftyChunks);
        GenerateLevelIndexeres(NormalLevelsFresh, normalChunks);



        ObjectPool.ResetPools();

        yield return null;
    }



    /// <summary>
    /// Polls every 0.15 s until GameManager exists, then makes the same StartGameEvent subscription
    /// as Start.
    /// </summary>
    IEnumerator SubscribeToGameManagerEvents()
    {
        while (GameManager.instance == null)
        {
            yield return new WaitForSeconds(0.15f);
        }
        GameManager.instance.StartGameEvent += StartSpawningLevels;
    }

    public void StartSpawningLevels()
    {
        // The enumerator is kept so StopSpawningLevels can stop this run; a later call replaces
        // the stored reference.
        _levelSpawner = SpawnLevelRutine();
        StartCoroutine(_levelSpawner);
       
    }

    public void StopSpawningLevels()
    {
        StopCoroutine(_levelSpawner);
    }

    /// <summary>
    /// Draws a random undrawn index from the current pool and moves it to trash, so each chunk in a
    /// pool is used once before any repeats. With three chunks, fresh [0,1,2] draws 1 and becomes
    /// [0,2] with trash [1]; after three draws fresh is empty and the next call refills it.
    /// SetCurrentChunks must have run first, and the pool must hold at least one chunk.
    /// </summary>
    int GetIndexer()
    {
        // CheckIndexers replaces emptied lists with new objects, so SetCurrentChunks has to run
        // after it to point CurrentFreshLevels and CurrentTrash at them.
        if (CurrentFreshLevels.Count <= 0)
        {
            CheckIndexers();
            SetCurrentChunks();
        }

       int Indexer =  CurrentFreshLevels[Random.Range(0, CurrentFreshLevels.Count)];

        

        CurrentTrash.Add(Indexer);
        CurrentFreshLevels.Remove(Indexer);

        return Indexer;
    }


    /// <summary>
    /// Aliases of one pool's Fresh and Trash lists, chosen by SetCurrentChunks; they stay null
    /// until it first runs outside testing mode.
    /// </summary>
    List<int> CurrentFreshLevels;
    List<int> CurrentTrash;

    void SetCurrentIndexers(List<int> FreshLevels, List<int> Trash)
    {
        CurrentFreshLevels = FreshLevels;
        CurrentTrash = Trash;
    }

    void GenerateLevelIndexeres(List<int> IndexerHolder, GameObject[] Chunk)
    {
        for (int i = 0; i < Chunk.Length; i++)
        {
            IndexerHolder.Add(i);
        }
    }


    /// <summary>
    /// Refills only pools whose Fresh list is empty, copying Trash into a new Fresh list and
    /// starting a new Trash list, so any alias held in CurrentFreshLevels goes stale.
    /// </summary>
    void CheckIndexers()
    {
        if (EasyLevelsFresh.Count <= 0)
        {
            EasyLevelsFresh = new List<int>(EasyLevelsTrash);
            EasyLevelsTrash = new List<int>();
        }
        if (HardLevelsFresh.Count <= 0)
        {
            HardLevelsFresh = new List<int>(HardLevelsTrash);
            HardLevelsTrash = new List<int>();

        }
        if (InsaneLevelsFresh.Count <= 0)
        {
            InsaneLevelsFresh = new List<int>(InsaneLevelsTrash);
            InsaneLevelsTrash = new List<int>();
        }
        if (GiftyLevelsFresh.Count <= 0)
        {
            GiftyLevelsFresh = new List<int>(GiftyLevelsTrash);
            GiftyLevelsTrash = new List<int>();
        }

        if (NormalLevelsFresh.Count <= 0)
        {
            NormalLevelsFresh = new List<int>(NormalLevelsTrash);
            NormalLevelsTrash = new List<int>();

        }
        
    }

    /// <summary>
    /// Each chunk removed here leads to one SpawnLevel call at the next level number.
    /// </summary>
    public void RemoveNearLevels()
    {
        List<GameObject> temp = GetNearLevels();

        for (int i = 0; i < temp.Count; i++)
        {

            RemoveLevel(temp[i]);
            Debug.Log("Remove near level: " + i);
            
        }

    }




    /// <summary>
    /// Selects chunks less than 30 units below the camera, or less than 24 units from it either
    /// way. With the camera at y=100, a chunk at 75 is kept, one at 70 is not (exactly 30), one at
    /// 123 is kept and one at 124 is not.
    /// </summary>
    public List<GameObject> GetNearLevels()
    {
        List<GameObject> temp = new List<GameObject>();
        for (int s = 0; s < instance.SpawnedLevels.Count; ++s)
        {
            if(instance.SpawnedLevels[s] != null)
            {
                if (Mathf.Abs(instance.SpawnedLevels[s].transform.position.y - Camera.main.transform.position.y) < 30
                    && instance.SpawnedLevels[s].transform.position.y < Camera.main.transform.position.y)
                {
                    temp.Add(instance.SpawnedLevels[s]);
                }
                else if (Mathf.Abs(instance.SpawnedLevels[s].transform.position.y - Camera.main.transform.position.y) < 24)
                {
                    temp.Add(instance.SpawnedLevels[s]);
                }
                // Logs every non-null chunk and its distance, selected or not.
                Debug.Log(SpawnedLevels[s].name + Mathf.Abs(instance.SpawnedLevels[s].transform.position.y - Camera.main.transform.position.y));
            }
        }

        return temp;
    }




    /// <summary>
    /// Deactivates the chunk rather than destroying it, drops it from the list and spawns the next
    /// level number in its place.
    /// </summary>
    public void RemoveLevel(GameObject chunk)
    {
        chunk.SetActive(false);
        instance.SpawnedLevels.Remove(chunk);
        SpawnLevel(instance.Level);
        instance.Level++;
    }

    /// <summary>
    /// Points _levels and, outside testing mode, the current index lists at the pool for
    /// _chunkType, refilling any empty pool first.
    /// </summary>
    public void SetCurrentChunks()
    {
        // Testing mode turns off random picks and uses TestingLevels in order, leaving the index
        // lists untouched.
        if (isTesting && TestingLevels != null && TestingLevels.Count > 0)
        {
            randomLevel = false;
            _levels = TestingLevels.ToArray();
            return;
        }

        switch (_chunkType)
        {
            case eChunkType.Easy:
                CheckIndexers();
                SetCurrentIndexers(EasyLevelsFresh, EasyLevelsTrash);
                _levels = easyChunks;
                break;
            case eChunkType.Hard:
                CheckIndexers();
                SetCurrentIndexers(HardLevelsFresh, HardLevelsTrash);
                _levels = hardChunks;
                break;
            case eChunkType.Gifty:
                CheckIndexers();
                SetCurrentIndexers(GiftyLevelsFresh, GiftyLevelsTrash);
                _levels = giftyChunks;
                break;
            case eChunkType.Normal:
                CheckIndexers();
                SetCurrentIndexers(NormalLevelsFresh, NormalLevelsTrash);
                _levels = normalChunks;
                break;
            case eChunkType.Insane:
                // Insane falls back to the hard pool when no insane chunks are assigned.
                if(insaneChunks.Length > 0)
                {
                    CheckIndexers();
                    SetCurrentIndexers(InsaneLevelsFresh, InsaneLevelsTrash);
                    _levels = insaneChunks;
                }
                else
                {
                    CheckIndexers();
                    SetCurrentIndexers(HardLevelsFresh, HardLevelsTrash);
                    _levels = hardChunks;
                }
                break;
        }
    }


    /// <summary>
    /// Picks the EasyMode chunk type by level number: 1 Easy (or kept Gifty), 2 Gifty or Easy when
    /// GameManager.isGifty, 2–5 Easy otherwise, 6 Normal, 7–8 Easy, 9 Normal, 10–14 Easy, 15–18
    /// Normal, 19 Hard. After 19, a Hard level is followed by Normal and other even levels are
    /// Hard: 20 Normal, 21 Normal, 22 Hard, 23 Normal, 24 Hard.
    /// </summary>
    void SetEasyChunk(int offset)
    {
       if(offset == 1)
        {
            // Random.Range with ints excludes its maximum, so this gives 11 to 14.
            InsaneSpawn = offset + Random.Range(10, 15);

            if(_chunkType != eChunkType.Gifty)
            {
                _chunkType = eChunkType.Easy;
            }
            else
            {
                _chunkType = eChunkType.Gifty;
            }
            
        }
        else if (offset == 2 && GameManager.instance.isGifty)
        {
            // A PlayerPrefs key decides whether level 2 uses the gifty pool.
            if(PlayerPrefs.HasKey("996GOLDEN GIFTY"))
            {
                _chunkType = eChunkType.Gifty;
            }
            else
            {
                _chunkType = eChunkType.Easy;
            }
        }
        else if (offset > 19)
        {
            if(_chunkType == eChunkType.Hard)
            {
                _chunkType = eChunkType.Normal;
            }
            else if (offset % 2 == 0)
            {
                _chunkType = eChunkType.Hard;
            }
        }
        else if (offset == 19)
        {
            _chunkType = eChunkType.Hard;
        }
        else if (offset > 14)
        {
            _chunkType = eChunkType.Normal;
        }
        else if (offset > 9)
        {
            _chunkType = eChunkType.Easy;
        }
        else if (offset == 9)
        {
            _chunkType = eChunkType.Normal;
        }
        else if(offset > 7)
        {
            _chunkType = eChunkType.Easy;
        }
        else if (offset == 6)
        {
            _chunkType = eChunkType.Normal;
        }
        else
        {
            _chunkType = eChunkType.Easy;
        }
        Debug.Log("LevelType: " + _chunkType + " at : " + offset);

        SetCurrentChunks();
    }
   

    /// <summary>
    /// Picks the chunk type outside EasyMode. Level 1 is Easy (or stays Gifty) and schedules
    /// InsaneSpawn 7–10; level 2 is Easy in the tutorial, else Gifty or Hard by a PlayerPrefs key.
    /// Later, the InsaneSpawn level is Insane, an Easy type becomes Hard, the level after Insane
    /// moves InsaneSpawn 6–9 ahead and goes Easy, and a Gifty type becomes Hard; otherwise the type
    /// is unchanged. The Easy test runs before the reschedule test.
    /// </summary>
    void SetCorrectChunk(int offset)
    {
        if (offset == 1)
        {
           
            InsaneSpawn = offset + Random.Range(6, 10);

            if (_chunkType != eChunkType.Gifty)
            {
                _chunkType = eChunkType.Easy;
            }
            else
            {
                _chunkType = eChunkType.Gifty;
            }
        }
        else if (offset == 2 && GameManager.instance.isTutorial)
        {
            _chunkType = eChunkType.Easy;
        }
        else if(offset == 2)
        {
            if(PlayerPrefs.HasKey("996GOLDEN GIFTY"))
            {
                _chunkType = eChunkType.Gifty;
            }
            else
            {
                _chunkType = eChunkType.Hard;
            }
        }
        else if (offset == InsaneSpawn)
        {
            _chunkType = eChunkType.Insane;
        }
        else if (_chunkType == eChunkType.Easy)
        {
            _chunkType = eChunkType.Hard;
        }
        else if (offset == InsaneSpawn + 1)
        {
            InsaneSpawn = offset + Random.Range(6, 10);
            if (_chunkType != eChunkType.Gifty)
            {
                _chunkType = eChunkType.Easy;
            }
        }
        else if (_chunkType == eChunkType.Gifty && offset > 1)
        {
            _chunkType = eChunkType.Hard;
        }

        SetCurrentChunks();
    }



    /// <summary>
    /// Fills the slot for one level number. The tutorial branch (level 1 with the tutorial on) and
    /// the space branch fill a slot without a chunk. Otherwise the type is picked, the chunk goes
    /// at x -5.2, 27 units above the previous slot, and is added to SpawnedLevels; the two branches
    /// differ in the type picker and the extra Hard-to-Easy swap.
    /// </summary>
    public void SpawnLevel(int offset = 0)
    {

        if (Tutorial && offset == 1)
        {
            GameManager.instance.Tutorial.SetActive(true);
            // The tutorial's position becomes the base for the next slot, and the safe floor,
            // parented to the camera, moves with it.
            PreviousLevelPosition = GameManager.instance.Tutorial.transform.position;
            LevelIterator++;
            GameManager.instance.SafeFloor.SetActive(true);
            GameManager.instance.SafeFloor.transform.parent = Camera.main.transform;
            return;
        }
        else if (GameManager.instance != null && !spaceLevelSpawned && GameManager.instance.isSpaceEnabled)
        {
            // Runs once per LevelManager: it reserves one 27-unit slot with no chunk, so a
            // previous y of 64 becomes 91.
            spaceLevelSpawned = true;
            LevelIterator++;
            PreviousLevelPosition = new Vector3(PreviousLevelPosition.x, PreviousLevelPosition.y + 27, PreviousLevelPosition.z);
            return;
        }

        if (EasyMode)
        {
            SetEasyChunk(offset);
            
    
            Vector3 SpawnPos;


            // Level 1 sits at topBorder + 27, so a topBorder of 10 gives y 37, then 64, then 91.
            if (offset == 1)
            {
            
                SpawnPos = new Vector3(-5.2f, (UIManager.Instance.topBorder + 27) * (offset), 0);
                PreviousLevelPosition = SpawnPos;
            }
            else
            {
                SpawnPos = new Vector3(-5.2f, PreviousLevelPosition.y + 27, 0);
                PreviousLevelPosition = SpawnPos;
            }

            GameObject Chunk;


            int LevelID = 0;

            bool isGiftyLevel = false;

            if (randomLevel)
            {

                // The index is drawn even when the first gifty chunk is spawned instead, so it
                // counts as used in its pool.
                LevelID = GetIndexer();

                // FirstGiftyLevel persists in PlayerPrefs, so the first gifty chunk appears once
                // across sessions, not once per run.
                if(GameManager.instance.isGifty && !PlayerPrefs.HasKey("FirstGiftyLevel"))
                {
                    isGiftyLevel = true;

                    PlayerPrefs.SetInt("FirstGiftyLevel", 1);

                    Chunk = FirstGiftyChunk.Spawn(_levelParent.transform, SpawnPos);
                } 
                else
                {
                    Chunk = _levels[LevelID].Spawn(_levelParent.transform, SpawnPos);
                }

                lastLevelID = LevelID;
                

            }
            else
            {
                // Wraps to the first entry after the last, so three chunks give 0, 1, 2, 0.
                if (LevelIterator >= _levels.Length)
                {
                    LevelIterator = 0;
                }

                Chunk = _levels[LevelIterator].Spawn(_levelParent.transform, SpawnPos);
                LevelIterator++;


            }

           

            // Runs after spawning, so it only changes the type the next picker call starts from.
            if (offset == 1 || offset%10 == 0)
            {
                if(_chunkType == eChunkType.Easy)
                {
                    _chunkType = eChunkType.Hard;
                    SetCurrentChunks();
                }
            }

            SpawnedLevels.Add(Chunk);


            
        }
        else
        {
            SetCorrectChunk(offset);

            // Before spawning, level 1 and every tenth level swap Hard to Easy, and the check
            // after the spawn turns Easy back to Hard; with InsaneSpawn 8, level 10 spawns Easy
            // though SetCorrectChunk chose Hard.
            if (offset == 1 || offset % 10 == 0)
            {
                if (_chunkType == eChunkType.Hard)
                {
                    _chunkType = eChunkType.Easy;
                    SetCurrentChunks();
                }
            }

            Vector3 SpawnPos;


            if (offset == 1)
            {
               
                SpawnPos = new Vector3(-5.2f, (UIManager.Instance.topBorder + 27) * (offset), 0);
                PreviousLevelPosition = SpawnPos;
            }
            else
            {
                SpawnPos = new Vector3(-5.2f, PreviousLevelPosition.y + 27, 0);
                PreviousLevelPosition = SpawnPos;
            }

            GameObject Chunk;




            int LevelID = 0;

            bool isGiftyLevel = false;

            if (randomLevel)
            {

                LevelID = GetIndexer();

                if (GameManager.instance.isGifty && !PlayerPrefs.HasKey("FirstGiftyLevel"))
                {
                    isGiftyLevel = true;

                    PlayerPrefs.SetInt("FirstGiftyLevel", 1);

                    Chunk = FirstGiftyChunk.Spawn(_levelParent.transform, SpawnPos);
                }
                else
                {
                    Chunk = _levels[LevelID].Spawn(_levelParent.transform, SpawnPos);
                }

                lastLevelID = LevelID;


            }
            else
            {
                if (LevelIterator >= _levels.Length)
                {
                    LevelIterator = 0;
                }

                Chunk = _levels[LevelIterator].Spawn(_levelParent.transform, SpawnPos);
                LevelIterator++;


            }



            if (offset == 1 || offset % 10 == 0)
            {
                if (_chunkType == eChunkType.Easy)
                {
                    _chunkType = eChunkType.Hard;
                    SetCurrentChunks();
                }
            }

            SpawnedLevels.Add(Chunk);
        }

    }
    /// <summary>
    /// With the tutorial on, spawns only level 1 (the tutorial slot), clears the flag and
    /// subscribes to EndTutorialEvent so the next run takes the other path. Otherwise, while the
    /// state is Game, it spawns levels below 4 without yielding, then spawns one level per
    /// SpawnNewLevel request, checking each fixed update. If the state is not Game, nothing spawns
    /// and the routine ends.
    /// </summary>
    IEnumerator SpawnLevelRutine()
    {
        
        if (Tutorial)
        {

            SpawnLevel(Level);
            Level++;

            Tutorial = false;

            GameManager.instance.EndTutorialEvent += StartSpawningLevels;
        }
        else
        {
            while (GameManager.instance._gameState == GameState.Game)
            {
                if (Level < 4)
                {
                    SpawnLevel(Level);
                    Level += 1;
                }
                else
                {
                    if (SpawnNewLevel)
                    {
                        SpawnNewLevel = false;
                        SpawnLevel(Level);
                        Level += 1;

                    }
                    yield return new WaitForFixedUpdate();
                }
            }
               
            
        }

        
        yield return null;
    }


}
