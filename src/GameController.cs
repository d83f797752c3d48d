/*
 * Runs one match-three battle on a 9x9 board kept in three grids: middle elements, a top layer
 * above them and a bottom layer beneath them, indexed [x, y] with y growing downward. The map
 * layout, curtains and portals are loaded first, and new elements are drawn from per-column drop
 * weights. Lua functions fetched in Awake are called when elements are created, swapped, cascaded
 * or triggered, and they call back into the public methods here to create, change, move or cascade
 * elements. Board work runs through a state queue: PushState appends states, UpdateState in
 * LateUpdate advances the head state each frame, and Update runs schedules, effects, input and
 * swap checks. CountMatch3 finds runs, RemoveTriplets marks and cascades them, and the falling
 * checks refill gaps until two quiet frames end the round and the board goes IDLE.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using Assets.Scripts.com.tortaren.app.guide;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start stores the running instance in instObj. Many fields are static (the three grids, the
/// triplet types, the drop lists and the battle results), so they outlive a single controller and
/// hold only what the code last wrote to them.
/// </summary>
public class GameController : MonoBehaviour
{
  ///////////////////////////////////////////////////////////////////////////////
  // internal structures
  ///////////////////////////////////////////////////////////////////////////////
  public enum BState
  {
    /// <summary>
    /// UpdateState does nothing while the board is in INIT. The first PushState that finds an empty
    /// queue moves the board out of it.
    /// </summary>
    INIT,
    /// <summary>
    /// UpdateState sets IDLE when the queue is empty. PushState ignores IDLE, so it never sits in
    /// the queue.
    /// </summary>
    IDLE,
    PAUSE,
    SWAPPING,   // 交换过程
    SWAPTRYING, // 交换失败过程
    PLAYING,
    STORY,      // 剧情过程
    REST,       // 过度过程
    GAMEOVER
  };
  private BState _theBoardState;
  /// <summary>
  /// The setter runs OnEnterState only when the value changes. Two queued states of the same kind
  /// in a row therefore run the entry work once.
  /// </summary>
  public BState theBoardState
  {
    get
    {
      return _theBoardState;
    }
    set
    {
      if (_theBoardState != value)
      {
        _theBoardState = value;
        OnEnterState();
      }
    }
  }
  /// <summary>
  /// True while at least one Freeze call has no matching UnFreeze. In IDLE this stops the hint
  /// timer, item use and input.
  /// </summary>
  public bool freezed
  {
    get
    {
      return mFreezeCount > 0;
    }
  }
  public bool idle
  {
    get
    {
      return theBoardState == BState.IDLE;
    }
  }
  /// <summary>
  /// A is the cell the player pressed first and B the cell it is swapped with. Init sets both to -1
  /// before a new press fills A.
  /// </summary>
  struct theSwap
  {
    public int elementAx;
    public int elementAy;
    public int elementBx;
    public int elementBy;
    public void Init()
    {
      elementAx = elementAy = -1;
      elementBx = elementBy = -1;
    }
  };

  /// <summary>
  /// Returns null for a type that was never registered and logs an error unless the type is 0. The
  /// index must lie within the 100 slots of mTripletTypes.
  /// </summary>
  private static TripletType GetTripletType(int type)
  {
    TripletType triType = mTripletTypes[type];
    if (triType == null && type != 0)
    {
      Console.error("invalid triplet type: " + type);
    }

    return triType;
  }

  /// <summary>
  /// Update and LateUpdate skip all board logic while this is false. BattleWin, BattleLose,
  /// BattleContinue and item use read or clear it.
  /// </summary>
  public bool isActive = false; // 是否开始

  /// <summary>
  /// Counts calls to RemoveElementAt that found an element. Reset sets it and the two counters
  /// below to zero.
  /// </summary>
  private int totalRemovedElements;
  private int totalRemovedElementsTop = 0;
  private int totalRemovedElementsBottom = 0;

  ///////////////////////////////////////////////////////////////////////////////
  // 棋盘数据
  ///////////////////////////////////////////////////////////////////////////////
  public const int boardSize = 9;
  /// <summary>
  /// SwapElements raises this by one on every swap, including the swap back after a failed match.
  /// Elements in a swap that a script handled get mSwapSN + 1.
  /// </summary>
  public int mSwapSN = 0;           // 交换序列号

  ///////////////////////////////////////////////////////////////////////////////
  // game logic
  ///////////////////////////////////////////////////////////////////////////////
  private bool mNewSwap = true;
  /// <summary>
  /// True from the first press until the swap completes or is abandoned. While it is set, a second
  /// click on a neighbour completes the swap.
  /// </summary>
  private bool mSwapBegin = false;
  /// <summary>
  /// Degrees per second for the shuffle arc in REST. Each arc is 60 degrees, so the default of 60
  /// takes one second.
  /// </summary>
  public int rotateSpeed = 60;      // 滚动速度
  /// <summary>
  /// Freeze raises this count and UnFreeze lowers it, never below zero.
  /// </summary>
  private int mFreezeCount = 0;     // 冻结计数

  /// <summary>
  /// Added to the fall speed once for each second an element has been travelling. It is set by
  /// SetAccSpeed.
  /// </summary>
  private float mAccSpeed = 0.0f;

  public static float mEffectTimeScale = 0.2f;
  public static float mDeleteTimeScale = 0.6f;
  /// <summary>
  /// Holds the length of the run each cell belongs to, or 0 if the cell is not in a run.
  /// RemoveTriplets fills it, and the value fits in an sbyte because a run holds at most 9 cells.
  /// </summary>
  private sbyte[,] markedForTriplet = new sbyte[9, 9];

  /// <summary>
  /// Decremented here each time an element reaches its last move target, clamped at zero. Swap
  /// checks, settling and the end of the shuffle all wait for it to reach 0.
  /// </summary>
  public static int CurrentlyMovingElements = 0;
  /// <summary>
  /// Reset clears this counter. Nothing in this class reads or changes it otherwise.
  /// </summary>
  public static int CurrentlyCascadingElements = 0;

  // 战斗记录
  public static UInt64 BattleID = 0;
  /// <summary>
  /// The battle statics survive from one controller to the next. Start, BattleWin, BattleLose and
  /// ConsumeBattle read and write them across a battle.
  /// </summary>
  public static int SceneID = 0;
  public static int BattleScore = 0;
  public static int BattleStar = 0;
  public static bool BattleResult = false;
  public static int BattleStep = 0;
  public static bool isFirstWin = false;
  /// <summary>
  /// Holds the number of starts and losses on the same scene. It is cleared when a different scene
  /// starts and when a battle is won.
  /// </summary>
  public static int loseCnt = 0;
  public static int lastSceneid = 0;

  public static bool isLevelUp = false;
  public static bool isShowWorldUnlock = false;

  /// <summary>
  /// The reward text passed to BattleWin, kept for BattleWinLateCall one second later.
  /// </summary>
  private string mRewards = string.Empty;

  // effect元素消除
  private int mEffectSN = 1;
  /// <summary>
  /// Holds a serial number per cell. EffectAddElement writes the current mEffectSN, or -1 for a
  /// cell that cannot be hit. EffectActive reads only the marks that match its serial number and
  /// then bumps it, so older marks go stale without the array ever being cleared.
  /// </summary>
  private int[,] markedForEffectRemoval = new int[9, 9];

  /// <summary>
  /// Middle-layer grid indexed [x, y]. Reset replaces this array and the two below with new empty
  /// ones.
  /// </summary>
  private static Element[,] mElements;
  private static ElementBottom[,] mElementsBottom;
  private static ElementTop[,] mElementsTop;
  /// <summary>
  /// Elements handed back through AddElementCache. CreateElement reuses the newest one that is not
  /// moving before it instantiates a new prefab.
  /// </summary>
  private List<Element> mElementsCache = new List<Element>();
  private List<Element> mElementMoveList = new List<Element>();
  /// <summary>
  /// Elements that move outside the grid: temporary script elements and elements lifted out by
  /// MoveElement. UpdateTmpMovement puts each one into the grid when it lands.
  /// </summary>
  private List<Element> mTempElements = new List<Element>();
  /// <summary>
  /// Roles queued by PreCreateElement for the next drops. DropElement uses them before it falls
  /// back to the random drop lists.
  /// </summary>
  private List<DropRole> mDropRoleCache = new List<DropRole>();
  /// <summary>
  /// Schedule adds new items to mAddSchedules. Update moves them into mSchedules at the start of
  /// the next frame, so a callback that schedules another never changes the list being walked.
  /// </summary>
  private List<ScheduleItem> mSchedules = new List<ScheduleItem>();
  private List<ScheduleItem> mAddSchedules = new List<ScheduleItem>();
  /// <summary>
  /// A pool of floating score labels. SetScore reuses an invalid item before it creates a new one.
  /// </summary>
  private List<ScoreItem> mScoreItems = new List<ScoreItem>();
  public GameObject _GameRoot;
  /// <summary>
  /// When this is not null, ValidTouchPosition accepts only the listed cells. Awake sets it to
  /// null.
  /// </summary>
  public Vector2[] _holeGrids;
  private theSwap mSwapping;
  /// <summary>
  /// Set when a player swap starts. Update clears it after the swap has been checked, and
  /// UpdateState's SWAPPING case waits for that before it finishes.
  /// </summary>
  private bool mValidateSwap;

  /// <summary>
  /// Each created middle or top element takes the next value, starting at 1. A followid of 0
  /// therefore means an effect follows no element.
  /// </summary>
  public int mGuidSeed = 1;
  public int mScheduleSeed = 1;

  /// <summary>
  /// Filled in pairs by TripletMovesLeft, where each two consecutive entries form a swap that makes
  /// a match. ShowRandomHint picks one pair.
  /// </summary>
  List<Element> hintElements = new List<Element>();
  private float hintTimer;
  /// <summary>
  /// The seconds of quiet IDLE time before a hint plays. Reset sets it to 5.
  /// </summary>
  private float hintDelay;

  /// <summary>
  /// Cell under the last valid press, or -1. ValidTouchPosition writes both on every call.
  /// </summary>
  protected int mouseClickX;
  protected int mouseClickY;
  /// <summary>
  /// Set by Update after two quiet PLAYING frames. It ends the PLAYING state in UpdateState, then
  /// makes the IDLE branch call onRound once.
  /// </summary>
  private bool mNewRound = false;
  public bool mTimerEnabled = false;

  // define the board
  public Transform TheTopBoard;
  public Transform TheBoard;
  public Transform TheBottomBoard;
  public Transform mapGround;
  public Transform mapForground;
  public Transform TheEffectBorad;
  /// <summary>
  /// Cell size in board pixels. GetPos, touch mapping, drop offsets, blocking distances and the
  /// clip mask all scale with it.
  /// </summary>
  public static int gridSize = 78;
  /// <summary>
  /// Counts frames. Elements are stamped with it when they stop or swap, and RemoveTriplets uses it
  /// to pick the newest element of a run.
  /// </summary>
  public static int mFrameSN = 0;
  public Camera uiCamera;

  /// <summary>
  /// Part of the two-frame settle check in Update. Any element that finishes a PLAYING move clears
  /// it again.
  /// </summary>
  private bool mTranslateToSwapping;
  /// <summary>
  /// Holds the four neighbour offsets that Awake fills: (-1,0), (1,0), (0,1) and (0,-1).
  /// </summary>
  public static DIROFFSET[] mDirOffset = new DIROFFSET[4];

  public UIAtlas gridAtlas;
  public GameObject stopButton;
  public GameObject mapCurtain;
  public GameObject mapGrid;
  public GameObject mapEmptyGrid;
  public GameObject gamePane;
  public GameObject rolePrefab;
  public GameObject roleBottomPrefab;
  public GameObject roleTopPrefab;
  public GameObject scorePrefab;
  public GameObject effectPrefab;
  public GameObject selectAnimationPrefab;
  private GameObject selectAnimation;

  /// <summary>
  /// Each entry is a pair of cell IDs. Falls, side falls, spawns, swaps and move searches may not
  /// cross between the two cells, in either order.
  /// </summary>
  private List<Vector2> mCurtains = new List<Vector2>();
  /// <summary>
  /// Each entry is (to, from) as cell IDs. An element at from moves to to.
  /// </summary>
  private List<Vector2> mPortals = new List<Vector2>();
  public Animator RootAnimator;

  /// <summary>
  /// True only while onCreateTriplet runs. CreateElement copies it into element.protect, and
  /// EffectAddElement skips protected elements.
  /// </summary>
  private bool mProtectFlag;
  /// <summary>
  /// Indexed [row, col], the reverse of the element grids. A cell (x, y) is therefore read as
  /// mMapLayout[y, x].
  /// </summary>
  private CMapInfo[,] mMapLayout;
  /// <summary>
  /// Indexed [x, y] and set on both ends of every portal. It lets the portal lookups skip the list
  /// search for ordinary cells.
  /// </summary>
  private bool[,] mPortalFlag;

  public static int mTripletSN = 0;
  /// <summary>
  /// Indexed directly by type number. Slot 0 is registered in Start so that type 0 resolves.
  /// </summary>
  public static TripletType[] mTripletTypes = new TripletType[100];
  /// <summary>
  /// When false, CheckVerticalFalling spawns nothing and reports falling, which keeps the board
  /// busy.
  /// </summary>
  public bool mDropEnabled = true;
  public bool mMoveEnabled = true;
  /// <summary>
  /// The running total written by the last RebuildTripletList call. RandTripletType uses the last
  /// list entry's total for each column instead.
  /// </summary>
  private static int mTripletTypeSeed = 0;
  /// <summary>
  /// One list per column of the types that have a nonzero weight there, each with its running total
  /// in randnum[x].
  /// </summary>
  private static List<TripletType>[] mTripletTypeRandList = new List<TripletType>[9];

  /********************************************************
    对效果物品支持
    1. 物品效果 2. 交换效果
  *********************************************************/
  public UseItemInfo m_useItem;

  public static int _moveSeq = 0;
  /// <summary>
  /// One layout cell. valid marks a playable cell and available keeps the raw value: 2 allows
  /// spawning, and 3 adds a drop container under the cell. role is 1-based, with 0 meaning a random
  /// role, and top and bottom are layer type numbers, with 0 meaning none.
  /// </summary>
  class CMapInfo
  {
    public bool valid = false;
    public int available;
    public int type;
    public int role;
    public int layer;
    public int top;
    public int topparam;
    public int bottom;
    public int bottomparam;
  };

  // aux data
  private static int uid = 1;
  public static GameController instObj = null;
  public static bool isFirstBattle = false;

  /// <summary>
  /// Filled by name from the Lua state in Awake and called from the board code without null checks.
  /// </summary>
  public static LuaFunction onEffectTrigger;
  public static LuaFunction onCreateTriplet;
  public static LuaFunction onCascade;
  public static LuaFunction onTopCascade;
  public static LuaFunction onBottomCascade;
  public static LuaFunction onRound;
  public static LuaFunction onTimer;
  public static LuaFunction onSwap;
  public static LuaFunction onStep;
  public static LuaFunction onRoleChange;
  public static LuaFunction onUseItem;
  public static LuaFunction onGameReady;
  public static LuaFunction getScoreRange;
  public static LuaFunction onCreateElement;
  public static LuaFunction onCreateTopElement;
  public static LuaFunction onCreateBottomElement;

  // target animation
  public GameObject _goalMove;   // 飞向目标效果
  public Animator CatAnimator;
  public UIAtlas CascadeAtlas;
  public Animator MainRole;
  public Animator BossRole;

  /// <summary>
  /// Reset in every LateUpdate. Each goal animation started in the same frame adds 0.1 s to its
  /// flight time, so the icons arrive one after another.
  /// </summary>
  private int mGoalCount = 0;

  // sprite animation
  public bool mHasSpriteAnimation = false;
  /// <summary>
  /// Loaded on first use by AddScoreFlyPoint and unloaded in OnDestroy.
  /// </summary>
  private GameObject mPointEffect = null;             // 消除得分预制
  private List<SpriteAnimationItem> mSpriteAnimations = new List<SpriteAnimationItem>(); // 动画列表
  private List<GoalAnimationItem> mGoalAnimations = new List<GoalAnimationItem>();       // 飞向目标动画列表
  private List<PointAnimationItem> mPointAnimations = new List<PointAnimationItem>();    // 飞向积分动画列表

  /// <summary>
  /// The total score that has finished flying to the cat. It is passed to getScoreRange to move the
  /// progress bar.
  /// </summary>
  private int mFlyScore = 0; // 已飞行的分数

  /// <summary>
  /// Gives each new effect instance its id. A pooled instance keeps the id it was first given.
  /// </summary>
  private int mAniIDSeed = 1; // 动画ID
  /// <summary>
  /// True while any effect instance may be active. UpdateEffectAnimation clears it once all have
  /// finished, and UpdateState keeps the frame rate raised while it is set.
  /// </summary>
  private bool mHasEffectAnimation = false;
  private List<U3DAnimationItem> mU3DAnimations = new List<U3DAnimationItem>();
  /// <summary>
  /// A per-frame copy of mU3DAnimations that UpdateEffectAnimation walks, so callbacks can add or
  /// remove effects.
  /// </summary>
  private List<U3DAnimationItem> mU3DAnimationsAdd = new List<U3DAnimationItem>();
  /// <summary>
  /// Maps an effect id to its prefab path and auto-freeze flag. EffectPreload fills it, and
  /// OnDestroy unloads the prefabs but keeps these entries.
  /// </summary>
  private static Dictionary<int, EffectResource> mEffectResources = new Dictionary<int, EffectResource>();
  private static Dictionary<int, GameObject> mPreloadEffects = new Dictionary<int, GameObject>();//加载的effect表

  // input
  private TouchSource mSingleTouch;
  private struct TouchSource
  {
    public int mouseAX;
    public int mouseAY;
    public Vector3 position;
  }

  /// <summary>
  /// Touch presses keyed by fingerId. Every valid new press clears the others, so at most one press
  /// is kept.
  /// </summary>
  private Dictionary<int, TouchSource> mTouchs = new Dictionary<int, TouchSource>();
  private Vector3 touchPosition;

  // 冰淇淋容器
  private Animator[] mIceContainer = new Animator[9];

  // 下落控制
  private float[,] _movePos = new float[9, 9];
  /// <summary>
  /// Marks cells where a blocked mover currently sits in this frame. Other movers that target that
  /// cell wait.
  /// </summary>
  private bool[,] _moveBlock = new bool[9, 9];
  public int moveSpeed = 600;
  public int _topMoveSpeed = 100;

  ///////////////////////////////////////////////////////////////////////////////
  // 坐标与地图设置
  ///////////////////////////////////////////////////////////////////////////////
  public bool IDToGrid(int id, ref int x, ref int y)
  {
    // Example: id 23 gives x = 5, y = 2. x and y are written even when the method returns false
    // for a hole or an off-board cell.
    x = id % 9;
    y = id / 9;
    if (IsInvalid(x, y))
    {
      return false;
    }
    return true;
  }

  /// <summary>
  /// The inverse of IDToGrid: (5, 2) gives 23.
  /// </summary>
  public int GridToID(int x, int y)
  {
    return x + y * 9;
  }

  /// <summary>
  /// Cascade types are bit masks, and two cells match when they share a bit: 3 and 1 match, 2 and 1
  /// do not. The -1 guard is needed because -1 shares bits with every mask.
  /// </summary>
  public bool CheckCascadeType(int type1, int type2)
  {
    if (type1 == -1 || type2 == -1)
    {
      return false;
    }
    return (type1 & type2) != 0;
  }

  public void CascadeByScript(int sx, int sy, int effectid)
  {
    // Cascade returns false when the top layer absorbs the hit. In that case the neighbours are
    // not hit either.
    if (Cascade(sx, sy, CascadeBy.E_EFFECTTRIPLET, effectid))
    {
      for (int i = 0; i < 4; i++)
      {
        int tx = sx + mDirOffset[i].x;
        int ty = sy + mDirOffset[i].y;
        if (IsInvalid(tx, ty))
        {
          continue;
        }

        Element elem = mElements[tx, ty];
        if (elem == null || elem.mDead || elem.moving || !elem.CanCascadeBy(CascadeBy.E_NEARBYTRIPLET))
        {
          continue;
        }

        Cascade(tx, ty, CascadeBy.E_NEARBYTRIPLET, 1);
      }
    }

    // Queues PLAYING so that deaths, falls and new runs from the hit are worked through.
    PushState(BState.PLAYING);
  }

  public void CascadeBottom(int x, int y, int effectid)
  {
    if (IsInvalid(x, y))
    {
      return;
    }

    ElementBottom theBottomElement = mElementsBottom[x, y];
    if (theBottomElement != null && !theBottomElement.mDead)
    {
      // Hits only the bottom layer and leaves the middle and top layers untouched.
      theBottomElement.Cascade(CascadeBy.E_EFFECTTRIPLET, effectid);
    }

    PushState(BState.PLAYING);
  }

  public bool Cascade(int x, int y, int bytype, int param)
  {
    if (IsInvalid(x, y))
    {
      return false;
    }

    // A hit lands on the top layer if it has a live element, then on the middle element, and on
    // the bottom layer only when the middle element died and its role has a nonzero cascade type.
    // The return value is true only when the middle element took the hit.
    Element theElement = mElements[x, y];
    if (theElement == null)
    {
      return false;
    }

    // Kept so that a change in mobility caused by the hit can be reported through E_MOVE
    // afterwards.
    bool canMoveBefore = theElement.canmove;

    // 顶层优先消除
    ElementTop theTopElement = mElementsTop[x, y];
    if (theTopElement != null && !theTopElement.mDead)
    {
      theTopElement.Cascade(bytype, param);
      if (theTopElement.mDead)
      {
        // Child 0 of the element's root is the layer background that CreateTopElement shows. It is
        // hidden once the top element dies.
        Transform layerBg = theElement.transform.parent.GetChild(0);
        layerBg.gameObject.SetActive(false);
      }
      // The middle element is protected by the top layer in this call, even when the top element
      // died from this hit.
      return false;
    }

    theElement.Cascade(bytype, param);
    if (theElement.mDead && theElement.mTripletRole.cascadetype != 0)
    {
      ElementBottom theBottomElement = mElementsBottom[x, y];
      if (theBottomElement != null && !theBottomElement.mDead)
      {
        theBottomElement.Cascade(bytype, param);
      }
    }

    // Lets the role react when a hit frees or locks the element, for example when a layer is
    // removed.
    if (canMoveBefore != theElement.canmove)
    {
      theElement.mTripletRole.OnEvent(x, y, UserEvent.E_MOVE, theElement.canmove ? 1 : 0);
    }

    return true;
  }

  public Element GetElement(int x, int y)
  {
    if (IsInvalid(x, y))
    {
      return null;
    }
    return mElements[x, y];
  }

  public ElementTop GetElementTop(int x, int y)
  {
    if (IsInvalid(x, y))
    {
      return null;
    }
    return mElementsTop[x, y];
  }

  public ElementBottom GetElementBottom(int x, int y)
  {
    if (IsInvalid(x, y))
    {
      return null;
    }
    return mElementsBottom[x, y];
  }

  /// <summary>
  /// Creates the type on first use with the next type serial number, then appends a role and
  /// returns its index within the type. An empty default name becomes "layer", which CreateElement
  /// uses as the sprite prefix.
  /// </summary>
  public static int AddTripletRole(int type, string imageset, string def, int layer, int constraint, int cascadetype, int cascadecondition)
  {
    if (def == string.Empty)
    {
      def = "layer";
    }

    TripletType triType = mTripletTypes[type];
    if (triType == null)
    {
      mTripletTypes[type] = new TripletType();
      triType = mTripletTypes[type];
      mTripletSN += 1;
      triType.sn = mTripletSN;
    }
    triType.type = type;

    TripletRole role = new TripletRole();
    role.uid = uid;
    uid += 1;
    role.typesn = triType.sn;
    role.type = type;
    // role.role equals the role's index in the list. This is the value Lua receives in
    // onCreateElement.
    role.role = triType.roles.Count;
    role.atlasFile = imageset;
    role.defrole = def;
    role.layer = layer;
    role.constraint = constraint;
    role.cascadetype = cascadetype;
    role.cascadecondition = cascadecondition;
    triType.roles.Add(role);

    return triType.roles.Count - 1;
  }

  public static void SetRoleDeleteTime(int type, int roleidx, float time)
  {
    TripletType triType = GetTripletType(type);
    if (triType == null || roleidx >= triType.roles.Count)
    {
      return;
    }

    TripletRole role = triType.roles[roleidx];
    role.deleteTime = time;
  }

  public static void SetRoleEffectTime(int type, int roleidx, float time)
  {
    TripletType triType = GetTripletType(type);
    if (triType == null || roleidx >= triType.roles.Count)
    {
      return;
    }

    TripletRole role = triType.roles[roleidx];
    role.effectTime = time;
  }

  public static void SetEffectTimeScale(float delay)
  {
    mEffectTimeScale = delay;
  }

  public static void SetDeleteTimeScale(float delay)
  {
    mDeleteTimeScale = delay;
  }

  /// <summary>
  /// Ignored until Start has allocated the layout. If the type is not registered, the new entry
  /// keeps its defaults and the cell reads as invalid.
  /// </summary>
  public void SetMapData(int row, int col, int valid, int type, int typeparam, int top, int topparam, int bottom, int bottomparam)
  {
    if (mMapLayout == null)
    {
      return;
    }

    if (mMapLayout[row, col] == null)
    {
      mMapLayout[row, col] = new CMapInfo();
    }

    TripletType triType = GetTripletType(type);
    if (triType == null)
    {
      return;
    }

    CMapInfo mapinfo = mMapLayout[row, col];
    mapinfo.valid = valid != 0;
    mapinfo.available = valid;
    mapinfo.type = type;
    // For a single-role type, typeparam is the layer count and the role is fixed at 1. For other
    // types, typeparam is the 1-based role and 0 picks a random role in RecreateElements.
    if (triType.roles.Count == 1)
    {
      mapinfo.role = 1;
      mapinfo.layer = typeparam;
    }
    else
    {
      mapinfo.role = typeparam;
      mapinfo.layer = 1;
    }
    mapinfo.top = top;
    mapinfo.topparam = topparam;
    mapinfo.bottom = bottom;
    mapinfo.bottomparam = bottomparam;
  }

  /// <summary>
  /// from and to are cell IDs. The marker is drawn only on a valid from cell, but the pair is
  /// stored either way and blocks movement.
  /// </summary>
  public void AddCurtain(int from, int to)
  {
    int fromX = from % 9;
    int fromY = from / 9;
    int toX = to % 9;

    if (!IsInvalid(fromX, fromY))
    {
      GameObject go = Instantiate(mapCurtain) as GameObject;
      go.transform.parent = mapForground;
      go.transform.localPosition = GetPos(fromX, fromY);
      go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
      // Child 0 is shown when the two cells are in different columns and child 1 when they share a
      // column. For example, from 10 to 11 picks child 0, and from 10 to 19 picks child 1.
      if (toX != fromX)
      {
        go.transform.GetChild(0).gameObject.SetActive(true);
      }
      else
      {
        go.transform.GetChild(1).gameObject.SetActive(true);
      }
    }

    mCurtains.Add(new Vector2(from, to));
  }

  /// <summary>
  /// A linear scan that checks the stored pair in both orders. The float components compare exactly
  /// with the whole-number IDs.
  /// </summary>
  public bool HasCurtain(int x1, int y1, int x2, int y2)
  {
    int id1 = GridToID(x1, y1);
    int id2 = GridToID(x2, y2);
    foreach (Vector2 curtain in mCurtains)
    {
      if ((curtain.x == id1 && curtain.y == id2) || (curtain.y == id1 && curtain.x == id2))
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Note the argument order: to comes first. Both cells must be valid, or nothing is recorded.
  /// </summary>
  public void AddPortal(int to, int from)
  {
    int toX = 0, toY = 0;
    if (!IDToGrid(to, ref toX, ref toY))
    {
      return;
    }

    int fromX = 0, fromY = 0;
    if (!IDToGrid(from, ref fromX, ref fromY))
    {
      return;
    }

    mPortalFlag[toX, toY] = true;
    mPortalFlag[fromX, fromY] = true;

    GameObject go = Instantiate(mapCurtain) as GameObject;
    go.transform.parent = mapForground;
    go.transform.localPosition = GetPos(toX, toY);
    go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    // The exit cell shows child 2 of the marker prefab and the entry cell shows child 3.
    go.transform.GetChild(2).gameObject.SetActive(true);

    go = Instantiate(mapCurtain) as GameObject;
    go.transform.parent = mapForground;
    go.transform.localPosition = GetPos(fromX, fromY);
    go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    go.transform.GetChild(3).gameObject.SetActive(true);

    mPortals.Add(new Vector2(to, from));
  }

  /// <summary>
  /// True for a portal exit that the portal is feeding, meaning its source is empty or holds a
  /// movable element. Spawning, vertical shifting and side falls leave such a cell alone. The
  /// method returns false when no portal ends here or when the source element cannot move.
  /// </summary>
  public bool IsFromPortal(int x, int y)
  {
    if (IsInvalid(x, y))
    {
      return false;
    }

    if (!mPortalFlag[x, y])
    {
      return false;
    }

    int id = GridToID(x, y);
    foreach (Vector2 portal in mPortals)
    {
      if (portal.x == id)
      {
        int sourceX = 0, sourceY = 0;
        IDToGrid((int)portal.y, ref sourceX, ref sourceY);
        if (IsInvalid(sourceX, sourceY))
        {
          return false;
        }

        if (!HasElement(sourceX, sourceY))
        {
          return true;
        }

        return ElemCanMove(sourceX, sourceY);
      }
    }
    return false;
  }

  /// <summary>
  /// Returns whether (x, y) is the entry of a portal. The found exit cell is discarded.
  /// </summary>
  public bool GetPortalTo(int x, int y)
  {
    if (!mPortalFlag[x, y])
    {
      return false;
    }

    int tx = 0, ty = 0;
    return GetPortalTo(x, y, ref tx, ref ty);
  }

  /// <summary>
  /// Matches the entry side, portal.y, and writes the exit cell into outx and outy only when a
  /// match is found.
  /// </summary>
  public bool GetPortalTo(int x, int y, ref int outx, ref int outy)
  {
    if (!mPortalFlag[x, y])
    {
      return false;
    }

    int id = GridToID(x, y);
    foreach (Vector2 portal in mPortals)
    {
      if (portal.y == id)
      {
        IDToGrid((int)portal.x, ref outx, ref outy);
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Needs Start to have allocated the layout and SetMapData to have filled it. CreateMap draws the
  /// grid and the clip mask from the layout, Reset builds the elements, and only then is the board
  /// centred.
  /// </summary>
  public void LoadMap(int sceneID)
  {
    if (mMapLayout == null)
    {
      return;
    }

    SceneID = sceneID;
    CreateMap();
    Reset();
    CenterMapWidth();
    CenterMapHeight();
  }

  public static void SetTypeRate(int type, int x, float rate)
  {
    TripletType triType = GetTripletType(type);
    if (triType == null)
    {
      return;
    }

    // x is a column index. The column's weighted list is rebuilt at once, so the new rate applies
    // to the next drop.
    triType.droprate[x] = rate;
    RebuildTripletList(x);
  }

  public static void SetRoleRate(int type, int role, int x, float rate)
  {
    TripletType triType = GetTripletType(type);
    if (triType == null)
    {
      return;
    }

    if (role >= triType.roles.Count)
    {
      return;
    }

    // Unlike SetTypeRate, this does not rebuild any list.
    triType.roles[role].droprate[x] = rate;
  }

  public static int GetCascadeCount(int type, int role)
  {
    TripletType triType = GetTripletType(type);
    if (triType == null)
    {
      return 0;
    }

    if (role >= triType.roles.Count)
    {
      return 0;
    }

    return triType.roles[role].cascadeCount;
  }

  /// <summary>
  /// DropElement takes the first queued entry for the column it fills. If none matches, it takes
  /// the oldest entry for any column.
  /// </summary>
  public void PreCreateElement(int x, int type, int role, int layer)
  {
    DropRole dropRole = new DropRole();
    dropRole.x = x;
    dropRole.type = type;
    dropRole.role = role;
    dropRole.layer = layer;
    mDropRoleCache.Add(dropRole);
  }

  public static void AddMonitorType(int type, int role, int eventmask)
  {
    TripletType triType = GetTripletType(type);
    if (triType == null)
    {
      return;
    }

    if (role >= triType.roles.Count)
    {
      return;
    }

    triType.roles[role].eventmask = eventmask;
  }

  /// <summary>
  /// Builds running totals in thousandths. For example, type 1 at rate 0.5 and type 2 at 0.25 give
  /// randnum values of 500 and 750. Type 0 and types with a zero rate in this column are left out.
  /// </summary>
  public static void RebuildTripletList(int x)
  {
    mTripletTypeRandList[x].Clear();
    mTripletTypeSeed = 0;
    foreach (TripletType triType in mTripletTypes)
    {
      if (triType != null && triType.droprate[x] != 0f && triType.type != 0)
      {
        // The rate is truncated. A rate below 0.001 adds 0, so that type repeats the previous
        // total and can never be drawn.
        int rate = (int)(triType.droprate[x] * 1000f);
        mTripletTypeSeed += rate;
        triType.randnum[x] = mTripletTypeSeed;
        mTripletTypeRandList[x].Add(triType);
      }
    }
  }

  /// <summary>
  /// Returns -1 when the column has no weighted types, and DropElement then creates nothing. With
  /// the totals 500 and 750, a draw of 0 to 499 gives type 1 and 500 to 749 gives type 2.
  /// </summary>
  public int RandTripletType(int x)
  {
    List<TripletType> randList = mTripletTypeRandList[x];
    if (randList.Count == 0)
    {
      return -1;
    }

    if (randList.Count == 1)
    {
      return randList[0].type;
    }

    // The integer Range excludes its upper bound. The draw therefore always lands below this
    // column's last running total, and every listed type can be returned.
    int rand = UnityEngine.Random.Range(0, randList[randList.Count - 1].randnum[x]);
    for (int i = 0; i < randList.Count; i++)
    {
      TripletType triType = randList[i];
      if (rand < triType.randnum[x])
      {
        return triType.type;
      }
    }
    return -1;
  }

  public void AddLayerCount(int x, int y, int addcount)
  {
    if (IsEmpty(x, y))
    {
      return;
    }

    // Counts of zero or less are ignored, so layers are only ever added here.
    if (addcount > 0)
    {
      mElements[x, y].AddLayerCount(addcount);
    }
  }

  public int GetLayerCount(int id)
  {
    int x = 0, y = 0;
    if (!IDToGrid(id, ref x, ref y))
    {
      return 0;
    }

    if (IsEmpty(x, y))
    {
      return 0;
    }

    return mElements[x, y].GetLayerCount();
  }

  public void AddEffect(int x, int y, int effectid)
  {
    if (IsEmpty(x, y))
    {
      return;
    }

    // An effect id is attached to the element, and -1 means none. TriggerEffect hands it to Lua,
    // and SelectAt skips the emote while one is set.
    mElements[x, y].effect = effectid;
  }

  public void TriggerEffect(int x, int y)
  {
    if (IsEmpty(x, y))
    {
      return;
    }

    if (mElements[x, y].effect == -1)
    {
      return;
    }

    // The effect is cleared only after the Lua call returns.
    onEffectTrigger.Call(x, y, mElements[x, y].effect);
    mElements[x, y].effect = -1;
  }

  public void DelEffect(int x, int y)
  {
    if (IsEmpty(x, y))
    {
      return;
    }

    mElements[x, y].effect = -1;
  }

  /// <summary>
  /// Marks a cell for the next EffectActive call. Cells that cannot be hit because they are not
  /// cascadable by effects, or are dead, moving or protected, get -1 instead of the serial number.
  /// </summary>
  public void EffectAddElement(int x, int y)
  {
    if (IsEmpty(x, y))
    {
      return;
    }

    Element elem = mElements[x, y];
    if (!elem.CanCascadeBy(CascadeBy.E_EFFECTTRIPLET))
    {
      markedForEffectRemoval[x, y] = -1;
      return;
    }

    if (elem.mDead)
    {
      markedForEffectRemoval[x, y] = -1;
      return;
    }

    if (elem.moving)
    {
      markedForEffectRemoval[x, y] = -1;
      return;
    }

    if (elem.protect)
    {
      markedForEffectRemoval[x, y] = -1;
      return;
    }

    markedForEffectRemoval[x, y] = mEffectSN;
  }

  /// <summary>
  /// The first pass hits every marked cell. The second pass hits unmarked neighbours that accept
  /// nearby-effect hits and touch a marked cell whose type number is at most 10. Each cell is
  /// visited once per pass, so a neighbour is hit at most once however many marked cells touch it.
  /// </summary>
  public void EffectActive(int effectid)
  {
    int sn = mEffectSN;
    // Bumped now, so marks added during the cascades below fall into the next group.
    mEffectSN += 1;

    for (int y = 0; y < 9; y++)
    {
      for (int x = 0; x < 9; x++)
      {
        if (markedForEffectRemoval[x, y] == sn)
        {
          Element elem = mElements[x, y];
          // When the hit is absorbed by the top layer, the effect is dropped and the element's
          // animation stopped instead.
          if (elem != null && !Cascade(x, y, CascadeBy.E_EFFECTTRIPLET, effectid))
          {
            elem.effect = -1;
            elem.StopAnimation(true);
          }
        }
      }
    }

    for (int y = 0; y < 9; y++)
    {
      for (int x = 0; x < 9; x++)
      {
        if (markedForEffectRemoval[x, y] == sn)
        {
          continue;
        }

        Element elem = mElements[x, y];
        if (elem == null || elem.mDead || !elem.CanCascadeBy(CascadeBy.E_NEARBYEFFECTTRIPLET))
        {
          continue;
        }

        bool found = false;
        for (int i = 0; i < 4; i++)
        {
          int tx = x + mDirOffset[i].x;
          int ty = y + mDirOffset[i].y;
          if (IsInvalid(tx, ty))
          {
            continue;
          }

          if (markedForEffectRemoval[tx, ty] == sn)
          {
            Element nearby = mElements[tx, ty];
            if (nearby.mTripletRole.type <= 10)
            {
              found = true;
              break;
            }
          }
        }

        if (!found)
        {
          continue;
        }

        Cascade(x, y, CascadeBy.E_NEARBYEFFECTTRIPLET, effectid);
      }
    }

    PushState(BState.PLAYING);
  }

  ///////////////////////////////////////////////////////////////////////////////
  // execution
  ///////////////////////////////////////////////////////////////////////////////
  void Awake()
  {
    // Sets the grid offsets, fetches every Lua callback by name and picks one of two battle tracks
    // at random. Awake runs before Start, so the callbacks exist before onGameStart runs.
    UIEventListener.targetFrameRate = -1;

    mDirOffset[0] = new DIROFFSET(-1, 0);
    mDirOffset[1] = new DIROFFSET(1, 0);
    mDirOffset[2] = new DIROFFSET(0, 1);
    mDirOffset[3] = new DIROFFSET(0, -1);

    LuaState lua = GameStart.lual;
    onEffectTrigger = lua.GetFunction("onEffectTrigger");
    onCreateTriplet = lua.GetFunction("onCreateTriplet");
    onCascade = lua.GetFunction("onCascade");
    onTopCascade = lua.GetFunction("onTopCascade");
    onBottomCascade = lua.GetFunction("onBottomCascade");
    onRound = lua.GetFunction("onRound");
    onTimer = lua.GetFunction("onTimer");
    onSwap = lua.GetFunction("onSwap");
    onStep = lua.GetFunction("onStep");
    onRoleChange = lua.GetFunction("onRoleChange");
    onUseItem = lua.GetFunction("onUseItem");
    onGameReady = lua.GetFunction("onGameReady");
    getScoreRange = lua.GetFunction("getScoreRange");
    onCreateElement = lua.GetFunction("onCreateElement");
    onCreateTopElement = lua.GetFunction("onCreateTopElement");
    onCreateBottomElement = lua.GetFunction("onCreateBottomElement");

    if (UnityEngine.Random.Range(0, 2) == 0)
    {
      MusicManager.instObj.PlayBackground("sound/music_battle1.ogg");
    }
    else
    {
      MusicManager.instObj.PlayBackground("sound/music_battle2.ogg");
    }

    _holeGrids = null;
  }

  // Use this for initialization
  void Start()
  {
    // Start requires Awake's callbacks. It sets up the layout, the per-column drop lists, the
    // cleared triplet types and type 0 before calling onGameStart, which SetMapData,
    // RebuildTripletList and AddTripletRole all need.
    stopButton.GetComponent<UIButton>().enabled = false;
    theBoardState = BState.INIT;

    instObj = this;
    // Because SetMapData and LoadMap return early while this is null, map data sent before Start
    // is lost.
    mMapLayout = new CMapInfo[boardSize, boardSize];
    mPortalFlag = new bool[boardSize, boardSize];

    mFrameSN = 0;
    mGuidSeed = 1;
    mScheduleSeed = 1;
    _moveSeq = 1;

    for (int i = 0; i < 9; i++)
    {
      mTripletTypeRandList[i] = new List<TripletType>();
    }

    foreach (TripletType type in mTripletTypes)
    {
      if (type != null)
      {
        type.Clear();
      }
    }
    // Registers type 0 with one empty role so that GetTripletType(0) finds a real type. It is
    // never added to the drop lists.
    AddTripletRole(0, string.Empty, string.Empty, 0, 0, 0, 0);

    selectAnimation = Instantiate(selectAnimationPrefab) as GameObject;
    selectAnimation.transform.parent = TheEffectBorad;
    selectAnimation.SetActive(false);
    
    LuaFunction gameStart = GameStart.lual.GetFunction("onGameStart");
    gameStart.Call();

    isFirstBattle = BattleManager.GetBattleByLevel(SceneID) == null;
    // Database work happens only when SqliteManager exists. The battle log is inserted and its id
    // kept in BattleID for ConsumeItem and ConsumeBattle.
    if (SqliteManager.Instance != null)
    {
      BattleLog log = new BattleLog();
      log.gameID = SceneID;
      log.createTime = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
      BattleID = SqliteManager.Instance.InsertBattleLogData(log);

      Battle battle = BattleManager.GetBattleByLevel(SceneID);
      int star = battle == null ? (ObscuredInt)0 : battle.star;

      int decMoney = 0;
      for (int i = 0; i < 3; i++)
      {
        if (StartBattleController.mSelectItem[i])
        {
          // The listed item and scene pairs are not charged on a scene that has no stars yet.
          if (star == 0 && ((i == 0 && SceneID == 9) || (i == 1 && (SceneID == 11 ||
              SceneID == 13)) || (i == 2 && SceneID == 23)))
          {
            continue;
          }

          ItemData itemData = ItemDataManager.getData(MainController.mUsedItem[i]);

          decMoney += itemData.price;
        }
      }
      
      // If the total is more than the player's money, nothing is deducted at all.
      if (decMoney <= UserModel.money)
      {
        SqliteManager.Instance.UpdateUserMoney(UserModel.money - decMoney, 19);
      }
      
      // Example: with energy 3, the 5 taken off would go below zero, so energy is set to 0.
      int newEnergy = (UserModel.energy - 5) < 0 ? 0 : UserModel.energy - 5;

      SqliteManager.Instance.UpdateUserEnergy(newEnergy, 7);
    }

    // 更新玩家失败次数
    if (SceneID != GameController.lastSceneid)
    {
      // A different scene restarts the count. The increment below then counts this start, so the
      // first try on a new scene leaves 1.
      GameController.loseCnt = 0;
    }
    ++GameController.loseCnt;
    GameController.lastSceneid = SceneID;
  }

  void OnDestroy()
  {
    // Releases the add-step item that HelpUsePanel used and deselects item slot 2.
    if (HelpUsePanel.isUseAddStep)
    {
      HelpUsePanel.isUseAddStep = false;
      StartBattleController.mSelectItem[2] = false;
    }

    // Disposes the Lua function behind every schedule, pending or active, before the lists are
    // cleared.
    foreach (ScheduleItem item in mSchedules)
    {
      if (item.cb != null)
      {
        item.cb.Dispose();
      }
    }
    mSchedules.Clear();

    foreach (ScheduleItem item in mAddSchedules)
    {
      if (item.cb != null)
      {
        item.cb.Dispose();
      }
    }
    mAddSchedules.Clear();

    foreach (TripletType type in mTripletTypes)
    {
      if (type != null)
      {
        type.Clear();
      }
    }

    // Unloads each preloaded effect prefab by its path. The mEffectResources entries stay for the
    // next battle.
    foreach (KeyValuePair<int, GameObject> kv in mPreloadEffects)
    {
      string res = mEffectResources[kv.Key].res;
      ResourceManager.inst.UnloadPrefab(res);
    }
    mPreloadEffects.Clear();

    mSpriteAnimations.Clear();
    mGoalAnimations.Clear();
    mPointAnimations.Clear();

    if (mPointEffect != null)
    {
      ResourceManager.inst.UnloadPrefab("effect/point");
      mPointEffect = null;
    }
  }

  public void StartGame()
  {
    // Queues PLAYING so that the opening board settles before input is taken.
    PushState(BState.PLAYING);
    isFirstWin = false;
  }

  private void SelectAt(int x, int y)
  {
    Element theElement = mElements[x, y];
    // Elements that carry an effect are not given the emote animation.
    if (theElement != null && theElement.effect == -1)
    {
      theElement.PlayAnimation("emote");
    }
    LuaGameScript.PlaySound("sound/Keyboard");

    Vector2 pos = GetPos(x, y);
    selectAnimation.SetActive(true);
    selectAnimation.transform.localPosition = new Vector3(pos.x, pos.y, 0.0f);
    selectAnimation.transform.localScale = Vector3.one;
  }

  public static Vector2 GetPos(int col, int row)
  {
    // Returns the cell's centre in board pixels. With gridSize 78, (0, 0) gives (39, 39) and (2,
    // 1) gives (195, 117).
    return new Vector2(col * gridSize + gridSize * 0.5f, row * gridSize + gridSize * 0.5f);
  }

  private bool IsEmpty(int col, int row)
  {
    // Unlike IsInvalid, this ignores the map layout and looks only at the bounds and the grid
    // slot.
    if (row < 0 || row >= 9)
    {
      return true;
    }
    if (col < 0 || col >= 9)
    {
      return true;
    }

    if (mElements[col, row] == null)
      return true;
    return false;
  }

  private bool ElemCanMove(int col, int row)
  {
    if (IsEmpty(col, row))
      return false;

    return mElements[col, row].canmove;
  }

  private bool ElemCanSwap(int col, int row)
  {
    if (IsEmpty(col, row))
      return false;

    if (!mElements[col, row].canmove)
      return false;

    // Blocks swapping when a live top element has the L_SWAP constraint.
    if (instObj.HasTopConstraint(col, row, Constraint.L_SWAP))
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Holes and off-board cells count as limiting. An empty cell below a hole is therefore treated
  /// like one below a fixed element, and the fall checks try to fill it from the side.
  /// </summary>
  private bool IsLimitMovable(int col, int row)
  {
    if (IsInvalid(col, row))
      return true;

    if (IsEmpty(col, row))
      return false;

    return mElements[col, row].limitmove;
  }

  /// <summary>
  /// Reads the element's own canswap flag. ValidTouchPosition and the swap checks use this, while
  /// TripletMovesLeft uses ElemCanSwap.
  /// </summary>
  private bool CanSwap(int x, int y)
  {
    if (IsInvalid(x, y))
      return false;

    Element theElement = mElements[x, y];
    if (theElement == null)
      return false;
    return theElement.canswap;
  }

  public bool CanTopCascadeBy(int x, int y, int type)
  {
    ElementTop theTopElement = mElementsTop[x, y];
    if (theTopElement == null)
      return false;

    if (theTopElement.mDead)
      return false;

    return theTopElement.mTripletRole.HasCascade(type);
  }

  public bool HasTopConstraint(int x, int y, int con)
  {
    ElementTop theTopElement = mElementsTop[x, y];
    if (theTopElement == null)
      return false;

    if (theTopElement.mDead)
      return false;

    return theTopElement.mTripletRole.HasConstraint(con);
  }

  /// <summary>
  /// Unlike the top check, this one does not skip dead bottom elements.
  /// </summary>
  public bool HasBottomConstraint(int x, int y, int con)
  {
    ElementBottom theBottomElement = mElementsBottom[x, y];
    if (theBottomElement == null)
      return false;

    return theBottomElement.mTripletRole.HasConstraint(con);
  }

  public bool IsInvalid(int col, int row)
  {
    if (row < 0 || row >= 9)
    {
      return true;
    }
    if (col < 0 || col >= 9)
    {
      return true;
    }

    // The layout is indexed [row, col]. Every in-range cell needs an entry here.
    return !mMapLayout[row, col].valid;
  }

  enum DIR
  {
    LEFT,TOP,RIGHT,BOTTOM,TOPLEFT,TOPRIGHT,BOTTOMLEFT,BOTTOMRIGHT
  }
  /// <summary>
  /// LEFT looks at col + 1 and RIGHT at col - 1, and TOP looks at row - 1. InitMapGrid depends on
  /// this mapping to pick which border pieces to show.
  /// </summary>
  private bool IsInvalid(int col, int row, DIR dir)
  {
    switch (dir)
    {
      case DIR.LEFT:   col++; break;
      case DIR.TOP:    row--; break;
      case DIR.RIGHT:  col--; break;
      case DIR.BOTTOM: row++; break;
      case DIR.TOPLEFT:     col++; row--; break;
      case DIR.TOPRIGHT:    row--; col--; break;
      case DIR.BOTTOMLEFT:  row++; col++; break;
      case DIR.BOTTOMRIGHT: row++; col--; break;
      default:
        break;
    }

    return IsInvalid(col, row);
  }

  ///////////////////////////////////////////////////////////////////////////////
  // 蛋糕内容物
  ///////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// create a element for initial create
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="type"></param>
  /// <param name="role"></param>
  /// <param name="layer"></param>
  public void CreateElementFromScript(int x, int y, int type, int role, int layer)
  {
    // With a fixed role, the element is created once. With role -1, the element is rebuilt until
    // CountMatch3 finds no run anywhere on the board.
    if (role != -1)
    {
      RemoveElementAt(x, y);
      mElements[x, y] = instObj.CreateElement(x, y, type, role, layer);

      if (mElements[x, y] != null)
      {
        // Lua receives the role index that was actually used.
        onCreateElement.Call(x, y, type, mElements[x, y].mTripletRole.role);
      }
    }
    else
    {
      // 不能掉落三章相同的
      do
      {
        RemoveElementAt(x, y);
        mElements[x, y] = instObj.CreateElement(x, y, type, -1, layer);
      }
      while (instObj.CountMatch3() != 0);

      if (mElements[x, y] != null)
      {
        onCreateElement.Call(x, y, type, mElements[x, y].mTripletRole.role);
      }
    }

    PushState(BState.PLAYING);
  }

  public void CreateTempElementFromScript(int x, int y, int type, int role, int layer)
  {
    // The element is not stored in the grid. It is drawn one depth step higher and kept in
    // mTempElements so that a later move can place it.
    Element theElement = instObj.CreateElement(x, y, type, role, layer);
    if (theElement != null)
    {
      UIWidget theWidget = theElement.GetComponent<UIWidget>();
      theWidget.depth = theWidget.depth + 1;
      mTempElements.Add(theElement);
    }

    PushState(BState.PLAYING);
  }

  /// <summary>
  /// create top element
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="type"></param>
  /// <param name="layer"></param>
  public void CreateTopElementFromScript(int x, int y, int type, int layer)
  {
    // Any existing top element in the cell is removed first.
    RemoveTopElementAt(x, y);
    mElementsTop[x, y] = instObj.CreateTopElement(x, y, type, layer);
    if (mElementsTop[x, y] != null)
    {
      onCreateTopElement.Call(x, y, type);
    }

    PushState(BState.PLAYING);
  }

  // 设置蛋糕元素的计数器
  public void SetElementCounter(int x, int y, int counter)
  {
    Element elem = GetElement(x, y);
    if (elem == null)
    {
      return;
    }

    // The counter is stored on the element for Lua. Nothing here acts on it.
    elem.counter = counter;
  }

  // 获取蛋糕元素的计数器
  public int GetElementCounter(int x, int y)
  {
    Element elem = GetElement(x, y);
    if (elem == null)
    {
      return 0;
    }

    return elem.counter;
  }

  //////////////////////////////
  /// <summary>
  /// has triplet element
  /// </summary>
  /// <param name="tx"></param>
  /// <param name="ty"></param>
  /// <param name="cascadeType"></param>
  /// <returns></returns>
  public bool HasTriplet(int tx, int ty, int cascadeType)
  {
    // Tests whether placing cascadeType at (tx, ty) leaves a run of three in row ty or column tx,
    // reading the other cells through GetCascadeType. A run elsewhere in the same row or column
    // also returns true. Example: if cells 3 and 4 of the row have type 1, putting 1 at x = 5
    // brings the count to 3 at x = 5.
    int count = 1;
    // remove lines
    for (int x = 1; x < 9; x++)
    {
      int type = -1;
      if (x == tx)
      {
        type = cascadeType;
      }
      else
      {
        type = GetCascadeType(x, ty);
      }

      int lastType = -1;
      if ((x - 1) == tx)
      {
        lastType = cascadeType;
      }
      else
      {
        lastType = GetCascadeType(x - 1, ty);
      }

      if (CheckCascadeType(type, lastType))
      {
        count++;
        // got a triple line, mark them for deletion
        if (count >= 3)
        {
          return true;
        }
      }
      else
      {
        count = 1;
      }
    } // for x

    // remove columns                  
    count = 1;
    for (int y = 1; y < 9; y++)
    {
      int type = -1;
      if (y == ty)
      {
        type = cascadeType;
      }
      else
      {
        type = GetCascadeType(tx, y);
      }

      int lastType = -1;
      if ((y - 1) == ty)
      {
        lastType = cascadeType;
      }
      else
      {
        lastType = GetCascadeType(tx, y - 1);
      }

      if (CheckCascadeType(type, lastType))
      {
        count++;
        // got a triple column, mark for deletion
        if (count >= 3)
        {
          return true;
        }
      }
      else
      {
        count = 1;
      }
    }

    return false;
  }

  /// <summary>
  /// create element
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="type"></param>
  /// <param name="roleidx"></param>
  /// <returns></returns>
  public Element CreateElement(int x, int y, int type, int roleidx, int layer)
  {
    // Picks the role at random when roleidx is -1 and the type has several roles. It reuses a
    // cached element if one is free, or else instantiates rolePrefab. The element is not written
    // into mElements; each caller does that.
    TripletType trtype = GetTripletType(type);
    int count = trtype.roles.Count;
    if (count == 0)
    {
      return null;
    }

    if (roleidx == -1 && count == 1)
    {
      roleidx = 0;
    }

    TripletRole trrole;
    if (roleidx == -1)
    {
      // The integer Range excludes count, so every role can be drawn.
      trrole = trtype.roles[UnityEngine.Random.Range(0, count)];
    }
    else
    {
      if (roleidx >= count)
      {
        Console.error("invalid role index:" + (roleidx + 1));
        return null;
      }
      trrole = trtype.roles[roleidx];
    }

    int cacheCount = mElementsCache.Count;
    Vector2 pos = GetPos(x, y);
    Element theElement = null;

    if (cacheCount > 0)
    {
      // Scans from the newest cache entry and skips elements that are still moving.
      for (int i = cacheCount - 1; i >= 0; i--)
      {
        if (!mElementsCache[i].moving)
        {
          theElement = mElementsCache[i];
          mElementsCache.RemoveAt(i);
          break;
        }
      }
    }

    if (theElement != null)
    {
      // A reused element may still be listed as temporary, so it is taken off that list.
      for (int k = 0, m = mTempElements.Count; k < m; k++)
      {
        if (mTempElements[k] == theElement)
        {
          mTempElements.RemoveAt(k);
          break;
        }
      }

      theElement.Clear();
      GameObject objRoleParent = theElement.transform.parent.gameObject;
      objRoleParent.SetActive(true);
      objRoleParent.transform.localPosition = new Vector3(pos.x, pos.y, 0);
      objRoleParent.transform.localScale = Vector3.one;

      TweenScale ts = objRoleParent.GetComponent<TweenScale>();
      if (ts != null)
      {
        ts.enabled = false;
      }

      // Hides children 0, 2 and 3 of the root, which are the layer background and fork pieces left
      // from the last use.
      Transform layerBg = objRoleParent.transform.GetChild(0);
      layerBg.gameObject.SetActive(false);
      Transform forkParent = objRoleParent.transform.GetChild(2);
      forkParent.gameObject.SetActive(false);
      Transform fork = objRoleParent.transform.GetChild(3);
      fork.gameObject.SetActive(false);
    }
    else
    {
      GameObject go = Instantiate(rolePrefab) as GameObject;
      go.transform.parent = TheBoard;
      go.transform.localPosition = new Vector3(pos.x, pos.y, 0);
      go.transform.localScale = Vector3.one;

      go = go.transform.GetChild(1).gameObject;
      theElement = go.GetComponent<Element>();
    }

    if (theElement == null)
    {
      return null;
    }

    ////////////////////////////
    theElement.mTripletRole = trrole;
    theElement.mLayer = layer;
    theElement.mGuid = mGuidSeed;
    mGuidSeed += 1;
    theElement.mx = x;
    theElement.my = y;
    // Elements created while onCreateTriplet runs are protected from effect marks.
    theElement.protect = this.mProtectFlag;

    UISprite sprite = theElement.gameObject.GetComponent<UISprite>();
    sprite.atlas = trrole.atlas;
    if (trrole.layer > 1)
    {
      // The sprite name is the role's default prefix followed by the layer count. For example,
      // "layer" with mLayer 2 gives "layer2". Single-layer roles always use suffix 1.
      sprite.spriteName = string.Format("{0}{1}", trrole.defrole, theElement.mLayer);
    }
    else
    {
      sprite.spriteName = string.Format("{0}1", trrole.defrole);
    }

    UISpriteAnimation ani = theElement.ani;
    if (sprite.atlas != null)
    {
      // When the atlas has no such sprite, the element is drawn by a sprite animation with the
      // prefix "def". If no "def" frames exist, the prefix is cleared, and the animation runs only
      // if it then has frames.
      if (sprite.atlas.GetSprite(sprite.spriteName) == null)
      {
        ani.namePrefix = "def";
        if (ani.frames == 0)
          ani.namePrefix = "";

        if (ani.frames > 0)
        {
          ani.enabled = true;
        }
        else
        {
          ani.enabled = false;
        }
      }
      else
      {
        ani.enabled = false;
      }
    }
    else
    {
      ani.enabled = false;
    }

    if (ani.enabled)
    {
      ani.framesPerSecond = 20;
    }

    UIWidget widget = theElement.gameObject.GetComponent<UIWidget>();
    // Depth comes from the role, so different kinds stack the same way each time they are reused.
    widget.depth = trrole.depth;
    widget.color = Color.white;
    widget.width = gridSize;
    widget.height = gridSize;

    return theElement;
  }

  /// <summary>
  /// replace element
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="type"></param>
  /// <param name="roleidx"></param>
  public void ChangeElement(int x, int y, int type, int roleidx)
  {
    // Does nothing during a swap. Otherwise it changes the role in place, keeping the element's
    // position and guid but resetting its layer to 1. Unlike CreateElement, it sets no animation
    // frame rate.
    if (theBoardState == BState.SWAPPING)
      return;

    Element theElement = GetElement(x, y);
    if (null == theElement)
      return;

    TripletType trtype = GetTripletType(type);
    int count = trtype.roles.Count;
    if (roleidx >= count)
      return;

    TripletRole trrole = trtype.roles[roleidx];
    theElement.mTripletRole = trrole;
    theElement.mLayer = 1;

    UISprite sprite = theElement.gameObject.GetComponent<UISprite>();
    sprite.atlas = trrole.atlas;
    if (trrole.layer > 1)
    {
      sprite.spriteName = string.Format("{0}{1}", trrole.defrole, theElement.mLayer);
    }
    else
    {
      sprite.spriteName = string.Format("{0}1", trrole.defrole);
    }

    UISpriteAnimation ani = theElement.gameObject.GetComponent<UISpriteAnimation>();
    if (sprite.atlas != null)
    {
      if (sprite.atlas.GetSprite(sprite.spriteName) == null)
      {
        ani.namePrefix = "def";
        if (ani.frames == 0)
        {
          ani.namePrefix = "";
        }

        if (ani.frames > 0)
        {
          ani.enabled = true;
        }
        else
        {
          ani.enabled = false;
        }
      }
      else
      {
        ani.enabled = false;
      }
    }
    else
    {
      ani.enabled = false;
    }

    UIWidget widget = theElement.gameObject.GetComponent<UIWidget>();
    widget.depth = trrole.depth;
    widget.color = Color.white;
    widget.width = gridSize;
    widget.height = gridSize;

    PushState(BState.PLAYING);
  }

  // 生成Top元素
  public ElementTop CreateTopElement(int x, int y, int type, int layer)
  {
    // Top elements always get a random role and are always instantiated new, never taken from the
    // cache.
    TripletType trtype = GetTripletType(type);
    int count = trtype.roles.Count;
    if (count == 0)
    {
      return null;
    }

    TripletRole trrole = trtype.roles[UnityEngine.Random.Range(0, count)];
    GameObject go = Instantiate(roleTopPrefab) as GameObject;
    go.transform.parent = TheTopBoard;
    Vector2 pos = GetPos(x, y);
    go.transform.localPosition = new Vector3(pos.x, pos.y, 0);
    go.transform.localScale = Vector3.one;

    go = go.transform.GetChild(0).gameObject;
    ElementTop theElement = go.GetComponent<ElementTop>();

    ////////////////////
    theElement.mTripletRole = trrole;
    theElement.mLayer = layer;
    theElement.mGuid = mGuidSeed;
    mGuidSeed += 1;
    theElement.mx = x;
    theElement.my = y;

    UISprite sprite = go.GetComponent<UISprite>();
    sprite.atlas = trrole.atlas;
    if (trrole.layer > 1)
    {
      sprite.spriteName = string.Format("{0}{1}", trrole.defrole, theElement.mLayer);
    }

    Element bottomElem = mElements[x, y];
    // When the top atlas has a "layer_bg" sprite and a middle element sits under it, that
    // element's child 0 shows the background at its depth. This is why RecreateElements creates
    // middle elements before top ones.
    if (sprite.atlas.GetSprite("layer_bg") != null && bottomElem != null)
    {
      UIWidget bottomWidget = bottomElem.GetComponent<UIWidget>();
      Transform bottomParent = bottomElem.transform.parent.GetChild(0);
      bottomParent.gameObject.SetActive(true);
      UISprite sprbottom = bottomParent.GetComponent<UISprite>();
      sprbottom.atlas = trrole.atlas;
      sprbottom.spriteName = "layer_bg";

      UIWidget widget = bottomParent.GetComponent<UIWidget>();
      widget.depth = bottomWidget.depth;
    }

    return theElement;
  }


  /// <summary>
  /// create bottom element
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <returns></returns>
  private ElementBottom CreateMapBottomElement(int x, int y)
  {
    // The layout is read as [y, x]. The first role of the bottom type is always used, and
    // bottomparam gives its layer.
    CMapInfo mapinfo = mMapLayout[y, x];
    if (mapinfo == null)
    {
      return null;
    }

    TripletType trtype = GetTripletType(mapinfo.bottom);
    int count = trtype.roles.Count;
    if (count == 0)
    {
      return null;
    }

    TripletRole trrole = trtype.roles[0];
    GameObject go = Instantiate(roleBottomPrefab) as GameObject;
    go.transform.parent = TheBottomBoard;
    Vector2 pos = GetPos(x, y);
    go.transform.localPosition = new Vector3(pos.x, pos.y, 0);
    go.transform.localScale = Vector3.one;

    ElementBottom theElement = go.GetComponent<ElementBottom>();
    theElement.mx = x;
    theElement.my = y;
    theElement.mTripletRole = trrole;
    theElement.mLayer = mapinfo.bottomparam;

    UISprite sprite = go.GetComponent<UISprite>();
    sprite.atlas = trrole.atlas;
    if (trrole.layer > 1)
    {
      sprite.spriteName = string.Format("{0}{1}", trrole.defrole, theElement.mLayer);
    }

    return theElement;
  }

  private Element DropElement(int x, int y, float offset)
  {
    // Takes a queued drop role if there is one, or else a random type for the column. The element
    // is stored in the grid with its root lifted to offset, and the caller then starts its Move.
    int t = -1;
    int r = -1;
    int layer = 1;
    if (mDropRoleCache.Count > 0)
    {
      bool findDropNode = false;
      foreach (DropRole element in mDropRoleCache)
      {
        if (element.x == x)
        {
          t = element.type;
          r = element.role;
          layer = element.layer;
          // The break right after Remove ends the enumeration, so the changed list is not walked
          // further.
          mDropRoleCache.Remove(element);
          findDropNode = true;
          break;
        }
      }

      if (!findDropNode)
      {
        DropRole element = mDropRoleCache[0];
        t = element.type;
        r = element.role;
        layer = element.layer;
        mDropRoleCache.RemoveAt(0);
      }
    }
    if (t == -1)
    {
      t = RandTripletType(x);
    }

    if (t == -1)
    {
      return null;
    }

    TripletType trtype = GetTripletType(t);
    // Single-role types keep r at -1, and CreateElement maps that to index 0.
    if (r == -1)
    {
      if (trtype.roles.Count > 1)
      {
        r = trtype.RandRole(x);
      }
    }

    Element elem = CreateElement(x, y, t, r, layer);
    if (elem == null)
    {
      return null;
    }
    mElements[x,y] = elem;
    Transform root = elem.transform.parent.transform;
    root.localPosition = new Vector3(root.localPosition.x, offset, root.localPosition.z);
    onCreateElement.Call(x, y, t, elem.mTripletRole.role);

    return elem;
  }

  #region 重新生成元素
  ///////////////////////////////////////////////////////////////////////////////
  // 蛋糕重新排列
  ///////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// recreate map elements according to mapinfo
  /// </summary>
  private void RecreateElements()
  {
    // Works in four phases: clear all layers; create fixed-role middle elements; create bottom and
    // top elements; then fill random-role cells, repeating the last phase until the board has no
    // run and at least one move exists.
    int col, row;

    // clear existing elements
    row = 0;
    for (; row < boardSize; ++row)
    {
      col = 0;
      for (; col < boardSize; ++col)
      {
        RemoveElementAt(col, row);
        RemoveTopElementAt(col, row);
        RemoveBottomElementAt(col, row);
      }
    }

    // create middle elements
    row = 0;
    for (; row < boardSize; ++row)
    {
      col = 0;
      for (; col < boardSize; ++col)
      {
        // An exception while creating one cell is swallowed, and the loop goes on to the next
        // cell.
        try
        {
          CMapInfo map = mMapLayout[row, col];
          if (!map.valid)
          {
            continue;
          }

          if (map.role != 0 && map.type != 0)
          {
            mElements[col, row] = CreateElement(col, row, map.type, map.role - 1, map.layer);
          }

          if (mElements[col, row] != null)
          {
            onCreateElement.Call(col, row, map.type, mElements[col, row].mTripletRole.role);
          }
        }
        catch (System.Exception)
        {
        }
      }
    }

    // create bottom/top elements
    row = 0;
    for (; row < boardSize; ++row)
    {
      col = 0;
      for (; col < boardSize; ++col)
      {
        CMapInfo map = mMapLayout[row, col];
        if (!map.valid)
        {
          continue;
        }

        if (map.bottom != 0)
        {
          mElementsBottom[col, row] = CreateMapBottomElement(col, row);
          if (mElementsBottom[col, row] != null)
          {
            onCreateBottomElement.Call(col, row, map.bottom);
          }
        }
        if (map.top != 0)
        {
          mElementsTop[col, row] = CreateTopElement(col, row, map.top, map.topparam);
          if (mElementsTop[col, row] != null)
          {
            onCreateTopElement.Call(col, row, map.top);
          }
        }
      }
    }

    // On every pass, random-role cells are removed and refilled. Fixed cells keep their elements
    // but are reported to onCreateElement again.
    do
    {
      row = 0;
      for (; row < boardSize; ++row)
      {
        col = 0;
        for (; col < boardSize; ++col)
        {
          CMapInfo map = mMapLayout[row, col];
          if (!map.valid)
          {
            continue;
          }

          if (map.role == 0)
          {
            RemoveElementAt(col, row);
            if (map.valid && map.type != 0)
            {
              TripletType trType = GetTripletType(map.type);
              if (trType.roles.Count <= 1)
              {
                mElements[col, row] = CreateElement(col, row, map.type, -1, map.layer);
              }
              else
              {
                int role = -1;
                do
                {
                  // RandRole returns -1 when it has no role left, which ends the search for this
                  // cell and leaves it empty.
                  role = trType.RandRole(col);
                  if (role == -1)
                  {
                    break;
                  }
                  else
                  {
                    if (HasTriplet(col, row, trType.roles[role].cascadetype))
                    {
                      // A role that would complete a triple here is ignored for this cell.
                      // UnIgnoreAll restores all roles before the next cell.
                      trType.IgnoreRole(role);
                      role = -1;
                    }
                    else
                    {
                      break;
                    }
                  }
                } while (role == -1);

                trType.UnIgnoreAll();
                if (role != -1)
                {
                  mElements[col, row] = CreateElement(col, row, map.type, role, map.layer);
                }
              }
            }
          }

          if (mElements[col, row] != null)
          {
            onCreateElement.Call(col, row, map.type, mElements[col, row].mTripletRole.role);
          }
        }
      }
    } while (CountMatch3() != 0 || !TripletMovesLeft());
  }

  public void ResetElements()
  {
    // Entering REST runs the shuffle in OnEnterState.
    PushState(BState.REST);
  }

  /// <summary>
  /// reset game settings
  /// </summary>
  public void Reset()
  {
    // Allocates fresh grids, so the removal loop in RecreateElements that follows finds nothing to
    // remove.
    mElements = new Element[9, 9];
    mElementsBottom = new ElementBottom[9, 9];
    mElementsTop = new ElementTop[9, 9];

    mouseClickY = -1;
    mouseClickX = -1;

    CurrentlyMovingElements = 0;
    CurrentlyCascadingElements = 0;
    totalRemovedElements = 0;
    totalRemovedElementsTop = 0;
    totalRemovedElementsBottom = 0;

    mValidateSwap = false;
    hintTimer = 0f;
    // A hint appears after 5 seconds of quiet IDLE time.
    hintDelay = 5f;
    mSwapBegin = false;
    mNewSwap = true;

    hintElements = new List<Element>(16);

    RecreateElements();
  }

  #endregion

  ///////////////////////////////////////////////////////////////////////////////
  // 元素状态更新
  ///////////////////////////////////////////////////////////////////////////////
  private bool UpdateDeadElements()
  {
    // Runs DoUpdate on every element in all three layers and removes those that set mToDelete.
    // Returns true while any element is dead but not yet removed, which means a death animation is
    // still running.
    bool hasDead = false;
    for (int y = 0; y < 9; y++)
    {
      for (int x = 0; x < 9; x++)
      {
        ElementTop theTopElement = mElementsTop[x, y];
        if (theTopElement != null)
        {
          theTopElement.DoUpdate();
          if (theTopElement.mToDelete)
          {
            RemoveTopElementAt(x, y);
          }
          else if (theTopElement.mDead)
          {
            hasDead = true;
          }
        }

        Element theElement = mElements[x, y];
        if (theElement != null)
        {
          theElement.DoUpdate();
          if (theElement.mToDelete)
          {
            RemoveElementAt(x, y);
          }
          else if (theElement.mDead)
          {
            hasDead = true;
          }
        }

        ElementBottom theBottomElement = mElementsBottom[x, y];
        if (theBottomElement != null)
        {
          theBottomElement.DoUpdate();
          if (theBottomElement.mToDelete)
          {
            RemoveBottomElementAt(x, y);
          }
          else if (theBottomElement.mDead)
          {
            hasDead = true;
          }
        }
      }
    }
    return hasDead;
  }

  /// <summary>
  /// Reports whether the board is still busy. Diagonal side falls are tried only when nothing else
  /// is pending, so they happen after all straight falls and cascades.
  /// </summary>
  private bool CheckPlayMode()
  {
    bool busy = false;
    if (UpdateDeadElements())
    {
      busy = true;
    }

    if (mMoveEnabled)
    {
      if (CheckForFallingElements())
      {
        busy = true;
      }
    }
    else
    {
      // With movement disabled, the board stays busy and the round cannot end.
      busy = true;
    }

    if (CheckForCascades())
    {
      busy = true;
    }

    if (!busy)
    {
      busy = CheckSideFalling();
    }
    return busy;
  }

  ///////////////////////////////////////////////////////////////////////////////
  // 当局ON
  ///////////////////////////////////////////////////////////////////////////////
  public void ActiveButton()
  {
    stopButton.GetComponent<UIButton>().enabled = true;
  }

  public void buttonActive()
  {
    // Enables the stop button 0.5 s later through a coroutine.
    StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate(){
      ActiveButton();
    }, 0.5f));
  }

  // called every frame
  void Update()
  {
    mFrameSN++;
    // Releasing the mouse allows a new selection in UpdateInput.
    if (!Input.touchSupported && Input.GetMouseButtonUp(0))
    {
      mNewSwap = true;
    }

    if (mAddSchedules.Count > 0)
    {
      foreach (ScheduleItem item in mAddSchedules)
      {
        mSchedules.Add(item);
      }

      mAddSchedules.Clear();
    }

    if (mSchedules.Count > 0)
    {
      // Items marked invalid by UnSchedule or by running out of repeats are removed, and their Lua
      // functions disposed, before the rest are ticked.
      List<ScheduleItem> removeItems = new List<ScheduleItem>();
      foreach (ScheduleItem item in mSchedules)
      {
        if (!item.valid)
        {
          removeItems.Add(item);
        }
      }

      foreach (ScheduleItem item in removeItems)
      {
        if (item.cb != null)
        {
          item.cb.Dispose();
        }
        mSchedules.Remove(item);
      }

      foreach (ScheduleItem item in mSchedules)
      {
        if (!item.valid)
        {
          continue;
        }

        // Schedules use real time and fire at most once per frame. With repeat 2 the callback runs
        // three times (the count goes 2, 1, 0), a repeat of 0 runs once, and a negative repeat
        // runs forever.
        item.remain -= RealTime.deltaTime;
        if (item.remain <= 0)
        {
          item.remain = 0;

          if (item.cb != null)
          {
            item.cb.Call();
          }

          if (item.repeat > 0)
          {
            item.repeat--;
            item.remain = item.interval;
          }
          else if (item.repeat == 0)
          {
            item.valid = false;
          }
          else
          {
            item.remain = item.interval;
          }
        }
      }
    }

    // Effects keep updating even in REST and before the battle is active.
    UpdateEffect();

    if (theBoardState == BState.REST)
    {
      return;
    }

    if (isActive == false) // 是否已开始
    {
      return;
    }

    // A round ends only after two frames in a row with PLAYING quiet and nothing moving. The first
    // such frame sets mTranslateToSwapping, and the second sets mNewRound, unless a move ended in
    // between.
    if (theBoardState == BState.PLAYING)
    {
      if (!CheckPlayMode())
      {
        if (CurrentlyMovingElements == 0)
        {
          if (mTranslateToSwapping)
          {
            mTranslateToSwapping = false;
            mNewRound = true;
            // When no swap can make a match, the board is paused, the tip panel opens, and two
            // seconds later REST shuffles the elements.
            if (!TripletMovesLeft())
            {
              PushState(BState.PAUSE);

              OpenPanelEvent ope = new OpenPanelEvent();
              ope.eventName = ModuleEvent.OPEN_PANEL;
              ope.path = "battle_tip";
              EventDispatcher.Instance().DispatchEvent(ope);
              StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate()
              {
                ResetElements();
              }, 2f));
            }
          }
          else
          {
            mTranslateToSwapping = true;
          }
        }
      }
    }

    if (theBoardState == BState.IDLE)
    {
      if (mNewRound)
      {
        onRound.Call();

        mNewRound = false;
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.BATTLE_ON_ROUND, null);
      }

      if (mTimerEnabled)
      {
        onTimer.Call(RealTime.deltaTime);
      }

      // The hint timer, item use and swap input all wait for no movement and no freeze.
      if (CurrentlyMovingElements == 0 && !freezed)
      {
        hintTimer += Time.deltaTime;
        if (hintTimer >= hintDelay)
        {
          MainRole.Play("cat3");

          hintTimer = 0;

          // With one goal, a target hint becomes likelier as fewer targets remain. For a goal of
          // 10 with 3 left, a draw from 0 to 9 exceeds 3 six times in ten.
          if (MainController.goalList.Count == 1)
          {
            int remainCnt = GetRemainTargetCnt(MainController.goalList[0].type);
            if (UnityEngine.Random.Range(0, MainController.goalList[0].count) > remainCnt)
            {
              ShowTargetHint();
            }
            else
            {
              ShowRandomHint();
            }
          }
          else
          {
            ShowRandomHint();
          }

          BattleUI.instObj.ShowBattleCat("battle_cat3");
        }

        if (m_useItem != null && m_useItem.useOnElement)
        {
          if (Input.GetMouseButton(0))
          {
            Vector3 click_pos = uiCamera.ScreenToWorldPoint(Input.mousePosition);
            Vector3 board_pos = TheBoard.InverseTransformPoint(click_pos);

            // Board pixels become cell indices by integer division. The check above keeps negative
            // positions out, since they would truncate toward cell 0.
            if (board_pos.x >= 0 && board_pos.y >= 0)
            {
              int element_sel_x = (int)board_pos.x / gridSize;
              int element_sel_y = (int)board_pos.y / gridSize;

              if (element_sel_x < boardSize && element_sel_y < boardSize)
              {
                Element theElem = GetElement(element_sel_x, element_sel_y);
                if (theElem != null)
                {
                  // Only elements that can match or have a cascade condition accept the item.
                  if (theElem.mTripletRole.cascadetype != 0 || theElem.mTripletRole.cascadecondition != 0)
                  {
                    LuaGameScript.PlaySound("sound/Keyboard");

                    if (null != m_useItem && m_useItem.useOnElement)
                    {
                      GameObject guide = GameObject.Find("gui/Newguide");
                      // While the guide is open, scenes 5 and 7 send the fixed cells (3, 1) and
                      // (5, 8) to the item. If the guide exists but neither case matches, no
                      // callback is made.
                      if (guide != null)
                      {
                        //for 技能宫铃(5)第1步骤 点击可消除目标3,0
                        if (MainController.SceneID == 5 && guide.activeSelf == true)
                        {
                          m_useItem.cb.Call(3, 1);
                        }
                        else
                        if (MainController.SceneID == 7 && guide.activeSelf == true)//for 技能 蜡烛(9)第2布骤 点击蜡烛位置 5.8
                        {
                          m_useItem.cb.Call(5, 8);
                        }
                      }
                      else
                        m_useItem.cb.Call(element_sel_x, element_sel_y);

                      if (guide != null)
                      {
                        
                        //for 技能 宫铃的第一个步骤提示
                        if (MainController.SceneID == 5 && guide.activeSelf == true)
                        {
                          GuideController.ShowMapGuideStep(5, 3);//用完技能道具宫铃 后显示下一步骤
                        }
                        //for 技能 蜡烛的第二个步骤提示
                        if (MainController.SceneID == 7 && guide.activeSelf == true)
                        {
                          GuideController.ShowMapGuideStep(7, 5);//使用完蜡烛道具后 显示下一步骤
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        else
        {
          UpdateInput();
        }
      }
    }

    if (theBoardState == BState.SWAPPING && // swapping
      mValidateSwap == true && CurrentlyMovingElements == 0)
    {
      // SwapElements has already exchanged the pair in the grid. elemB is therefore the element
      // now at B, the one pressed first.
      Element elemB = mElements[mSwapping.elementBx, mSwapping.elementBy];
      Element elemA = mElements[mSwapping.elementAx, mSwapping.elementAy];
      bool useItemHandler = false;
      if (elemB != null && elemA != null)
      {
        // A swap item or the Lua onSwap callback can claim the swap by returning true. A claimed
        // swap stays in place without a match check.
        if (null != m_useItem && m_useItem.useOnSwap)
        {
          object[] res = m_useItem.cb.Call(mSwapping.elementBx, mSwapping.elementBy, mSwapping.elementAx, mSwapping.elementAy);
          if (res != null && res.Length > 0)
          {
            useItemHandler = (bool)res[0];
          }
        }

        if (!useItemHandler)
        {
          object[] res = onSwap.Call(mSwapping.elementBx, mSwapping.elementBy, elemB.mTripletRole.type, elemB.mTripletRole.role, elemB.effect,
                                      mSwapping.elementAx, mSwapping.elementAy, elemA.mTripletRole.type, elemA.mTripletRole.role, elemA.effect);
          
          if (res != null && res.Length > 0)
          {
            useItemHandler = (bool)res[0];
          }
        }
      }

      bool isNotTriple = false;//交换但不消除
      if (!useItemHandler)
      {
        // The count of cells that extend a run is passed on, so RemoveTriplets skips counting
        // again.
        int NumMatches = CountMatch3();
        if (NumMatches == 0)
        {
          //回弹
          SwapElements(mSwapping);
          // With no match, SwapElements has been called again, which moves both elements back and
          // bumps mSwapSN a second time.
          isNotTriple = true;
        }
        else
        {
          elemB.mTripletRole.OnEvent(mSwapping.elementBx, mSwapping.elementBy, UserEvent.E_POS, 0);
          elemA.mTripletRole.OnEvent(mSwapping.elementAx, mSwapping.elementAy, UserEvent.E_POS, 0);
          RemoveTriplets(NumMatches);

          PushState(BState.PLAYING);
          onStep.Call();
          GuideController.HideGuide(false);
        }
      }
      else
      {
        // Matches that come from a claimed swap count as combos of this swap.
        elemB.mSwapSN = mSwapSN + 1;// 由于交换导致的消除，需设计成连击
        elemA.mSwapSN = mSwapSN + 1;

        onStep.Call();
        GameObject guide = GameObject.Find("gui/Newguide");
        //处理新手替换元素 马卡龙地图!!!需要独立处理
        if (MainController.SceneID == 18 && guide != null && guide.activeSelf)
        {
          GuideController.CheckNextMapGuide();
        }
        else
        {
          GuideController.HideGuide(false);
        }

        elemB.mTripletRole.OnEvent(mSwapping.elementBx, mSwapping.elementBy, UserEvent.E_POS, 0);
        elemA.mTripletRole.OnEvent(mSwapping.elementAx, mSwapping.elementAy, UserEvent.E_POS, 0);
      }

      if (!isNotTriple)
      {
        // A completed swap stops the hint animation of the main role.
        if (MainRole.GetCurrentAnimatorStateInfo(0).IsName("cat3"))
        {
          MainRole.Play("cat1");
        }
      }
      mValidateSwap = false;
    }
  }

  /// <summary>
  /// Finds the first run of three or more in row ty and plays "tip" on it. tx is not used. prevEnd
  /// is reset to 0 so that the check after the loop catches only a run that ends at column 8.
  /// </summary>
  private bool ShowRandomHintHoriz(int tx, int ty)
  {
    int count = 1;
    int prevStart = 0;
    int prevEnd = -1;
    for (int x = 1; x < 9; x++)
    {
      if (HasTripletElement(x, ty) && HasTripletElement((x - 1), ty) && 
          CheckCascadeType(mElements[x, ty].cascadeType, mElements[(x - 1), ty].cascadeType))
      {
        count++;
        prevEnd = x;
      }
      else                       
      {                            
        if (count >= 3)
        {
          for (int i = prevStart; i <= prevEnd; ++i)
          {
            mElements[i, ty].PlayU3DAnimation("tip");
          }

          return true;
        }

        count = 1;
        prevStart = x;
        prevEnd = 0;
      }
    }

    if (count >= 3 && prevEnd == 8)
    {
      for (int i = prevStart; i <= prevEnd; ++i)
      {
        mElements[i, ty].PlayU3DAnimation("tip");
      }
      return true;
    }
    
    return false;
  }

  /// <summary>
  /// The same search down column tx. Here the end-of-column check runs inside the loop, and it can
  /// only match once y reaches 8.
  /// </summary>
  private bool ShowRandomHintVert(int tx, int ty)
  {
    int count = 1;
    int prevStart = 0;
    int prevEnd = -1;
    for (int y = 1; y < 9; y++)
    {
      if (HasTripletElement(tx, y) && HasTripletElement(tx, (y - 1)) &&
          CheckCascadeType(mElements[tx, y].cascadeType, mElements[tx, (y - 1)].cascadeType))
      {
        count++;
        prevEnd = y;
      }
      else                          
      {                             
        if (count >= 3)
        {
          for (int i = prevStart; i <= prevEnd; ++i)
          {
            mElements[tx, i].PlayU3DAnimation("tip");
          }

          return true;
        }

        count = 1;
        prevStart = y;
        prevEnd = 0;
      }

      if (count >= 3 && prevEnd == 8)
      {
        for (int i = prevStart; i <= prevEnd; ++i)
        {
          mElements[tx, i].PlayU3DAnimation("tip");
        }
        return true;
      }
      
    }
    return false;
  }

  private bool ShowRandomHint(int tx, int ty)
  {
    // The direction tried first is chosen at random.
    if (UnityEngine.Random.Range(0, 2) == 1)
    {
      if (ShowRandomHintHoriz(tx, ty))
      {
        return true;
      }

      if (ShowRandomHintVert(tx, ty))
      {
        return true;
      }
    }
    else
    {
      if (ShowRandomHintVert(tx, ty))
      {
        return true;
      }

      if (ShowRandomHintHoriz(tx, ty))
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// show random triple element
  /// </summary>
  private void ShowRandomHint()
  {
    // Picks one recorded swap pair and exchanges the two in the grid only long enough to find the
    // run they would form, then puts them back. The elements' mx and my are not changed.
    if (hintElements.Count == 0)
    {
      return;
    }

    int index = UnityEngine.Random.Range(0, hintElements.Count);
    // Rounds the index down to an even number, because pairs are stored as two consecutive
    // entries.
    if (index % 2 != 0)
    {
      index--;
    }

    Element elementA = hintElements[index];
    Element elementB = hintElements[index + 1];

    if (elementA == null || elementB == null)
    {
      return;
    }

    mElements[elementA.mx, elementA.my] = elementB;
    mElements[elementB.mx, elementB.my] = elementA;

    if (UnityEngine.Random.Range(0, 2) == 1)
    {
      if (!ShowRandomHint(elementA.mx, elementA.my))
      {
        ShowRandomHint(elementB.mx, elementB.my);
      }
    }
    else
    {
      if (!ShowRandomHint(elementB.mx, elementB.my))
      {
        ShowRandomHint(elementA.mx, elementA.my);
      }
    }

    mElements[elementA.mx, elementA.my] = elementA;
    mElements[elementB.mx, elementB.my] = elementB;

    LuaGameScript.PlaySound("sound/alert");
  }

  private int GetRemainTargetCnt(int _type)
  {
    int retCnt = 0;

    int xValue, yValue;
    for (yValue = 0; yValue < 9; yValue++)
    {
      for (xValue = 0; xValue < 9; xValue++)
      {
        // Comparing with false uses Unity's object-to-bool conversion, so destroyed elements are
        // not counted.
        if (mElements[xValue, yValue] != false && mElements[xValue, yValue].mTripletRole.type == _type)
        {
          ++retCnt;
        }
      }
    }
    
    for (yValue = 0; yValue < 9; yValue++)
    {
      for (xValue = 0; xValue < 9; xValue++)
      {
        if (mElementsBottom[xValue, yValue] != false && mElementsBottom[xValue, yValue].mTripletRole.type == _type)
        {
          ++retCnt;
        }
      }
    }
    return retCnt;
  }

  /// <summary>
  /// Plays "lesstip" on a random middle element whose type is one of the two listed numbers. If
  /// there is none, it plays "lessbottomtip" on such a bottom element. Returns false when neither
  /// exists.
  /// </summary>
  private bool ShowTargetHint()
  {
    List<Element> sels = new List<Element>();
    int xValue, yValue;
    for (yValue = 0; yValue < 9; yValue++)
    {
      for (xValue = 0; xValue < 9; xValue++)
      {
        if (mElements[xValue, yValue] != false)
        {
          int eleType = mElements[xValue, yValue].mTripletRole.type;
          if (eleType == 61 || eleType == 11)
          {
            sels.Add(mElements[xValue, yValue]);
          }
        }
      }
    }

    if (sels.Count > 0)
    {
      sels[UnityEngine.Random.Range(0, sels.Count)].PlayU3DAnimation("lesstip");

      return true;
    }

    List<ElementBottom> bottoms = new List<ElementBottom>();
    for (yValue = 0; yValue < 9; yValue++)
    {
      for (xValue = 0; xValue < 9; xValue++)
      {
        if (mElementsBottom[xValue, yValue] != false)
        {
          int eleType = mElementsBottom[xValue, yValue].mTripletRole.type;
          if (eleType == 61 || eleType == 11)
          {
            bottoms.Add(mElementsBottom[xValue, yValue]);
          }
        }
      }
    }

    if (bottoms.Count > 0)
    {
      bottoms[UnityEngine.Random.Range(0, bottoms.Count)].PlayU3DAnimation("lessbottomtip");
      return true;
    }

    return false;
  }

  /// <summary>
  /// swap two grid data
  /// </summary>
  /// <param name="swap"></param>
  private void SwapElements(theSwap swap)
  {
    // Picks opposite directions for the pair from whichever coordinate differs, with x checked
    // first. It stamps both with the current frame so they count as the newest in RemoveTriplets,
    // then exchanges their grid slots.
    mSwapSN++;
    DIRECTION fromdir, todir;
    if (swap.elementAx > swap.elementBx)
    {
      fromdir = DIRECTION.RIGHT;
      todir = DIRECTION.LEFT;
    }
    else if (swap.elementBx > swap.elementAx)
    {
      fromdir = DIRECTION.LEFT;
      todir = DIRECTION.RIGHT;
    }
    else if (swap.elementAy > swap.elementBy)
    {
      fromdir = DIRECTION.UP;
      todir = DIRECTION.DOWN;
    }
    else
    {
      fromdir = DIRECTION.DOWN;
      todir = DIRECTION.UP;
    }

    Element elementA = mElements[swap.elementAx, swap.elementAy];
    Element elementB = mElements[swap.elementBx, swap.elementBy];

    if (elementA == null || elementB == null)
    {
      return;
    }

    elementA.mFrameSN = mFrameSN;
    elementB.mFrameSN = mFrameSN;
    elementA.Move(swap.elementAx, swap.elementAy, fromdir, 1);
    elementB.Move(swap.elementBx, swap.elementBy, todir, 1);

    mElements[swap.elementAx, swap.elementAy] = elementB;
    mElements[swap.elementBx, swap.elementBy] = elementA;
  }

  public bool IsSwapElement(int x, int y)
  {
    if (mSwapping.elementAx == x && mSwapping.elementAy == y)
    {
      return true;
    }
    if (mSwapping.elementBx == x && mSwapping.elementBy == y)
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// if two elements are canMove
  /// </summary>
  /// <returns></returns>
  public bool IsLegalSwap()
  {
    // Both cells must hold swappable elements and be direct neighbours. A diagonal pair passes the
    // distance check but fails the last test.
    if (!HasElement(mSwapping.elementAx, mSwapping.elementAy))
    {
      return false;
    }
    if (!HasElement(mSwapping.elementBx, mSwapping.elementBy))
    {
      return false;
    }

    int diffx = mSwapping.elementAx - mSwapping.elementBx;
    int diffy = mSwapping.elementAy - mSwapping.elementBy;
    if (Mathf.Abs(diffx) > 1 || Mathf.Abs(diffy) > 1)
    {
      return false;
    }

    Element elementA = mElements[mSwapping.elementAx, mSwapping.elementAy];
    Element elementB = mElements[mSwapping.elementBx, mSwapping.elementBy];

    if (!elementA.canswap || !elementB.canswap)
    {
      return false;
    }

    if ( (Mathf.Abs(diffx) == 1 && diffy == 0) ||
        (Mathf.Abs(diffy) == 1 && diffx == 0) )
    {
      return true;
    }

    return false;
  }

  // 获得可生成元素数量
  private int GetSpawnCount(int x, int y)
  {
    // Only layout cells with available set to 2 spawn, and portal exits never do. The count is the
    // number of empty valid cells from y downward, stopping at a hole, a curtain, an element or a
    // portal exit. Example: a spawn cell at y = 0 with rows 0 to 2 empty and an element at row 3
    // gives 3.
    if (IsFromPortal(x, y))
    {
      return 0;
    }

    CMapInfo mapinfo = mMapLayout[y, x];
    if (mapinfo.available != 2)  // 不可生成
    {
      return 0;
    }

    int count = 0;
    for (int i = y; i < boardSize; i++)
    {
      if (IsInvalid(x, i))
      {
        break;
      }

      // When i equals y, this checks for a curtain above the spawn cell itself, which stops
      // spawning into it.
      if(HasCurtain(x, i, x, i - 1))
      {
        break;
      }

      if (!HasElement(x, i))
      {
        if (IsFromPortal(x, i))
        {
          break;
        }

        count++;
      }
      else
      {
        break;
      }
    }

    return count;
  }

  /// <summary>
  /// Looks upward from sy - 1 for the nearest element, skipping empty cells. It stops at a hole, a
  /// curtain, a portal exit or a fixed element. At most one element moves into sy per call.
  /// </summary>
  private bool ShiftElementsDown(int x, int sy)
  {
    bool moved = false;
    for (int i = sy - 1; i >= 0; i--)
    {
      if (IsInvalid(x, i))
      {
        break;
      }

      if (HasCurtain(x, i, x, i + 1))
      {
        break;
      }

      Element elem = mElements[x, i];
      if (elem == null)
      {
        if (IsFromPortal(x, i))
        {
          break;
        }
        continue;
      }

      if (!elem.canmove)
      {
        break;
      }

      mElements[x, sy] = elem;
      elem.Move(x, i, x, sy);
      moved = true;

      mElements[x, i] = null;
      break;//only one element per time
    }

    return moved;
  }

  /// <summary>
  /// Fills an empty (x, y) from (x + 1, y - 1) first and from (x - 1, y - 1) second. The source
  /// must be movable and still. Any curtain pair that closes the corner between the two cells rules
  /// that side out.
  /// </summary>
  private bool ShiftSideElementsDown(int x, int y)
  {
    int fromX = x + 1;
    int fromY = y - 1;
    bool goLeftDown = true;
    bool goRightDown = true;

    //检查两侧有没有卷轴
    if ((HasCurtain(x, y, x + 1, y) && HasCurtain(x, y, x, y - 1)) ||
      (HasCurtain(x + 1, y - 1, x + 1, y) && HasCurtain(x + 1, y - 1, x, y - 1)) ||
      (HasCurtain(x, y, x + 1, y) && HasCurtain(x + 1, y - 1, x, y - 1)) ||
      (HasCurtain(x, y, x, y - 1) && HasCurtain(x + 1, y - 1, x + 1, y)))
    {
      goLeftDown = false;
    }

    Element elem = null;
    if (goLeftDown)
    {
      elem = GetElement(fromX, fromY);
      if (elem == null || elem.moving || !elem.canmove)
      {
        goLeftDown = false;
      }
    }

    if (!goLeftDown)
    {
      fromX = x - 1;
      if ((HasCurtain(x, y, x - 1, y) && HasCurtain(x, y, x, y - 1)) ||
      (HasCurtain(x - 1, y - 1, x - 1, y) && HasCurtain(x - 1, y - 1, x, y - 1)) ||
      (HasCurtain(x, y, x - 1, y) && HasCurtain(x - 1, y - 1, x, y - 1)) ||
      (HasCurtain(x, y, x, y - 1) && HasCurtain(x - 1, y - 1, x - 1, y)))
      {
        goRightDown = false;
      }

      if (goRightDown)
      {
        elem = GetElement(fromX, fromY);
        if (elem == null || elem.moving || !elem.canmove)
        {
          goRightDown = false;
        }
      }
    }

    if (goLeftDown == false && goRightDown == false)
    {
      return false;
    }

    // The element's old slot is cleared in the grid at once, even though its animation has only
    // started.
    mElements[x, y] = elem;
    elem.Move(fromX, fromY, x, y);
    mElements[fromX, fromY] = null;
    return true;
  }

  /// <summary>
  /// The first pass goes bottom-up, so lower gaps pull elements from above before higher gaps are
  /// looked at, and movable elements at portal entrances jump to empty exits. The second pass
  /// spawns new elements. Returns true when anything moved, and also when dropping is disabled.
  /// </summary>
  public bool CheckVerticalFalling()
  {
    bool falling = false;

    //下落现有元素
    for (int y = 8; y >= 0; y--)
    {
      for (int x = 8; x >= 0; x--)
      {
        if (IsInvalid(x, y))
        {
          continue;
        }

        Element elem = mElements[x, y];
        if (elem == null)
        {
          if (!IsFromPortal(x, y))
          {
            if (ShiftElementsDown(x, y))
            {
              falling = true;
            }
          }
        }
        else
        {
          if (ElemCanMove(x, y))
          {
            // 进入传送门
            int tx = 0, ty = 0;
            if (GetPortalTo(x, y, ref tx, ref ty))
            {
              if (IsEmpty(tx, ty))
              {
                mElements[tx, ty] = elem;
                elem.PortTo(x, y, tx, ty);
                mElements[x, y] = null;
                falling = true;
              }
            }
          }
        }
      }
    }

    if (mDropEnabled)
    {
      //添加新元素
      for (int x = 0; x < 9; x++)
      {
        for (int y = 0; y < 9; y++)
        {
          if (IsInvalid(x, y))
          {
            continue;
          }
          if (IsEmpty(x, y))
          {
            int count = GetSpawnCount(x, y);
            // Several elements spawn at once only when every cell within count rows above is a
            // hole or off the board. Otherwise one element spawns per call.
            if (count > 1)
            {
              bool skip = false;
              for (int tmpY = y - 1, left = 0; left < count && tmpY >= 0; tmpY--, left++)
              {
                if (!IsInvalid(x, tmpY))
                {
                  skip = true;
                  break;
                }
              }
              if (skip)
              {
                count = 1;
              }
            }

            if (count > 0)
            {
              // New elements start one cell above the lowest of two values: the top edge of the
              // first valid cell in the column, and the highest element root in the column.
              // Example: with rows 0 and 1 as holes and no element above 156, the offset is 156 -
              // 78 = 78.
              float offset = 0;
              for (int y1 = 0; y1 < 9; y1++)
              {
                if (IsInvalid(x, y1))
                {
                  offset += gridSize;
                }
                else
                {
                  break;
                }
              }

              for (int y1 = 0; y1 < 9; y1++)
              {
                if (mElements[x, y1] != null)
                {
                  float curY = mElements[x, y1].root.localPosition.y;
                  if (curY < offset)
                  {
                    offset = curY;
                  }
                }
              }

              offset = offset + (-gridSize);//始创点坐标设置往上一个
              // Created from the lowest target upward, with each new element another cell higher,
              // so they fall in stacked order.
              for (int i = count - 1; i >= 0; i--)
              {
                Element elem = DropElement(x, y + i, offset);
                if (elem == null)
                {
                  continue;
                }

                mElements[x, y + i] = elem;
                elem.Move(x, y + i);
                falling = true;

                offset = offset + (-gridSize);
              }
            }
          }
        } // for y
      } // for x
    } // mDropEnabled

    else
    {
      falling = true;
    }

    return falling;
  }

  /// <summary>
  /// After the straight falls, any empty cell under a limiting cell or a curtain is filled from the
  /// side. Columns are scanned from x = 8 down.
  /// </summary>
  public bool CheckForFallingElements()
  {
    bool falling = CheckVerticalFalling();

    for (int x = 8; x >= 0; x--)
    {
      for (int y = 0; y < 9; y++)
      {
        if (IsInvalid(x,y))
        {
          continue;
        }

        if (!HasElement(x, y))
        {
          if (IsFromPortal(x, y))
          {
            continue;
          }

          int py = y - 1;
          if (IsLimitMovable(x, py) || HasCurtain(x, y, x, py))
          {
            if (ShiftSideElementsDown(x, y))
            {
              falling = true;
            }
          }
        }
      } // for y
    } // for x
    return falling;
  }

  /// <summary>
  /// lastOK carries a failed side fill down the column. An empty cell below one that could not be
  /// filled then also tries the side.
  /// </summary>
  private bool CheckSideFalling()
  {
    //下落现有元素
    bool falling = false;
    for (int x = 8; x >= 0; x--)
    {
      bool lastOK = false;
      for (int y = 0; y < 9; y++)
      {
        //当前无法移动
        if (IsInvalid(x,y))
        {
          lastOK = false;
          continue;
        }

        if (!HasElement(x, y))
        {
          if (IsFromPortal(x, y))
          {
            lastOK = false;
            continue;
          }

          int py = y - 1;
          if (lastOK)
          {
            if (ShiftSideElementsDown(x, y))
            {
              falling = true;
              lastOK = false;
            }
            continue;
          }

          //之前上方无法移动
          if (IsLimitMovable(x, py) || HasCurtain(x, y, x, py))
          {
            if (ShiftSideElementsDown(x, y))
            {
              falling = true;
            }
            else
            {
              lastOK = true;
            }
          }
        }
        else
        {
          lastOK = false;
        }
      } // for y
    } // for x
    return falling;
  }

  /// <summary>
  /// if can auto remove elements
  /// </summary>
  /// <returns></returns>
  public bool CheckForCascades()
  {
    // Running RemoveTriplets also cascades any runs it finds, so this check changes the board.
    int triplets = RemoveTriplets(0);
    if (triplets == 0)
    {
      return false;
    }

    return true;
  }

  public bool HasElement(int x, int y)
  {
    // Checks only the board bounds, not the map layout.
    if (x < 0 || y < 0 || x > 8 || y > 8)
      return false;

    return mElements[x, y] != null;
  }

  /// <summary>
  /// Returns -1 for a hole, an empty cell, an element that cannot swap (fixed, or under a top swap
  /// constraint) or one that cannot match. HasTriplet relies on this so that only swappable cells
  /// join a test run.
  /// </summary>
  public int GetCascadeType(int x, int y)
  {
    if (IsInvalid(x, y))
      return -1;

    //消除阻碍判断
    //1. 巧克力浇酱(无法移动)
    //2. 奶油蛋糕(上面有东西)
    Element theElement = mElements[x, y];
    if (theElement == null)
    {
      return -1;
    }

    // 无法交换
    if (!ElemCanSwap(x, y))
      return -1;

    // 不能三消
    if (!HasTripletElement(x, y))
    {
      return -1;
    }

    return theElement.mTripletRole.cascadetype;
  }

  public bool HasTripletElement(int x, int y)
  {
    if (IsInvalid(x, y))
      return false;

    Element theElement = mElements[x, y];
    if (theElement == null)
      return false;

    return theElement.canTriplet;
  }

  /// <summary>
  /// remove element at
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  public void RemoveElementAt(int x, int y)
  {
    // OnRemove runs before the slot is cleared. PLAYING is queued so that the gap is refilled.
    Element theElement = mElements[x, y];
    if (theElement == null)
    {
      return;
    }

    theElement.OnRemove();
    mElements[x, y] = null;
    totalRemovedElements++;

    PushState(BState.PLAYING);
  }

  public void RemoveTopElementAt(int x, int y)
  {
    ElementTop theElement = mElementsTop[x, y];
    if (theElement == null)
    {
      return;
    }

    theElement.OnRemove();
    mElementsTop[x, y] = null;
    totalRemovedElementsTop++;

    PushState(BState.PLAYING);
  }

  public void RemoveBottomElementAt(int x, int y)
  {
    ElementBottom theElement = mElementsBottom[x, y];
    if (theElement == null)
    {
      return;
    }

    theElement.OnRemove();
    mElementsBottom[x, y] = null;
    totalRemovedElementsBottom++;

    PushState(BState.PLAYING);
  }

  /// <summary>
  /// if Match3
  /// </summary>
  /// <returns></returns>
  public int CountMatch3()
  {
    // Counts cells that extend a run to three or more, not runs: a run of 4 adds 2 and a run of 5
    // adds 3. Unlike GetCascadeType, this ignores whether elements can swap, so fixed matching
    // elements still count.
    int numMatches = 0;

    //红绿蓝 横
    // remove lines
    for (int prevY = 0; prevY < 9; prevY++)
    {
      int count = 1;
      for (int x = 1; x < 9; x++)
      {
        if (HasTripletElement(x, prevY) && HasTripletElement((x - 1), prevY) &&
          CheckCascadeType(mElements[x, prevY].cascadeType, mElements[(x - 1), prevY].cascadeType))
        {
          count++;
          if (count >= 3)
          {
            numMatches++;
          }
        }
        else
        {
          count = 1;
        }
      }
    }

    // 总和竖
    // remove columns                  
    for (int prevX = 0; prevX < 9; prevX++)
    {
      int count = 1;
      for (int y = 1; y < 9; y++)
      {
        if (HasTripletElement(prevX, y) && HasTripletElement(prevX, (y - 1)) &&
          CheckCascadeType(mElements[prevX, y].cascadeType, mElements[prevX, y - 1].cascadeType))
        {
          count++;
          if (count >= 3)
          {
            numMatches++;
          }
        }
        else
        {
          count = 1;
        }
      }
    }

    return numMatches;
  }

  void UpdateEffect()
  {
    // When a score label's animation ends, the label is hidden and its score starts flying toward
    // the cat.
    UpdateSpriteAnimation();
    UpdateEffectAnimation();
    UpdateScoreFlyAnimation();

    foreach (ScoreItem item in mScoreItems)
    {
      if (!item.valid)
      {
        continue;
      }

      bool isAniFinish = Mathf.Clamp01(item.ani.GetCurrentAnimatorStateInfo(0).normalizedTime) == 1;

      if (isAniFinish)
      {
        item.valid = false;
        item.label.transform.parent.gameObject.SetActive(false);
        AddScoreFlyPoint(item.x, item.y, item.score);
      }
    }
  }

  void LateUpdate()
  {
    if (isActive == false)
    {
      return;
    }

    // Reset before UpdateState so that each frame's goal animations get their delays from zero.
    mGoalCount = 0;
    UpdateState();//消除::

    UpdateEffectFollow();
  }

  /****
   * 系统复原元素状态
   *  需恢复：解决下落重生过程中元素状态异常(调试)
   ****/
  void refreshAll()
  {
    // Compares each element's local position with (x, y, -1) and hands that vector to MoveOut
    // wherever it differs.
    for (int y = 0; y < 9; y++)
    {
      for (int x = 0; x < 9; x++)
      {
        //还原位置
        if ( HasElement(x, y) && mElements[x, y].transform.localPosition != new Vector3(x, y, -1.0f) )
        {
          Element elem = mElements[x, y].GetComponent<Element>();
          elem.MoveOut(new Vector3(x, y, -1.0f));//归位掉落元素        
        }
      }// for x
    }// for y
  }

  /// <summary>
  /// remove triple elements
  /// </summary>
  /// <param name="triplets"></param>
  /// <returns></returns>
  private int RemoveTriplets(int triplets)
  {
    // Marks every run in markedForTriplet with its length and keeps one CTriplet per run. A
    // crossing column run is merged into the row run that shares its anchor cell. Runs whose end
    // neighbour is a matching element still moving are held back. The marked cells are then
    // cascaded, their neighbours hit, and onCreateTriplet called for each kept run.
    if (triplets == 0)
    {
      triplets = CountMatch3();
    }

    if (triplets == 0)
    {
      return 0;
    }

    List<CTriplet> list = new List<CTriplet>();
    // Last call's marks are cleared, because the nearby pass reads every nonzero cell.
    Array.Clear(markedForTriplet, 0, markedForTriplet.Length);

    //红绿蓝 横
    for (int y = 0; y < 9; y++)
    {
      int count = 1;
      int xFrom = 0;
      int xTo = -1;
      for (int x = 1; x < 9; x++)
      {
        if (HasTripletElement(x, y) && HasTripletElement((x - 1), y) &&
          CheckCascadeType(mElements[x, y].cascadeType, mElements[(x - 1), y].cascadeType))
        {
          count++;
          xTo = x;
        }
        else
        {
          if (count >= 3) //3消成立
          {
            int newest = xFrom;
            for (int l = xFrom; l <= xTo; l++)
            {
              markedForTriplet[l, y] = (sbyte)count;
              // The anchor is the element with the highest frame stamp, which is the one that
              // arrived or was swapped last.
              if (mElements[l, y].mFrameSN > mElements[newest, y].mFrameSN)
                newest = l;
            }

            CTriplet item = new CTriplet();
            item.x = newest;
            item.y = y;
            item.xTriplet = count;
            item.xFrom = xFrom;
            item.yFrom = y;
            list.Add(item);
          }
          
          count = 1;
          xFrom = x;
          // xTo becomes 0 so that the check after the loop matches only a run that ends at column
          // 8. Example: a run on x = 6 to 8 ends with count 3 and xTo 8.
          xTo = 0;
        }
      } // for x

      if (count >= 3 && xTo == 8)
      {
        //3消成立
        int newest = xFrom;
        for (int l = xFrom; l <= xTo; l++)
        {
          markedForTriplet[l, y] = (sbyte)count;
          if (mElements[l, y].mFrameSN > mElements[newest, y].mFrameSN)
            newest = l;
        }

        CTriplet item = new CTriplet();
        item.x = newest;
        item.y = y;
        item.xTriplet = count;
        item.xFrom = xFrom;
        item.yFrom = y;
        list.Add(item);
      }
    } // for y

    //总和竖
    //remove columns                  
    for (int x = 0; x < 9; x++)
    {
      int count = 1;
      int yFrom = 0;
      int yTo = -1;

      for (int y = 1; y < 9; y++)
      {
        if (HasTripletElement(x, y) && HasTripletElement(x, (y - 1)) &&
          CheckCascadeType(mElements[x, y].cascadeType, mElements[x, (y - 1)].cascadeType))
        {
          count++;
          yTo = y;
        }
        else                          //匹配的末尾
        {
          if (count >= 3)
          {
            bool found = false;
            int newest = yFrom;
            for (int l = yFrom; l <= yTo; l++)
            {
              markedForTriplet[x, l] = (sbyte)count;
              
              // Once the column run meets an existing row anchor, the merge is recorded on that
              // CTriplet, and found stays true, so newest is no longer updated.
              foreach (CTriplet item in list)
              {
                if (item.x == x && item.y == l)
                {
                  item.yTriplet = count;
                  item.yFrom = yFrom;
                  found = true;
                  break;
                }
              }
              if (!found && mElements[x, l].mFrameSN > mElements[x, newest].mFrameSN)
              {
                newest = l;
              }
            }

            if (!found && count >= 3)//three match
            {
              CTriplet item = new CTriplet();
              item.x = x;
              item.y = newest;
              item.yTriplet = count;
              item.yFrom = yFrom;
              item.xFrom = x;
              list.Add(item);
            }
          }

          //否则重新开始查找下一潜力组
          count = 1;
          yFrom = y;
          yTo = 0;
        }

        // Handles a column run that reaches y = 8. yTo can be 8 only on the last step.
        if (count >= 3 && yTo == 8)//查找至底
        {
          bool found = false;
          int newest = yFrom;
          for (int l = yFrom; l <= yTo; l++)
          {
            markedForTriplet[x, l] = (sbyte)count;
            
            foreach (CTriplet item in list)
            {
              if (item.x == x && item.y == l)
              {
                item.yTriplet = count;
                item.yFrom = yFrom;
                found = true;
                break;
              }
            }
            if (!found && mElements[x, l].mFrameSN > mElements[x, newest].mFrameSN)
            {
              newest = l;
            }
          }

          if (!found && count >= 3)
          {
            CTriplet item = new CTriplet();
            item.x = x;
            item.y = newest;
            item.yTriplet = count;
            item.yFrom = yFrom;
            item.xFrom = x;
            list.Add(item);
          }
        }
      } // for y    
    } // for x

    if (triplets > 0)
    {
      foreach (CTriplet item in list)
      {
        bool done = true;
        // A run is held back when the element just past either end of a row, or just above a
        // column, matches it but is still moving or not yet settled. The run may grow, so it is
        // left for a later frame.
        if (item.xTriplet > 0)
        {
          int offsetX = item.xFrom;
          int offsetY = item.y;
          Element elem = GetElement(offsetX - 1, offsetY);
          if (elem != null && !elem.mDead && CheckCascadeType(elem.cascadeType, mElements[offsetX, offsetY].cascadeType))
          {
            if (elem.moving || elem.mCheckMoveStop)
            {
              done = false;
            }
          }
          if (done)
          {
            offsetX = item.xFrom + item.xTriplet - 1;
            elem = GetElement(offsetX + 1, offsetY);
            if (elem != null && !elem.mDead && CheckCascadeType(elem.cascadeType, mElements[offsetX, offsetY].cascadeType))
            {
              if (elem.moving || elem.mCheckMoveStop)
              {
                done = false;
              }
            }
          }
        }
        
        if (done && item.yTriplet > 0)
        {
          int offsetX = item.x;
          int offsetY = item.yFrom;
          Element elem = GetElement(offsetX, offsetY - 1);
          if (elem != null && !elem.mDead && CheckCascadeType(elem.cascadeType, mElements[offsetX, offsetY].cascadeType))
          {
            if (elem.moving || elem.mCheckMoveStop)
            {
              done = false;
            }
          }
        }

        // Unmarks the held-back run's cells. A crossing run loses its shared cell here as well.
        if (!done)
        {
          item.valid = false;
          if (item.xTriplet > 0)
          {
            for (int i = item.xFrom; i < item.xFrom + item.xTriplet; i++)
            {
              markedForTriplet[i, item.y] = 0;
            }
          }
          if (item.yTriplet > 0)
          {
            for (int i = item.yFrom; i < item.yFrom + item.yTriplet; i++)
            {
              markedForTriplet[item.x, i] = 0;
            }
          }
        }
      }//foreach

      for (int y = 0; y < 9; y++)
      {
        for (int x = 0; x < 9; x++)
        {
          if (markedForTriplet[x, y] != 0)
          {
            // A hit absorbed by the top layer is unmarked, so its neighbours are not hit for it in
            // the next pass.
            if (!Cascade(x, y, CascadeBy.E_TRIPLET, markedForTriplet[x, y]))
            {
              markedForTriplet[x, y] = 0;
            }
          }
        }
      }

      // The loop names are swapped (y indexes the column and x the row), but each cell is still
      // visited once.
      for (int x = 0; x < 9; x++)
      {
        for (int y = 0; y < 9; y++)
        {
          if (markedForTriplet[y, x] != 0)
          {
            continue;
          }

          Element elem = mElements[y, x];
          if (elem == null || elem.mDead || !elem.CanCascadeBy(CascadeBy.E_NEARBYTRIPLET))
          {
            continue;
          }

          bool found = false;
          sbyte type = 0;
          for (int i = 0; i < 4; i++)
          {
            int tx = y + mDirOffset[i].x;
            int ty = x + mDirOffset[i].y;
            if (IsInvalid(tx, ty))
            {
              continue;
            }
            if (markedForTriplet[tx, ty] != 0)
            {
              found = true;
              // A neighbour touching several runs is hit with the longest run length.
              if (markedForTriplet[tx, ty] > type)
              {
                type = markedForTriplet[tx, ty];
              }
            }
          }

          if (!found)
          {
            continue;
          }

          Cascade(y, x, CascadeBy.E_NEARBYTRIPLET, type);
        }
      }

      foreach (CTriplet item in list)
      {
        if (!item.valid)
          continue;
        // The sum of both run lengths is tested, so a lone row run of 3 qualifies. mProtectFlag is
        // set around the call so that elements the script creates are protected.
        if (item.xTriplet + item.yTriplet >= 3)
        {
          Element elem = mElements[item.x, item.y];
          if (elem != null)
          {
            this.mProtectFlag = true;
            onCreateTriplet.Call(elem.mTripletRole.type, elem.mTripletRole.role, item.x, item.y, item.xFrom, item.xTriplet, item.yFrom, item.yTriplet);
            this.mProtectFlag = false;
          }
        }
      }
    } // if (triplets > 0)

    return triplets;
  }

  public bool TripletMovesLeft()
  {
    // Clears the hint list and restarts the hint timer, then tries every rightward and downward
    // swap of two swappable elements, at least one of which can match and with no curtain between
    // them. Each pair is exchanged in the grid, tested with HasTriplet at both cells and put back,
    // and every pair that works is recorded as a hint.
    hintElements.Clear();
    hintTimer = 0;

    bool moveLeft = false;
    for (int y = 0; y < 9; y++)
    {
      for (int x = 0; x < 9; x++)
      {
        // 无元素
        if (!HasElement(x, y))
          continue;

        // 无法交换
        if (!ElemCanSwap(x, y))
          continue;

        bool hasTripletElement = HasTripletElement(x, y);
        // 无法交换
        if (ElemCanSwap(x + 1, y))
        {
          if (hasTripletElement || HasTripletElement(x + 1, y))
          {
            if (!HasCurtain(x, y, x + 1, y))
            {
              // For x = 8 the right-hand neighbour is off the board, and ElemCanSwap has already
              // returned false, so x + 1 is never read out of range.
              Element temp = mElements[x, y];
              mElements[x, y] = mElements[x + 1, y];
              mElements[x + 1, y] = temp;

              if (HasTriplet(x, y, mElements[x, y].mTripletRole.cascadetype) ||
                  HasTriplet(x + 1, y, mElements[x + 1, y].mTripletRole.cascadetype))
              {
                hintElements.Add(mElements[x, y]);
                hintElements.Add(mElements[x + 1, y]);
                moveLeft = true;
              }

              mElements[x + 1, y] = mElements[x, y];
              mElements[x, y] = temp;
            }
          }
        }

        if (ElemCanSwap(x, y + 1))
        {
          if (hasTripletElement || HasTripletElement(x, y + 1))
          {
            if (!HasCurtain(x, y, x, y + 1))
            {
              Element temp = mElements[x, y];
              mElements[x, y] = mElements[x, y + 1];
              mElements[x, y + 1] = temp;

              if (HasTriplet(x, y, mElements[x, y].mTripletRole.cascadetype) ||
                  HasTriplet(x, y + 1, mElements[x, y + 1].mTripletRole.cascadetype))
              {
                hintElements.Add(mElements[x, y]);
                hintElements.Add(mElements[x, y + 1]);
                moveLeft = true;
              }

              mElements[x, y + 1] = mElements[x, y];
              mElements[x, y] = temp;
            }
          }
        }
      }
    }

    return moveLeft;
  }

  /// <summary>
  /// cache element
  /// </summary>
  /// <param name="elem"></param>
  public void AddElementCache(Element elem)
  {
    if (elem == null)
      return;
    // Null is ignored. CreateElement only takes cached elements that are not moving.
    mElementsCache.Add(elem);
  }

  /// <summary>
  /// schedule item
  /// </summary>
  /// <param name="interval"></param>
  /// <param name="repeat"></param>
  /// <param name="cb"></param>
  /// <returns></returns>
  public int Schedule(float interval, int repeat, LuaInterface.LuaFunction cb)
  {
    // The returned id is what UnSchedule takes. The item waits in mAddSchedules and starts
    // counting in the next Update, after interval seconds of real time.
    ScheduleItem theItem = new ScheduleItem();
    theItem.valid = true;
    theItem.id = mScheduleSeed;
    mScheduleSeed++;
    theItem.interval = interval;
    theItem.remain = interval;
    theItem.repeat = repeat;
    theItem.cb = cb;

    mAddSchedules.Add(theItem);

    return theItem.id;
  }

  public void UnSchedule(int id)
  {
    // Marks the item invalid. The next Update removes it and disposes its function.
    foreach (ScheduleItem item in mSchedules)
    {
      if (item.id == id)
      {
        item.valid = false;
        break;
      }
    }

    foreach (ScheduleItem item in mAddSchedules)
    {
      if (item.id == id)
      {
        item.valid = false;
        break;
      }
    }
  }

  /// <summary>
  /// set score label
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="score"></param>
  public void SetScore(int x, int y, int score)
  {
    // A second score at a cell with a showing label is added to it, so 50 followed by 30 shows 80.
    // Otherwise an idle label is reused, or a new one is created under mapForground.
    ScoreItem theItem = null;

    // 找连击元素
    foreach (ScoreItem item in mScoreItems)
    {
      if (item.valid && item.x == x && item.y == y)
      {
        theItem = item;

        score = theItem.score + score;
        break;
      }
    }

    // 无连击元素
    if (theItem == null)
    {
      // 找无效元素
      foreach (ScoreItem item in mScoreItems)
      {
        if (!item.valid)
        {
          item.valid = true;
          theItem = item;
          break;
        }
      }
    }

    GameObject goParent = null;
    if (theItem == null)
    {
      goParent = new GameObject();
      goParent.transform.parent = mapForground;
      goParent.transform.localScale = Vector3.one;

      GameObject go = Instantiate(scorePrefab) as GameObject;
      go.transform.parent = goParent.transform;
      go.transform.localScale = Vector3.one;

      theItem = new ScoreItem();
      theItem.label = go.GetComponent<UILabel>();
      theItem.ani = go.GetComponent<Animator>();
      mScoreItems.Add(theItem);
    }
    else
    {
      goParent = theItem.label.transform.parent.gameObject;
      goParent.SetActive(true);
    }

    theItem.valid = true;
    theItem.x = x;
    theItem.y = y;
    theItem.score = score;

    // Restarts the animation from its first frame, and Update(0) applies that frame at once.
    theItem.ani.Play("score", 0, 0.0f);
    theItem.ani.Update(0.0f);

    Vector2 gridPos = GetPos(x, y);
    // The label sits half a cell in +x and -y from the cell centre.
    gridPos.x += gridSize * 0.5f;
    gridPos.y -= gridSize * 0.5f;
    goParent.transform.localPosition = new Vector3(gridPos.x, gridPos.y, 0);
    string text = string.Format("{0}", score);
    if (theItem.label.text != text)
    {
      theItem.label.text = text;
    }
  }

  public void BattleWin(int score, int star, string rewards)
  {
    // 战胜
    UM.FinishLevel();
    Dictionary<string, string> param = new Dictionary<string, string>();
    // The event uses lastSceneid, so it must run before lastSceneid is zeroed below.
    param.Add("level", lastSceneid.ToString());
    UM.Event("battle_score", param, score);
    UM.Event("battle_star", param, star);

    param.Clear();
    param.Add("star", star.ToString());
    UM.Event("battle", param, GameController.lastSceneid);

    GameController.loseCnt = 0;
    GameController.lastSceneid = 0;

    BattleScore = score;
    BattleStar = star;
    BattleResult = true;
    isActive = false;
    mRewards = rewards;

    RootAnimator.enabled = true;

    // The win panel is created one second later by method name, after the root animator has had
    // time to play.
    Invoke("BattleWinLateCall", 1.0f);
  }

  void BattleWinLateCall()
  {
    GameObject go = ResourceManager.inst.InstantiatePrefab("gui/battle_win", transform.parent);
    BattleWin battleWin = go.transform.Find("script").GetComponent<BattleWin>();
    battleWin.SetInfo(SceneID, BattleScore, BattleStar, mRewards);
  }

  public void BattleLose(int goal0, int goal1, int goal2, int goal3)
  {
    // Each goal value prints as the whole part, a dot and the remainder of 100. For example 1250
    // gives "12.50" and 1205 gives "12.5". A value of -1 gives an empty string.
    string goalValue0 = goal0 == -1 ? string.Empty : (goal0 / 100) + "." + (goal0 % 100);
    string goalValue1 = goal1 == -1 ? string.Empty : (goal1 / 100) + "." + (goal1 % 100);
    string goalValue2 = goal2 == -1 ? string.Empty : (goal2 / 100) + "." + (goal2 % 100);
    string goalValue3 = goal3 == -1 ? string.Empty : (goal3 / 100) + "." + (goal3 % 100);
    // 战败
    UM.FailLevel();
    Dictionary<string, string> param = new Dictionary<string, string>();
    param.Add("goal0", goalValue0);
    param.Add("goal1", goalValue1);
    param.Add("goal2", goalValue2);
    param.Add("goal3", goalValue3);
    UM.Event("battle_goal", param, GameController.lastSceneid);

    //玩家失败次数+1
    ++GameController.loseCnt;
    BattleScore = 0;
    BattleResult = false;
    isActive = false;

    RootAnimator.enabled = true;

    Invoke("BattleLoseLateCall", 1.0f);
  }

  void BattleLoseLateCall()
  {
    ResourceManager.inst.InstantiatePrefab("gui/battle_lose", transform.parent);
  }

  public void BattleContinue()
  {
    // Stops the board and opens the panel for buying more steps.
    isActive = false;
    ResourceManager.inst.InstantiatePrefab("gui/buystep", transform.parent);
  }

  public void RestartGame()
  {

  }

  public int GetItemID()
  {
    // Returns 0 when no item is in use.
    if (m_useItem == null)
      return 0;

    return m_useItem.itemid;
  }

  public bool IsUseItem()
  {
    return !(m_useItem == null);
  }

  public void ClearUseItem()
  {
    if (m_useItem != null)
    {
      m_useItem.Clear();
    }

    m_useItem = null;
  }

  //技能道具
  public void UseItemOnElement(int itemid, LuaInterface.LuaFunction cb)
  {
    // Ignored before the battle is active. Any earlier item is cleared. While this item is set,
    // IDLE sends the held cell to cb instead of reading swap input.
    if (isActive == false)
      return;

    if (m_useItem != null)
    {
      m_useItem.Clear();
    }

    m_useItem = new UseItemInfo();
    m_useItem.itemid = itemid;
    m_useItem.cb = cb;
    m_useItem.useOnElement = true;
    mNewSwap = true;
  }

  //换位道具
  public void UseItemOnSwap(int itemid, LuaInterface.LuaFunction cb)
  {
    // The next swap is offered to cb first. A true result from cb keeps the swap without a match
    // check.
    if (isActive == false)
      return;

    if (m_useItem != null)
    {
      m_useItem.Clear();
    }

    m_useItem = new UseItemInfo();
    m_useItem.itemid = itemid;
    m_useItem.cb = cb;
    m_useItem.useOnSwap = true;
  }

  public void ConsumeItem(int itemid)
  {
    if (SqliteManager.Instance == null)
      return;

    // The item is booked against the current battle log id.
    ItemManager.UseItem(transform.parent.transform.parent, itemid, BattleID);
  }

  /// <summary>
  /// The log's spendTime receives the current Unix time. addStar is set only on a win that beats
  /// the stored stars.
  /// </summary>
  public void ConsumeBattle()
  {
    if (SqliteManager.Instance == null)
      return;
    BattleLog battleLog = new BattleLog();
    battleLog.id = BattleID;
    battleLog.gameID = SceneID;
    battleLog.score = BattleScore;
    battleLog.star = BattleStar;
    battleLog.result = BattleResult ? 1 : 0;
    battleLog.step = BattleStep;
    battleLog.spendTime = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));

    Battle battle = BattleManager.GetBattleByLevel(SceneID);
    int starOld = battle == null ? (ObscuredInt)0 : battle.star;

    if (BattleResult && (battleLog.star > starOld))
    {
      battleLog.addStar = battleLog.star - starOld;
    }

    SqliteManager.Instance.UpdateBattleLogData(battleLog);
    Console.print("save battle log!!");

    // A win on a scene with no stars yet sets isFirstWin. Beating the user's current level raises
    // it by one, up to MAX_STAGE_NUM, and marks whether the next world can be unlocked.
    if (BattleResult)
    {
      if (starOld == 0)
      {
        isFirstWin = true;
      }

      int maxMapID = MainController.getLevelByMapID(SceneID);
      if (maxMapID == UserModel.level)
      {
        if (maxMapID < UserModel.MAX_STAGE_NUM)
        {
          SqliteManager.Instance.UpdateLevel(maxMapID + 1);
          isLevelUp = true;
          if (WorldMapDataManager.CanUnlock(UserModel.OpenWorldID + 1))
          {
            isShowWorldUnlock = true;
          }
        }
        else
        {
          SqliteManager.Instance.UpdateLevel(maxMapID);
        }
      }
    }
  }

  public void Freeze()
  {
    mFreezeCount += 1;
  }

  public void UnFreeze()
  {
    // Extra UnFreeze calls stop at zero and don't carry over into later Freeze calls.
    mFreezeCount -= 1;
    if (mFreezeCount < 0)
    {
      mFreezeCount = 0;
    }
  }

  public void SetAccSpeed(float speed)
  {
    mAccSpeed = speed;
  }

  public void OnBattleGoal()
  {
    OpenPanelEvent ope = new OpenPanelEvent();
    ope.eventName = ModuleEvent.OPEN_PANEL;
    ope.path = "battle_goal";
    EventDispatcher.Instance().DispatchEvent(ope);
  }

  public UISpriteAnimation PlaySpriteAnimation(int x, int y, UIAtlas atlas, string animation)
  {
    // Idle animations are reused only for the same atlas. A reused one is restarted and loses its
    // old callback, and a new one is created with looping off.
    mHasSpriteAnimation = true;

    SpriteAnimationItem empty = null;
    foreach (SpriteAnimationItem item in mSpriteAnimations)
    {
      if (!item.active && item.atlas == atlas)
      {
        empty = item;
        break;
      }
    }

    if (empty != null)
    {
      empty.active = true;

      UISpriteAnimation ani = empty.ani;
      ani.framesPerSecond = 20;
      ani.transform.localPosition = GetPos(x, y);
      ani.gameObject.SetActive(true);
      ani.mCallback = null;

      ani.namePrefix = animation;
      ani.ResetToBeginning();
      ani.Play(0f);
      return ani;
    }

    GameObject go = new GameObject();
    go.transform.parent = TheEffectBorad;
    go.transform.localPosition = GetPos(x, y);
    go.transform.localScale = Vector3.one;

    UISprite sprite = go.AddComponent<UISprite>();
    sprite.atlas = atlas;

    UISpriteAnimation spriteAni = go.AddComponent<UISpriteAnimation>();
    spriteAni.framesPerSecond = 20;
    spriteAni.namePrefix = animation;
    // If no sprite starts with the given name, the prefix is cleared.
    if (spriteAni.frames == 0)
      spriteAni.namePrefix = "";
    spriteAni.loop = false;

    SpriteAnimationItem newItem = new SpriteAnimationItem();
    newItem.active = true;
    newItem.ani = spriteAni;
    newItem.atlas = atlas;
    mSpriteAnimations.Add(newItem);

    return spriteAni;
  }

  public void UpdateSpriteAnimation()
  {
    // Hides animations that stopped or have zero length. The flag is cleared once none are left
    // playing.
    bool finish = true;

    if (mSpriteAnimations.Count > 0 && mHasSpriteAnimation)
    {
      foreach (SpriteAnimationItem item in mSpriteAnimations)
      {
        if (!item.active)
        {
          continue;
        }

        if ((!item.ani.isPlaying) || (item.ani.duration == 0f) )
        {
          item.ani.gameObject.SetActive(false);
          item.active = false;
        }
        else
        {
          finish = false;
        }
      }
    }

    if (finish)
    {
      mHasSpriteAnimation = false;
    }
  }

  public void GoalAnimation(int x, int y, TripletRole role)
  {
    // Finds which goal slot this role feeds. In step mode that is the current goal, and otherwise
    // it is the first goal with the same type and role. Nothing flies for a role with no goal, or
    // for a slot below 4 whose count is already used up.
    int i = 0;
    if (MainController.goalType == GOALTYPE.G_TYPE_STEP)
    {
      GOAL _goal = BattleUI.instObj.GetCurrentGoal();
      if (_goal == null)
      {
        return;
      }
      if (_goal.type != role.type || _goal.role != role.role)
      {
        return;
      }

      i = BattleUI.instObj.currentGoalIndex - 1;
    }
    else
    {
      List<GOAL> _goalList = MainController.goalList;
      for (; i < _goalList.Count; i++)
      {// 目标计数 
        GOAL _goal = _goalList[i];
        if (_goal.type == role.type && _goal.role == role.role)
        {
          break;
        }
      }

      if (i == _goalList.Count)
      {
        return;
      }
    }

    if (i < 4)
    {
      if (BattleUI.instObj.goalNum[i] <= 0)
      {
        return;
      }
    }

    GoalAnimationItem emptyItem = null;
    // Fly objects are pooled by role uid. An inactive one is reused before a new one is built.
    foreach (GoalAnimationItem item in mGoalAnimations)
    {
      if (!item.obj.activeSelf && item.roleuid == role.uid)
      {
        emptyItem = item;
        break;
      }
    }

    Vector2 gridPos = GetPos(x, y);

    GameObject go = null;
    if (emptyItem != null)
    {
      go = emptyItem.obj;
      go.SetActive(true);
    }
    else
    {
      go = new GameObject();
      go.transform.parent = TheEffectBorad;
      go.transform.localScale = Vector3.one;

      GameObject goRole = Instantiate(_goalMove) as GameObject;
      goRole.transform.parent = go.transform;

      UISprite sprRole = goRole.GetComponent<UISprite>();
      sprRole.atlas = role.atlas;

      // For an ice goal, the sprite is replaced with a fixed sprite from the "atlas/newgui" atlas.
      if (MainController.goalList[i].type == (int)GOALTYPE.G_TYPE_ICE)
      {
        sprRole.atlas = ResourceManager.inst.LoadComponent<UIAtlas>("atlas/newgui");
        sprRole.spriteName = "role08";
      }

      GoalAnimationItem item = new GoalAnimationItem();
      item.obj = go;
      item.roleuid = role.uid;
      mGoalAnimations.Add(item);

      emptyItem = item;
    }

    // The icon starts at a random point within one cell of the cell centre.
    Vector2 offsetV2 = UnityEngine.Random.insideUnitCircle * gridSize;
    go.transform.localPosition = new Vector3(gridPos.x + offsetV2.x, gridPos.y + offsetV2.y, 0);
    go.transform.localScale = Vector3.one;

    Vector3 goalPos = BattleUI.instObj._SceneGoal[i].transform.Find("ballooonbg/goal").transform.position;
    Vector3[] path = new Vector3[3];
    path[0] = go.transform.position;

    Vector3 midLine = goalPos - path[0];
    float len = midLine.magnitude;
    midLine.Normalize();

    Vector3 normal = Vector3.Cross(midLine, Vector3.forward);
    Vector3 normalV = normal.normalized;
    // The curve's middle point is pushed sideways by up to 0.2 × len / 1.5. For a 600-unit flight
    // that is ±80.
    float threshold = 0.2f * len / 1.5f;

    Vector3 middlePos = path[0] + midLine * len * 0.5f +
        normalV * UnityEngine.Random.Range(-threshold, threshold);

    path[1] = middlePos;
    path[2] = goalPos;
    Hashtable args = new Hashtable();
    args.Add("easeType", iTween.EaseType.easeOutExpo);
    // Each goal animation started this frame gets 0.1 s more, because mGoalCount counts up until
    // LateUpdate resets it.
    args.Add("time", 1f + (mGoalCount++) * 0.1f);
    args.Add("path", path);
    args.Add("loopType", "none");
    args.Add("oncomplete", "OnReachGoal");
    args.Add("oncompleteparams", go);
    args.Add("oncompletetarget", this.gameObject);
    iTween.MoveTo(go, args);
  }

  public void OnReachGoal(GameObject obj)
  {
    obj.SetActive(false);
  }

  void UpdateScoreFlyAnimation()
  {
    // Aims each flying point at the cat's current position every frame. Points whose "pointend"
    // animation has finished are hidden, and their finish handlers cleared.
    foreach (PointAnimationItem item in mPointAnimations)
    {
      if (item.obj.activeSelf)
      {
        Animator ani = item.ani;
        AnimatorStateInfo state = ani.GetCurrentAnimatorStateInfo(0);
        if ( state.normalizedTime >=1 && state.IsName("pointend") )
        {
          item.tw.onFinished.Clear();//停止执行
          item.obj.SetActive(false);
          continue;
        }

        Vector3 catPos = TheEffectBorad.InverseTransformPoint(CatAnimator.transform.position);
        item.tw.to = catPos;
      }
    }
  }

  /// <summary>
  /// 添加积分飞行动画
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="score"></param>
  public void AddScoreFlyPoint(int x, int y, int score)
  {
    // Loads the point prefab on first use and reuses hidden points. The flight time is distance /
    // 1000, so 500 units takes 0.5 s.
    if (mPointEffect == null)
      mPointEffect = ResourceManager.inst.LoadPrefab("effect/point");

    GameObject theObj = null;
    PointAnimationItem theItem = null;

    foreach (PointAnimationItem item in mPointAnimations)
    {
      if (!item.obj.activeSelf)
      {
        theObj = item.obj;
        theObj.SetActive(true);
        item.ani.Play("point", 0, 0);
        theItem = item;
        break;
      }
    }

    if (theObj == null)
    {
      theObj = Instantiate(mPointEffect) as GameObject;
      theObj.transform.parent = TheEffectBorad;
      theObj.transform.localScale = Vector3.one;

      PointAnimationItem item = new PointAnimationItem();
      item.obj = theObj;
      item.ani = theObj.GetComponent<Animator>();
      mPointAnimations.Add(item);
      theItem = item;
    }

    theObj.transform.localPosition = GetPos(x, y);
    
    //计算猫的位置
    Vector3 catpos = TheEffectBorad.InverseTransformPoint(CatAnimator.transform.position);
    float dis = (catpos - theObj.transform.localPosition).magnitude;//两点距离
    TweenPosition tp = TweenPosition.Begin(theObj, dis / 1000f, catpos);
    theItem.tw = tp;

    // On arrival the point plays "pointend" and its score is added to mFlyScore. getScoreRange
    // turns the total into the progress value. The cat face plays only when its animation has
    // finished or not yet started.
    EventDelegate.Add(tp.onFinished, delegate()
    {
      theItem.ani.Play("pointend", 0, 0);

      mFlyScore += score;
      object[] args = getScoreRange.Call(mFlyScore);
      float res = Convert.ToSingle(args[0]);
      BattleUI.instObj.SetScorePrograss(res);

      //猫的状态切换
      float catAniTime = CatAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;

      if (catAniTime >= 1.0f || catAniTime == 0.0f)
      {
        CatAnimator.enabled = true;
        CatAnimator.Play("catface", 0, 0);
      }
    });
  }

  public void SetRoleAnimation(string animation)
  {
    MainRole.Play(animation);
  }

  public void SetBossAnimation(string animation)
  {
    BossRole.Play("boss" + UserModel.currentWorldMap +animation);
  }

  struct EffectResource
  {
    public string res;
    public bool autoFreeze;
  }

  public static void EffectPreload(int effectid, string animation, bool freezeOnPlay)
  {
    // The first registration for an id wins, and later calls are ignored.
    if (mEffectResources.ContainsKey(effectid))
    {
      return;
    }

    EffectResource re = new EffectResource();
    re.res = animation;
    re.autoFreeze = freezeOnPlay;
    mEffectResources.Add(effectid, re);
  }

  public U3DAnimationItem GetEffect(int id)
  {
    // Returns null for an unknown id and for an instance that has finished.
    U3DAnimationItem item = null;
    foreach (U3DAnimationItem i in mU3DAnimations)
    {
      if (i.id == id)
      {
        item = i;
        break;
      }
    }

    if (item == null || !item.active)
      return null;
    return item;
  }

  private void ResetEffectAnimation(Transform obj)
  {
    // Restarts the instance's Animator state, sprite animation and particle system, whichever of
    // them it has.
    Animator ani = obj.GetComponent<Animator>();
    if (ani != null)
    {
      AnimatorStateInfo info = ani.GetCurrentAnimatorStateInfo(0);
      ani.Play(info.fullPathHash, 0, 0.0f);
    }

    UISpriteAnimation spriteani = obj.GetComponent<UISpriteAnimation>();
    if (spriteani != null)
    {
      spriteani.ResetToBeginning();
      spriteani.Play(0.0f);
    }

    ParticleSystem particle = obj.GetComponent<ParticleSystem>();
    if (particle != null)
    {
      particle.time = 0.0f;
      particle.Play();
    }
  }

  private void ResetEffect(Transform effect)
  {
    // Resets the effect and then each child in turn, so the whole hierarchy starts over.
    ResetEffectAnimation(effect);

    for (int i = 0; i < effect.childCount; i++)
    {
      Transform child = effect.GetChild(i);
      ResetEffect(child);
    }
  }

  /// <summary>
  /// play effect animation
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="effectid"></param>
  /// <param name="angle"></param>
  /// <param name="cb"></param>
  /// <returns></returns>
  public int EffectAnimation(float x, float y, int effectid, float angle, LuaInterface.LuaFunction cb)
  {
    // For an unknown id, or a prefab that fails to load, cb runs at once and is disposed, and -1
    // is returned. Otherwise an idle instance of the same effect is reused, or a new one is made,
    // and its id is returned for the Effect* calls.
    UIEventListener.targetFrameRate = -1;

    EffectResource resource;
    if (!mEffectResources.TryGetValue(effectid, out resource))
    {
      if (cb != null)
      {
        cb.Call();
        cb.Dispose();
      }
      return -1;
    }

    GameObject src =null;
    if (!mPreloadEffects.TryGetValue(effectid, out src))
    {
      src = ResourceManager.inst.LoadPrefab(resource.res);
      if (src != null)
      {
        mPreloadEffects.Add(effectid, src);
      }
      else
      {
        if (cb != null)
        {
          cb.Call();
          cb.Dispose();
        }
        return -1;
      }
    }
    
    // An auto-freeze effect holds input until it ends or is stopped.
    if (resource.autoFreeze)
    {
      Freeze();
    }

    mHasEffectAnimation = true;

    GameObject go = null;
    U3DAnimationItem item = null;
    foreach (U3DAnimationItem u3dItem in mU3DAnimations)
    {
      if (!u3dItem.active && u3dItem.effectid == effectid)
      {
        item = u3dItem;
        go = u3dItem.obj;
        item.callback = cb;
        item.active = true;
        ResetEffect(go.transform);
        go.SetActive(true);
        break;
      }
    }

    if (go == null)
    {
      int id = mAniIDSeed;
      mAniIDSeed += 1;

      go = Instantiate(src) as GameObject;
      go.transform.parent = TheEffectBorad;

      item = new U3DAnimationItem();
      item.id = id;
      item.active = true;
      item.obj = go;
      item.callback = cb;
      item.effectid = effectid;
      mU3DAnimations.Add(item);

      Animator animator = go.GetComponent<Animator>();
      UISpriteAnimation spriteAni = go.GetComponent<UISpriteAnimation>();
      // When the prefab has both an Animator and a sprite animation, whichever runs longer decides
      // when the effect is finished.
      if (animator != null && spriteAni != null)
      {
        if (animator.HasState(0, 0))
        {
          AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
          if (info.length > spriteAni.duration)
          {
            item.ani = animator;
          }
          else
          {
            item.spani = spriteAni;
          }
        }
        else
        {
          item.spani = spriteAni;
        }
      }
      else if (animator != null)
      {
        item.ani = animator;
      }
      else
      {
        item.spani = spriteAni;
      }
    }

    // An EffectTime component sets a hold time. Without one, a reused instance keeps whatever hold
    // time it had before.
    EffectTime time = go.GetComponent<EffectTime>();
    if (time != null)
    {
      item.holdtime = time.duration;
    }
    
    //特技朝向 角度与动画反闭合
    go.transform.localPosition = new Vector3(x, y, 0.0f);
    // The prefab points the opposite way, so 180 degrees is added. An angle of 0 turns the
    // instance by 180.
    go.transform.localRotation = Quaternion.Euler(0, 0, angle + 180f);
    go.transform.localScale = Vector3.one;

    return item.id;
  }

  /// <summary>
  /// effect follow
  /// </summary>
  /// <param name="id"></param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  public void EffectFollow(int id, int x, int y)
  {
    // Stores the element's guid. UpdateEffectFollow then moves the effect to that element's root
    // every LateUpdate.
    U3DAnimationItem item = GetEffect(id);
    if (item == null)
      return;

    Element elem = GetElement(x, y);
    if (elem == null)
      return;

    item.followid = elem.mGuid;
  }

  /// <summary>
  /// effect move
  /// </summary>
  /// <param name="id"></param>
  /// <param name="duration"></param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  public void EffectMove(int id, float duration, float x, float y)
  {
    U3DAnimationItem item = GetEffect(id);
    if (item == null)
      return;

    GameObject go = item.obj;
    // Each tween is kept in modifies. The effect cannot finish while any of them is still enabled.
    item.modifies.Add(TweenPosition.Begin(go, duration, new Vector3(x, y, 0.0f)));
  }

  public void EffectSpringMove(int id, float strength, float x, float y)
  {
    U3DAnimationItem item = GetEffect(id);
    if (item == null)
      return;

    GameObject go = item.obj;
    item.modifies.Add(SpringPosition.Begin(go, new Vector3(x, y, 0.0f), strength));
  }

  public void EffectRotation(int id, float duration, int angle)
  {
    U3DAnimationItem item = GetEffect(id);
    if (item == null)
      return;

    GameObject go = item.obj;
    item.modifies.Add(TweenRotation.Begin(go, duration, Quaternion.AngleAxis(angle, Vector3.forward)));
  }

  public void EffectScale(int id, float duration, float scale)
  {
    U3DAnimationItem item = GetEffect(id);
    if (item == null)
      return;

    GameObject go = item.obj;
    item.modifies.Add(TweenScale.Begin(go, duration, new Vector3(scale, scale, scale)));
  }

  public void EffectAlpha(int id, float duration, float apha)
  {
    U3DAnimationItem item = GetEffect(id);
    if (item == null)
      return;

    GameObject go = item.obj;
    item.modifies.Add(TweenAlpha.Begin(go, duration, apha));
  }

  public void EffectHold(int id, float duration)
  {
    U3DAnimationItem item = GetEffect(id);
    if (item == null)
      return;
    item.holdtime = duration;
  }

  public void EffectStop(int id)
  {
    // Unlike a natural finish, the callback is disposed here without being called.
    U3DAnimationItem item = GetEffect(id);
    if (item == null)
      return;
    Destroy(item.obj);
    item.active = false;
    // The destroyed object is not pooled again, and an auto-freezing effect releases its freeze.
    mU3DAnimations.Remove(item);
    EffectResource resource;
    if (mEffectResources.TryGetValue(item.effectid, out resource) && resource.autoFreeze)
    {
      UnFreeze();
    }
    if (item.callback != null)
    {
      item.callback.Dispose();
      item.callback = null;
    }
  }

  public bool HasEffectAnimation()
  {
    return mHasEffectAnimation;
  }

  public void UpdateEffectFollow()
  {
    // Searches the whole grid for the followed guid each frame. The break leaves only the row
    // loop, and the scan of later rows goes on.
    if (!mHasEffectAnimation)
      return;

    foreach (U3DAnimationItem item in mU3DAnimations)
    {
      if (!item.active)
      {
        continue;
      }

      if (item.followid == 0)
      {
        continue;
      }

      for (int y = 0; y < 9; y++)
      {
        for (int x = 0; x < 9; x++)
        {
          Element elem = mElements[x, y];
          if (elem == null)
          {
            continue;
          }

          if (elem.mGuid == item.followid)
          {
            Transform parent = elem.gameObject.transform.parent;
            item.obj.transform.localPosition = parent.localPosition;
            break;
          }
        } // for x
      } // for y
    } // foreach
  }

  private bool IsAnimationStopped(U3DAnimationItem item)
  {
    // An Animator counts as stopped once its normalised time reaches 1. An instance with neither
    // component counts as stopped at once.
    if (item.ani != null)
    {
      AnimatorStateInfo info = item.ani.GetCurrentAnimatorStateInfo(0);
      if (Mathf.Clamp01(info.normalizedTime) == 1.0f)
        return true;
      return false;
    }

    if (item.spani != null)
    {
      return !item.spani.isPlaying;
    }
    return true;
  }

  public void UpdateEffectAnimation()
  {
    if (!mHasEffectAnimation)
      return;

    bool finish = true;

    // Walks a copy of the list, so a callback that starts or stops an effect does not change the
    // list being walked.
    foreach (U3DAnimationItem item in mU3DAnimations)
    {
      mU3DAnimationsAdd.Add(item);
    }

    foreach (U3DAnimationItem item in mU3DAnimationsAdd)
    {
      if (!item.active)
      {
        continue;
      }

      if (item.holdtime > 0)
      {
        item.holdtime -= RealTime.deltaTime;
      }

      // An instance finishes when its hold time is used up, its animation has stopped and no tween
      // is still running. Finishing releases its freeze, then calls and disposes its callback.
      if (item.holdtime <= 0f && IsAnimationStopped(item))
      {
        bool modifyRunning = false;
        foreach (Behaviour beh in item.modifies)
        {
          if (beh.enabled)
          {
            modifyRunning = true;
          }
        }

        if (!modifyRunning)
        {
          item.obj.gameObject.SetActive(false);
          item.active = false;

          EffectResource resource;
          if (mEffectResources.TryGetValue(item.effectid, out resource) && resource.autoFreeze)
          {
            UnFreeze();
          }

          if (item.callback != null)
          {
            item.callback.Call();
            item.callback.Dispose();
            item.callback = null;
          }
        }
        else
        {
          finish = false;
        }
      }
      else
      {
        finish = false;
      }
    }

    // An effect added during this pass keeps the flag set for another frame.
    if (mU3DAnimationsAdd.Count != mU3DAnimations.Count)
    {
      finish = false;
    }

    mU3DAnimationsAdd.Clear();

    if (finish)
    {
      mHasEffectAnimation = false;
    }
  }

  public void EffectLinkPos(string name, out float outx, out float outy)
  {
    // Writes zeros when no object has that name.
    outx = 0f;
    outy = 0f;

    GameObject obj = GameObject.Find(name);
    if (obj == null)
    {
      return;
    }

    Vector3 boardPos = TheEffectBorad.InverseTransformPoint(obj.transform.position);
    outx = boardPos.x;
    outy = boardPos.y;
  }

  ///////////////////////////////////////////////////////////////////////////////
  // 输入系统
  ///////////////////////////////////////////////////////////////////////////////
  private void UpdateTouchPos(Vector3 touchPos)
  {
    // Converts a screen point into board-local pixels through the UI camera.
    Vector3 click_pos = uiCamera.ScreenToWorldPoint(touchPos);
    Vector3 board_pos = TheBoard.InverseTransformPoint(click_pos);
    touchPosition = board_pos;
  }

  private bool ValidTouchPosition(Vector3 pos)
  {
    // Writes the cell under pos to mouseClickX and mouseClickY, or -1 when the cell is off the
    // board, not swappable or not in _holeGrids. Example: (200, 90) gives cell (2, 1).
    mouseClickY = -1;
    mouseClickX = -1;

    if (pos.x >= 0 && pos.y >= 0)
    {
      int x = (int)pos.x / gridSize;
      int y = (int)pos.y / gridSize;

      if (x < 9 && y < 9)
      {
        bool found = CanSwap(x, y);
        if (found)
        {
          if (_holeGrids != null)
          {
            found = false;
            foreach (Vector2 gridPos in _holeGrids)
            {
              if (gridPos.x == x && gridPos.y == y)
              {
                found = true;
                break;
              }
            }
          }
          if (found)
          {
            mouseClickX = x;
            mouseClickY = y;
          }
        }
      }
    }

    if (mouseClickX == -1 || mouseClickY == -1)
      return false;
    return true;
  }

  private bool CheckTouch(TouchSource sTouch, bool motion)
  {
    // For a drag, the line from the press to the current point is walked one unit at a time. The
    // method returns true at the first valid cell other than the pressed one and stops at the
    // first invalid point. mouseClickX and mouseClickY are left on the last cell tested.
    if (motion)
    {
      Vector3 diffPos = touchPosition - sTouch.position;
      int diffLen = (int)diffPos.magnitude;
      diffPos = diffPos.normalized;
      for (int i = 0; i <= diffLen; ++i)
      {
        Vector3 curPos = sTouch.position + i * diffPos;
        if (ValidTouchPosition(curPos))
        {
          if (mouseClickX != sTouch.mouseAX || mouseClickY != sTouch.mouseAY)
          {
            return true;
          }
        }
        else
        {
          break;
        }
      }
    }
    else
    {
      if (ValidTouchPosition(touchPosition))
      {
        if (mouseClickX != sTouch.mouseAX || mouseClickY != sTouch.mouseAY)
        {
          return true;
        }
      }
    }
    return false;
  }

  private bool UpdateSwap(TouchSource info)
  {
    // Fills mSwapping from the stored press (A) and the current cell (B), and keeps it only if
    // IsLegalSwap accepts it.
    int diffX = info.mouseAX - mouseClickX;
    int diffY = info.mouseAY - mouseClickY;
    if (Mathf.Abs(diffX) <= 1 && Mathf.Abs(diffY) <= 1)
    {
      mSwapping.elementAx = info.mouseAX;
      mSwapping.elementAy = info.mouseAY;
      mSwapping.elementBx = mouseClickX;
      mSwapping.elementBy = mouseClickY;
      if (IsLegalSwap())
      {
        return true;
      }
    }

    return false;
  }

  private bool UpdateSwap()
  {
    // On a new touch, checks whether the tap is on a neighbour of a stored press, which lets
    // tap-then-tap make a swap.
    foreach (KeyValuePair<int, TouchSource> pair in mTouchs)
    {
      TouchSource pressedInfo = pair.Value;
      if (CheckTouch(pressedInfo, false) && UpdateSwap(pressedInfo))
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// update control input
  /// </summary>
  private void UpdateInput()
  {
    TouchSource  theTouch;

    // With a mouse, a press selects a cell only after a release (mNewSwap). Dragging with the
    // button down then completes the swap. After a release, clicking a neighbour while the
    // selection stands also completes it, because CheckTouch then tests just the click point.
    if (!Input.touchSupported)
    {
      if (Input.GetMouseButton(0))
      {
        UpdateTouchPos(Input.mousePosition);
      }

      if (mNewSwap)
      {
        if (!mSwapBegin && Input.GetMouseButton(0) && 
          ValidTouchPosition(touchPosition) )
        {
          mSingleTouch.position = touchPosition;
          mSingleTouch.mouseAX = mouseClickX;
          mSingleTouch.mouseAY = mouseClickY;
          mSwapping.Init();

          mSwapping.elementAx = mouseClickX;
          mSwapping.elementAy = mouseClickY;

          mNewSwap = false;
          mSwapBegin = true;
          SelectAt(mouseClickX, mouseClickY);
        }
      }

      if (Input.GetMouseButton(0) && mSwapBegin && CheckTouch(mSingleTouch, !mNewSwap))
      {
        if (CanSwap(mouseClickX, mouseClickY))
        {
          mSwapping.elementBx = mouseClickX;
          mSwapping.elementBy = mouseClickY;

          int diffX = mSwapping.elementAx - mSwapping.elementBx;
          int diffY = mSwapping.elementAy - mSwapping.elementBy;
          // A target more than one cell away drops the selection.
          if (Mathf.Abs(diffX) > 1 || Mathf.Abs(diffY) > 1)
          {
            mSwapBegin = false;
          }
          else
          {
            if (IsLegalSwap())
            {
              // 取消选中效果
              selectAnimation.SetActive(false);

              // A swap across a curtain is only nudged in SWAPTRYING, and the grid is not changed.
              if (!HasCurtain(mSwapping.elementAx, mSwapping.elementAy,
                  mSwapping.elementBx, mSwapping.elementBy))
              {
                SwapElements(mSwapping);
                mValidateSwap = true;
                PushState(BState.SWAPPING);
              }
              else
              {
                PushState(BState.SWAPTRYING);
              }
            }

            // The selection ends here whether or not the swap was legal.
            mouseClickY = -1;
            mouseClickX = -1;
            mSwapBegin = false;
          }
        }
        else
        {
          mSwapBegin = false;
        }
      }
    }
    else
    {
      int count = Input.touchCount;
      if (count <= 0)
        return;
      
      for (int i = 0; i < count; i++)
      {
        Touch touch = Input.GetTouch(i);
        switch (touch.phase)
        {
          // A new touch completes a swap with the stored press if it can. Otherwise a valid touch
          // replaces the stored press and selects its cell.
          case TouchPhase.Began:
          {
            UpdateTouchPos(touch.position);
            if(UpdateSwap())
            {
              selectAnimation.SetActive(false);

              if (!HasCurtain(mSwapping.elementAx, mSwapping.elementAy,
                  mSwapping.elementBx, mSwapping.elementBy))
              {
                SwapElements(mSwapping);
                mValidateSwap = true;
                PushState(BState.SWAPPING);
              }
              else
              {
                PushState(BState.SWAPTRYING);
              }

              mTouchs.Clear();
            }
            else if (ValidTouchPosition(touchPosition))
            {
              mTouchs.Clear();

              theTouch = new TouchSource();
              theTouch.mouseAX = mouseClickX;
              theTouch.mouseAY = mouseClickY;
              theTouch.position = touchPosition;
              mTouchs.Add(touch.fingerId, theTouch);

              SelectAt(mouseClickX, mouseClickY);
            }
            break;
          }

          case TouchPhase.Ended:
          case TouchPhase.Canceled:
          {
            // On release, a drag from the stored press to another cell tries the swap and clears
            // the press. A release on the same cell keeps the selection, and a release outside any
            // valid cell drops it.
            if (mTouchs.TryGetValue(touch.fingerId, out theTouch) )
            {
              UpdateTouchPos(touch.position);
              if (CheckTouch(theTouch, true))
              {
                if (UpdateSwap(theTouch))
                {
                  // 取消选中效果
                  selectAnimation.SetActive(false);

                  if (!HasCurtain(mSwapping.elementAx, mSwapping.elementAy,
                  mSwapping.elementBx, mSwapping.elementBy))
                  {
                    SwapElements(mSwapping);
                    mValidateSwap = true;
                    PushState(BState.SWAPPING);
                  }
                  else
                  {
                    PushState(BState.SWAPTRYING);
                  }
                }

                mTouchs.Clear();
              }
              else if (!ValidTouchPosition(touchPosition) )
              {
                mTouchs.Clear();
              }
            }
            break;
          }
        }// switch
      }// for
    }
  }




  #region 初始化地图
  void InitMapGrid(CMapInfo mapinfo, GameObject gridPrefab, int col, int row)
  {
    // Edge pieces next to an inner hole are narrowed to this width. At the board's outer border
    // they keep their prefab size.
    int gridOffset = 70;
    gridPrefab.transform.parent = mapGround;
    gridPrefab.transform.localPosition = GetPos(col, row);
    gridPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

    //判断上下左右路口与阻挡关系
    if (!mMapLayout[row,col].valid)//校正奇异点
    {
      // A hole tile hides each corner piece that touches an invalid neighbour. It also hides the
      // matching inner piece when both neighbours on that side are invalid.
      if (IsInvalid(col, row, DIR.TOP) || IsInvalid(col, row, DIR.LEFT))
      {
        gridPrefab.transform.GetChild(0).gameObject.SetActive(false);
      }
      if (IsInvalid(col, row, DIR.TOP) && IsInvalid(col, row, DIR.LEFT))
      {
        gridPrefab.transform.GetChild(4).gameObject.SetActive(false);
      }

      if (IsInvalid(col, row, DIR.TOP) || IsInvalid(col, row, DIR.RIGHT))
      {
        gridPrefab.transform.GetChild(1).gameObject.SetActive(false);
      }
      if (IsInvalid(col, row, DIR.TOP) && IsInvalid(col, row, DIR.RIGHT))
      {
        gridPrefab.transform.GetChild(5).gameObject.SetActive(false);
      }

      if (IsInvalid(col, row, DIR.BOTTOM) || IsInvalid(col, row, DIR.LEFT))
      {
        gridPrefab.transform.GetChild(2).gameObject.SetActive(false);
      }
      if (IsInvalid(col, row, DIR.BOTTOM) && IsInvalid(col, row, DIR.LEFT))
      {
        gridPrefab.transform.GetChild(6).gameObject.SetActive(false);
      }

      if (IsInvalid(col, row, DIR.BOTTOM) || IsInvalid(col, row, DIR.RIGHT))
      {
        gridPrefab.transform.GetChild(3).gameObject.SetActive(false);
      }
      if (IsInvalid(col, row, DIR.BOTTOM) && IsInvalid(col, row, DIR.RIGHT))
      {
        gridPrefab.transform.GetChild(7).gameObject.SetActive(false);
      }
    }
    else
    {
      // A valid tile hides the border piece toward each valid neighbour.
      if (!IsInvalid(col, row, DIR.TOP))
      {
        gridPrefab.transform.GetChild(1).gameObject.SetActive(false);
      }
      else if (row != 0)
      {
        UIWidget widget = gridPrefab.transform.GetChild(1).gameObject.GetComponent<UIWidget>();
        widget.width = gridOffset;
      }

      if (!IsInvalid(col, row, DIR.BOTTOM))
      {
        gridPrefab.transform.GetChild(2).gameObject.SetActive(false);
      }
      else if (row != 8)
      {
        UIWidget widget = gridPrefab.transform.GetChild(2).gameObject.GetComponent<UIWidget>();
        widget.width = gridOffset;
      }

      if (!IsInvalid(col, row, DIR.LEFT))
      {
        gridPrefab.transform.GetChild(3).gameObject.SetActive(false);
      }
      else if (col != 8)
      {
        UIWidget widget = gridPrefab.transform.GetChild(3).gameObject.GetComponent<UIWidget>();
        widget.width = gridOffset;
      }

      if (!IsInvalid(col, row, DIR.RIGHT))
      {
        gridPrefab.transform.GetChild(4).gameObject.SetActive(false);
      }
      else if (col != 0)
      {
        UIWidget widget = gridPrefab.transform.GetChild(4).gameObject.GetComponent<UIWidget>();
        widget.width = gridOffset;
      }

      //拐角
      if (!IsInvalid(col, row, DIR.TOP) || !IsInvalid(col, row, DIR.LEFT) || !IsInvalid(col, row, DIR.TOPLEFT))
      {
        gridPrefab.transform.GetChild(5).gameObject.SetActive(false);
      }
      if (!IsInvalid(col, row, DIR.TOP) || !IsInvalid(col, row, DIR.RIGHT) || !IsInvalid(col, row, DIR.TOPRIGHT))
      {
        gridPrefab.transform.GetChild(6).gameObject.SetActive(false);
      }
      if (!IsInvalid(col, row, DIR.BOTTOM) || !IsInvalid(col, row, DIR.LEFT) || !IsInvalid(col, row, DIR.BOTTOMLEFT))
      {
        gridPrefab.transform.GetChild(7).gameObject.SetActive(false);
      }
      if (!IsInvalid(col, row, DIR.BOTTOM) || !IsInvalid(col, row, DIR.RIGHT) || !IsInvalid(col, row, DIR.BOTTOMRIGHT))
      {
        gridPrefab.transform.GetChild(8).gameObject.SetActive(false);
      }
    }

    // Places a drop container one row below the cell and 28 units lower, kept per column.
    // MoveElement plays it when an element leaves that column.
    if (mapinfo.available == 3)
    {
      GameObject go = ResourceManager.inst.InstantiatePrefab("gui/icecreamdrop", mapForground);

      mIceContainer[col] = go.GetComponent<Animator>();
      Vector2 icePos = GetPos(col, row + 1);
      icePos.y -= 28.0f;
      go.transform.localPosition = icePos;
      go.transform.localScale = Vector3.one;
    }
  }

  void CreateMap()
  {
    UnityEngine.Texture texture = ResourceManager.inst.LoadTexture("Textures/littlebg1");

    //create the board
    for (int row = 0; row < boardSize; row++)
    {
      // Cells whose row and column share parity get the second texture, drawn at depth 2, which
      // gives a checkerboard.
      for (int col = 0; col < boardSize; col++)
      {
        CMapInfo map = mMapLayout[row, col];
        if (map.valid)
        {
          GameObject go;

          go = Instantiate(mapGrid) as GameObject;
        
          bool evenOne = false;
          if ((row % 2) == 0)
          {
            if ((col % 2) == 0)
            {
              evenOne = true;
            }
          }
          else
          {
            if ((col % 2) == 1)
            {
              evenOne = true;
            }
          }

          if (evenOne)
          {
            Transform theChild = go.transform.Find("inner");
            UITexture theTexture = theChild.GetComponent<UITexture>();
            theTexture.mainTexture = texture;
            theTexture.depth = 2;
          }


          InitMapGrid(map, go, col, row);
        }
      }
    }

    //创建空地图(无效点生成)
    for (int row = 0; row < boardSize; row++)
    {
      for (int col = 0; col < boardSize; col++)
      {
        CMapInfo map = mMapLayout[row, col];
        if (!map.valid)
        {
          GameObject go = Instantiate(mapEmptyGrid) as GameObject;
          InitMapGrid(map, go, col, row);
        }
      }
    }

    //设置可视区域
    int width = 9 * gridSize;
    int height = width + 2 * gridSize;
    UnityEngine.Texture2D maskTexture = new UnityEngine.Texture2D(width, height, UnityEngine.TextureFormat.Alpha8, false);
    UnityEngine.Color color = UnityEngine.Color.black;
    for (int line = 0; line < height; line++)
    {
      for (int px = 0; px < width; px++)
      {
        int cellX = px / gridSize;
        int cellY = line / gridSize;
        if (line == 0 || line == 10)
        {
          color.a = 0.0f;
          maskTexture.SetPixel(px, line, color);
        }
        else
        {
          // After the shift, the first cell band maps to row 9 and the last to row -1. Both are
          // off the board, so those bands are transparent. Columns are read mirrored: pixels 0 to
          // 77 test column 8.
          cellY -= 1;
          if (IsInvalid(9 - cellX - 1, 9 - cellY - 1))
          {
            color.a = 0.0f;
          }
          else
          {
            color.a = 1.0f;
          }

          maskTexture.SetPixel(px, line, color);
        }
      }
    }

    maskTexture.Apply();
    UIPanel panel = gamePane.GetComponent<UIPanel>();
    panel.clipTexture = maskTexture;
  }

  /// <summary>
  /// 居中
  /// </summary>
  public void CenterMapWidth()
  {
    // Counts empty columns from the x = 8 side and from the x = 0 side, then shifts every layer
    // and the clip by half the difference. Example: two empty columns on the x = 0 side and none
    // on the other give a shift of 78 units in +x.
    int invalidCountLeft = 0;
    for (int x = 8; x >= 0; x--)
    {
      bool invalid = true;
      for (int y = 0; y < 9; y++)
      {
        if (!IsInvalid(x, y))
        {
          invalid = false;
          break;
        }
      }

      if (invalid)
      {
        invalidCountLeft++;
      }
      else
      {
        break;
      }
    }

    int invalidCountRight = 0;
    for (int x = 0; x < 9; x++)
    {
      bool invalid = true;
      for (int y = 0; y < 9; y++)
      {
        if (!IsInvalid(x, y))
        {
          invalid = false;
          break;
        }
      }

      if (invalid)
      {
        invalidCountRight++;
      }
      else
      {
        break;
      }
    }

    int diff = invalidCountRight - invalidCountLeft;
    if (diff == 0)
    {
      return;
    }

    Vector3 center = new Vector3((diff * gridSize * 0.5f), 0, 0);
    TheTopBoard.localPosition = TheTopBoard.localPosition + center;
    TheBoard.localPosition = TheBoard.localPosition + center;
    TheBottomBoard.localPosition = TheBottomBoard.localPosition + center;
    mapGround.localPosition = mapGround.localPosition + center;
    mapForground.localPosition = mapForground.localPosition + center;
    TheEffectBorad.localPosition = TheEffectBorad.localPosition + center;

    UIPanel panel = gamePane.GetComponent<UIPanel>();
    panel.clipOffset = panel.clipOffset + new Vector2(center.x, 0);
  }

  public void CenterMapHeight()
  {
    // Works the same way for rows, but without the early return, so a zero difference adds a zero
    // shift.
    int invalidCountUp = 0;
    for (int y = 0; y < 9; y++)
    {
      bool invalid = true;
      for (int x = 0; x < 9; x++)
      {
        if (!IsInvalid(x, y))
        {
          invalid = false;
          break;
        }
      }

      if (invalid)
      {
        invalidCountUp++;
      }
      else
      {
        break;
      }
    }

    int invalidCountDown = 0;
    for (int y = 8; y >= 0; y--)
    {
      bool invalid = true;
      for (int x = 0; x < 9; x++)
      {
        if (!IsInvalid(x, y))
        {
          invalid = false;
          break;
        }
      }

      if (invalid)
      {
        invalidCountDown++;
      }
      else
      {
        break;
      }
    }

    int diff = invalidCountUp - invalidCountDown;
    Vector3 center = new Vector3(0, (diff * gridSize * 0.5f), 0);
    TheTopBoard.localPosition = TheTopBoard.localPosition + center;
    TheBoard.localPosition = TheBoard.localPosition + center;
    TheBottomBoard.localPosition = TheBottomBoard.localPosition + center;
    mapGround.localPosition = mapGround.localPosition + center;
    mapForground.localPosition = mapForground.localPosition + center;
    TheEffectBorad.localPosition = TheEffectBorad.localPosition + center;
    
    UIPanel panel = gamePane.GetComponent<UIPanel>();
    panel.clipOffset = panel.clipOffset + new Vector2(0, center.y);
  }
  #endregion

  ///////////////////////////////////////////////////////////////////////////////
  // 虹板状态变化
  ///////////////////////////////////////////////////////////////////////////////
  private List<BState> mStateQueue = new List<BState>();

  /// <summary>
  /// 添加状态
  /// </summary>
  /// <param name="state"></param>
  private void PushState(BState state)
  {
    // Ignores IDLE and a state equal to the last one queued. Only the tail is compared, so
    // [PLAYING, STORY] still accepts PLAYING. A state pushed onto an empty queue becomes current
    // at once and runs its entry work.
    if (state == BState.IDLE)
    {
      return;
    }

    if (mStateQueue.Count != 0)
    {
      if (mStateQueue[mStateQueue.Count - 1] == state)
      {
        return;
      }
    }
    else
    {
      theBoardState = state;
    }

    mStateQueue.Add(state);
  }

  /// <summary>
  /// 进入状态处理
  /// </summary>
  private void OnEnterState()
  {
    // Runs only when the setter sees a new state.
    switch (theBoardState)
    {
      case BState.SWAPTRYING:
      {
        // Both elements move 30% of the way toward each other and back in a ping-pong tween.
        // OnSwapTryEnd removes each tween once it is back at the start.
        Element theElementA = GetElement(mSwapping.elementAx, mSwapping.elementAy);
        Element theElementB = GetElement(mSwapping.elementBx, mSwapping.elementBy);
        if (theElementA != null && theElementB != null)
        {
          Hashtable args = new Hashtable();
          args.Add("easeType", iTween.EaseType.linear);
          args.Add("time", 0.2f);
          args.Add("loopType", "pingPong");
          args.Add("oncomplete", "OnSwapTryEnd");
          args.Add("oncompleteparams", theElementA.root.gameObject);
          args.Add("oncompletetarget", this.gameObject);
          Vector3 pointVector = Vector3.Lerp(theElementA.root.position, theElementB.root.position, 0.3f);
          args.Add("position", pointVector);
          iTween.MoveTo(theElementA.root.gameObject, args);

          args = new Hashtable();
          args.Add("easeType", iTween.EaseType.linear);
          args.Add("time", 0.2f);
          args.Add("loopType", "pingPong");
          args.Add("oncomplete", "OnSwapTryEnd");
          args.Add("oncompleteparams", theElementB.root.gameObject);
          args.Add("oncompletetarget", this.gameObject);
          pointVector = Vector3.Lerp(theElementB.root.position, theElementA.root.position, 0.3f);
          args.Add("position", pointVector);
          iTween.MoveTo(theElementB.root.gameObject, args);
        }
        break;
      }

      case BState.REST:
      {
        // The shuffle takes only elements that can move, can swap and can match, and records each
        // one's home cell in mbackx and mbacky.
        List<Element> rotqueue = new List<Element>();
        for (int y = 0; y < 9; y++)
        {
          for (int x = 0; x < 9; x++)
          {
            if (IsEmpty(x, y))
            {
              continue;
            }

            Element theElement = mElements[x, y];

            if (!theElement.canmove)
            {
              continue;
            }

            if (!theElement.canswap)
            {
              continue;
            }

            if (theElement.mTripletRole.cascadetype == 0)
            {
              continue;
            }

            UIWidget theWidget = theElement.GetComponent<UIWidget>();
            theWidget.depth = theElement.mTripletRole.resetdepth;

            theElement.mbackx = x;
            theElement.mbacky = y;

            rotqueue.Add(theElement);
          }
        }

        List<int> rands = new List<int>();
        int tryCount = 0;
        do
        {
          // After 100000 failed tries the grid is put back as it was and no animation plays.
          if (tryCount > 100000)
          {
            break;
          }

          rands.Clear();

          int count;
          for (count = 0; count < rotqueue.Count; count++)
          {
            rotqueue[count].mx = rotqueue[count].mbackx;
            rotqueue[count].my = rotqueue[count].mbacky;
          }

          for (count = 0; count < rotqueue.Count; count++)
          {
            rands.Add(count);
          }

          int swapIndex;
          // swapIndex is drawn below count, so every pass produces an order in which no element
          // keeps its own slot when two or more are shuffled.
          for (count = rotqueue.Count - 1; count > 0; count--)
          {
            swapIndex = UnityEngine.Random.Range(0, count);
            int temp = rands[count];
            rands[count] = rands[swapIndex];
            rands[swapIndex] = temp;
          }

          // Each element's grid slot and mx/my are moved to another element's home, so CountMatch3
          // and TripletMovesLeft test the shuffled board.
          for (count = 0; count < rands.Count; count++)
          {
            int rnd = rands[count];
            Element elemfrom = rotqueue[count];
            Element elemto = rotqueue[rnd];
            mElements[elemfrom.mbackx, elemfrom.mbacky] = elemto;
            elemto.mx = elemfrom.mbackx;
            elemto.my = elemfrom.mbacky;
          }
          tryCount++;
        }while (CountMatch3() != 0 || !TripletMovesLeft());

        // mx and my go back to the home cells, because RotTo below moves each element from its
        // home to the target home.
        for (int i = 0; i < rotqueue.Count; i++)
        {
          rotqueue[i].mx = rotqueue[i].mbackx;
          rotqueue[i].my = rotqueue[i].mbacky;
        }

        if (tryCount < 100000)
        {
          for (int count = 0; count < rands.Count; count++)
          {
            int rnd = rands[count];
            Element elemfrom = rotqueue[count];
            Element elemto = rotqueue[rnd];
            elemto.RotTo(elemfrom.mx,elemfrom.my);
          }

          UIPanel panel = gamePane.GetComponent<UIPanel>();
          // Clipping is off while elements swing along arcs that may leave the board. The end of
          // REST turns it back on.
          panel.clipping = UIDrawCall.Clipping.None;
        }
        else
        {
          for (int i = 0; i < rands.Count; i++)
          {
            Element elemfrom = rotqueue[i];
            mElements[elemfrom.mx, elemfrom.my] = rotqueue[i];
          }
        }
        break;
      }

      case BState.STORY:
      {
        // Applies the pending top moves as soon as STORY begins.
        UpdateTopMoves();
        break;
      }

      default:
      {
        break;
      }
    }
  }

  /// <summary>
  /// 状态队列更新
  /// </summary>
  private void UpdateState()
  {
    // Handles only the head of the queue each frame. A finished state is popped, and the next one
    // becomes current through the setter.
    if (theBoardState == BState.INIT)
    {
      return;
    }

    if (mStateQueue.Count == 0)
    {
      theBoardState = BState.IDLE;
      // The frame rate is lowered only when the board is idle, nothing is pressed and no effect is
      // running.
      if (!Input.GetMouseButton(0) && !mHasEffectAnimation)
      {
        UIEventListener.targetFrameRate = UIEventListener.defaultFrameRate;
      }
      return;
    }

    UIEventListener.targetFrameRate = -1;
    BState state = mStateQueue[0];
    bool finished = false;
    switch (state)
    {
      case BState.SWAPPING:
      {
        // Moves both swap elements toward their targets at moveSpeed. SWAPPING ends only after
        // Update has checked the swap (mValidateSwap false) and neither element is still moving.
        Element[] swapElements = new Element[] {
          GetElement(mSwapping.elementBx, mSwapping.elementBy),
          GetElement(mSwapping.elementAx, mSwapping.elementAy)
        };

        bool moving = false;
        foreach (Element theElement in swapElements)
        {
          if (theElement == null || !theElement.moving)
          {
            continue;
          }

          moving = true;
          Transform root = theElement.root;
          CMoveInfo moveInfo = theElement.moveTargets[0];
          Vector2 targetPos = GetPos(moveInfo.dx, moveInfo.dy);
          root.localPosition = new Vector3(
            Mathf.MoveTowards(root.localPosition.x, targetPos.x, moveSpeed * Time.deltaTime),
            Mathf.MoveTowards(root.localPosition.y, targetPos.y, moveSpeed * Time.deltaTime),
            root.localPosition.z);

          if (root.localPosition.x == targetPos.x &&
              root.localPosition.y == targetPos.y)
          {
            theElement.moveTargets.RemoveAt(0);
            if (theElement.moveTargets.Count == 0)
            {
              theElement.mFrameSN = mFrameSN;
              // The stop is stamped with the frame and the moving count lowered, which lets Update
              // run the swap check.
              if (CurrentlyMovingElements > 0)
                CurrentlyMovingElements--;
            }
          }
        }

        if (!mValidateSwap && !moving)
        {
          finished = true;
        }
        break;
      }

      case BState.SWAPTRYING:
      {
        Element theElementA = GetElement(mSwapping.elementAx, mSwapping.elementAy);
        Element theElementB = GetElement(mSwapping.elementBx, mSwapping.elementBy);
        if (theElementA == null || theElementB == null)
        {
          finished = true;
        }
        else if (theElementA.root.GetComponent<iTween>() == null &&
                 theElementB.root.GetComponent<iTween>() == null)
        {
          finished = true;
        }
        break;
      }

      case BState.REST:
      {
        for (int y = 8; y >= 0; y--)
        {
          for (int x = 8; x >= 0; x--)
          {
            Element theElement = mElements[x, y];
            if (theElement == null || !theElement.moving)
            {
              continue;
            }

            Transform root = theElement.root;
            CMoveInfo moveInfo = theElement.moveTargets[0];
            // Each element swings 60 degrees at rotateSpeed. At 60 degrees per second the swing
            // takes one second.
            moveInfo.angle += rotateSpeed * Time.deltaTime;

            Vector2 gridPos = GetPos(moveInfo.fx, moveInfo.fy);
            Vector3 fromPos = new Vector3(gridPos.x, gridPos.y, 0f);
            gridPos = GetPos(moveInfo.dx, moveInfo.dy);
            Vector3 toPos = new Vector3(gridPos.x, gridPos.y, 0f);
            Vector3 normal = Vector3.Cross(fromPos - toPos, Vector3.forward).normalized;

            if (moveInfo.angle >= 60f)
            {
              root.localPosition = toPos;
              theElement.moveTargets.RemoveAt(0);
              if (theElement.moveTargets.Count == 0)
              {
                theElement.mx = moveInfo.dx;
                theElement.my = moveInfo.dy;

                UIWidget theWidget = theElement.GetComponent<UIWidget>();
                theWidget.depth = theElement.mTripletRole.depth;
                if (CurrentlyMovingElements > 0)
                  CurrentlyMovingElements--;
              }
            }
            else
            {
              // 绕圆心旋转
              Vector3 middle = (fromPos + toPos) * 0.5f;
              // Placing the centre chord × cos(30°) from the chord's midpoint makes the radius
              // equal to the chord, so a 60-degree arc runs exactly from one cell to the other.
              Vector3 center = middle - normal * Vector3.Distance(fromPos, toPos) * Mathf.Cos(Mathf.PI / 6f);
              Vector3 offset = fromPos - center;
              Quaternion rotation = Quaternion.AngleAxis(-moveInfo.angle, Vector3.forward);
              offset = rotation * offset + center;
              root.localPosition = offset;
            }
          }
        }

        // The freeze is released and clipping restored once every element has arrived.
        if (CurrentlyMovingElements == 0)
        {
          finished = true;
          UnFreeze();
          UIPanel panel = gamePane.GetComponent<UIPanel>();
          panel.clipping = UIDrawCall.Clipping.TextureMask;
        }
        break;
      }

      case BState.PLAYING:
      {
        // Temporary and top-layer movers are advanced first.
        UpdateTmpMovement();
        UpdateTopMovement();

        mElementMoveList.Clear();
        // A sentinel for "no mover is heading to this cell".
        const float noPos = -10000f;
        for (int y = 8; y >= 0; y--)
        {
          for (int x = 8; x >= 0; x--)
          {
            _movePos[x, y] = noPos;
            _moveBlock[x, y] = false;

            Element theElement = mElements[x, y];
            if (theElement == null)
            {
              continue;
            }

            // Elements that stopped last frame are settled now: they are stamped, play "down" if
            // they fell, and send E_POS.
            if (theElement.moving)
            {
              mElementMoveList.Add(theElement);
            }
            else if (theElement.mCheckMoveStop)
            {
              theElement.mFrameSN = mFrameSN;
              theElement.mCheckMoveStop = false;
              if (theElement.mDropped)
              {
                theElement.PlayU3DAnimation("down");
              }
              theElement.mTripletRole.OnEvent(x, y, UserEvent.E_POS, 0);
            }
          }
        }

        if (mElementMoveList.Count > 0)
        {
          // Movers run in move sequence order, so earlier moves claim their target cells first.
          mElementMoveList.Sort(SortMoveList);
          foreach (Element theElement in mElementMoveList)
          {
            int ex = theElement.mx;
            int ey = theElement.my;
            if (!theElement.moving)
            {
              continue;
            }

            Transform root = theElement.root;
            CMoveInfo moveInfo = theElement.moveTargets[0];
            moveInfo.totaltime += Time.deltaTime;
            Vector2 targetPos = GetPos(moveInfo.dx, moveInfo.dy);

            if (moveInfo.portal)
            {
              // Portal moves go 1.5 times faster and ignore blocking.
              float speed = moveSpeed * 1.5f + mAccSpeed * moveInfo.totaltime;
              root.localPosition = new Vector3(
                Mathf.MoveTowards(root.localPosition.x, targetPos.x, speed * Time.deltaTime),
                Mathf.MoveTowards(root.localPosition.y, targetPos.y, speed * Time.deltaTime),
                root.localPosition.z);
            }
            else
            {
              // 检查前方是否被阻挡
              bool blocked = false;
              if (!IsInvalid(moveInfo.dx, moveInfo.dy))
              {
                if (_moveBlock[moveInfo.dx, moveInfo.dy])
                {
                  blocked = true;
                }
                else
                {
                  // A mover waits when a mover ahead to the same cell is less than one cell in
                  // front. Example: a leader at y 300 and this element at 240 leaves 60, which is
                  // under 78, so it waits.
                  if (_movePos[moveInfo.dx, moveInfo.dy] != noPos &&
                      _movePos[moveInfo.dx, moveInfo.dy] - root.localPosition.y < gridSize)
                  {
                    blocked = true;
                  }

                  int portalX = 0, portalY = 0;
                  if (GetPortalTo(moveInfo.dx, moveInfo.dy, ref portalX, ref portalY) &&
                      portalX == moveInfo.dx && _movePos[portalX, portalY] != noPos)
                  {
                    if (_movePos[portalX, portalY] - root.localPosition.y < gridSize)
                    {
                      blocked = true;
                    }
                  }
                }
              }

              // A mover also waits when the element below is moving into the same column and is
              // less than a cell ahead.
              if (!blocked && ey != 8 && mElements[ex, ey + 1] != null &&
                  mElements[ex, ey + 1].moving && moveInfo.dx == mElements[ex, ey + 1].moveTargets[0].dx)
              {
                if (mElements[ex, ey + 1].root.localPosition.y - root.localPosition.y < gridSize)
                {
                  blocked = true;
                }
              }

              if (blocked)
              {
                if (!IsInvalid(moveInfo.dx, moveInfo.dy))
                {
                  _movePos[moveInfo.dx, moveInfo.dy] = root.localPosition.y;
                }

                // The cell under a blocked mover is marked so that movers aimed at it also wait
                // this frame.
                int gx = (int)root.localPosition.x / gridSize;
                int gy = (int)root.localPosition.y / gridSize;
                if (!IsInvalid(gx, gy))
                {
                  _moveBlock[gx, gy] = true;
                }
                continue;
              }

              float factor = 1f;
              // Side moves go 1.2 times faster.
              if (moveInfo.fx != moveInfo.dx)
              {
                factor = 1.2f;
              }

              // Example: moveSpeed 600 and mAccSpeed 200 after 0.5 s of travel give 700 units per
              // second.
              float speed = moveSpeed * factor + mAccSpeed * moveInfo.totaltime;
              root.localPosition = new Vector3(
                Mathf.MoveTowards(root.localPosition.x, targetPos.x, speed * Time.deltaTime),
                Mathf.MoveTowards(root.localPosition.y, targetPos.y, speed * Time.deltaTime),
                root.localPosition.z);
            }

            if (root.localPosition.x == targetPos.x &&
                root.localPosition.y == targetPos.y)
            {
              theElement.moveTargets.RemoveAt(0);
              if (theElement.moveTargets.Count == 0)
              {
                theElement.mCheckMoveStop = true;
                // A finished move restarts Update's two-frame settle check.
                mTranslateToSwapping = false;
                theElement.mDropped = moveInfo.dy > moveInfo.fy;

                if (CurrentlyMovingElements > 0)
                  CurrentlyMovingElements--;

                if (moveInfo.portal)
                {
                  UIWidget theWidget = theElement.GetComponent<UIWidget>();
                  theWidget.depth = theElement.mTripletRole.depth;
                }
              }
              else
              {
                // A portal move begins at the entry cell, so the root jumps there before the next
                // leg.
                CMoveInfo nextInfo = theElement.moveTargets[0];
                if (nextInfo.portal)
                {
                  targetPos = GetPos(nextInfo.fx, nextInfo.fy);
                  root.localPosition = new Vector3(targetPos.x, targetPos.y, root.localPosition.z);
                }
              }
            }

            if (theElement.moving)
            {
              moveInfo = theElement.moveTargets[0];
              if (!IsInvalid(moveInfo.dx, moveInfo.dy))
              {
                _movePos[moveInfo.dx, moveInfo.dy] = root.localPosition.y;
              }
            }
          }
        }

        // PLAYING ends once Update has seen two quiet frames.
        if (mNewRound)
        {
          finished = true;
        }
        break;
      }

      case BState.PAUSE:
      {
        // PAUSE lasts until another state is queued after it, such as the REST that ResetElements
        // pushes.
        if (mStateQueue.Count > 1)
        {
          finished = true;
        }
        break;
      }

      case BState.STORY:
      {
        UpdateTopMoves();
        UpdateTmpMovement();
        UpdateTopMovement();
        // STORY queues PLAYING when it ends, so landed elements are checked for matches.
        if (CurrentlyMovingElements == 0)
        {
          finished = true;
          PushState(BState.PLAYING);
        }
        break;
      }

      default:
      {
        break;
      }
    }

    if (finished)
    {
      mStateQueue.RemoveAt(0);
      if (mStateQueue.Count > 0)
      {
        theBoardState = mStateQueue[0];
      }
    }
  }

  public void OnSwapTryEnd(GameObject elem)
  {
    // iTween calls this at every ping-pong turn. The tween is removed only when it is back at its
    // start, which ends SWAPTRYING.
    var tween = elem.GetComponent<iTween>();
    if (tween.percentage == 0)
    {
      Destroy(tween);
    }
  }

  ///////////////////////////////////////////////////////////////////////////////
  // 元素动态移动控制
  ///////////////////////////////////////////////////////////////////////////////
  public static int SortMoveList(Element a, Element b)
  {
    // Orders movers by the sequence number of their next target, lowest first.
    return a.moveTargets[0].seq - b.moveTargets[0].seq;
  }

  /// <summary>
  /// 顶部元素移动更新
  /// </summary>
  public void UpdateTopMovement()
  {
    // Moves top elements at _topMoveSpeed. On the last target an element plays "def" and turns
    // back to 0 degrees. E_POS is sent at every target reached, using the grid slot indices.
    for (int y = 8; y >= 0; y--)
    {
      for (int x = 8; x >= 0; x--)
      {
        ElementTop theElement = mElementsTop[x, y];
        if (theElement == null || !theElement.moving)
        {
          continue;
        }

        Transform root = theElement.root;
        CMoveInfo moveInfo = theElement.moveTargets[0];
        Vector2 targetPos = GetPos(moveInfo.dx, moveInfo.dy);
        root.localPosition = new Vector3(
          Mathf.MoveTowards(root.localPosition.x, targetPos.x, _topMoveSpeed * Time.deltaTime),
          Mathf.MoveTowards(root.localPosition.y, targetPos.y, _topMoveSpeed * Time.deltaTime),
          root.localPosition.z);

        if (root.localPosition.x == targetPos.x &&
            root.localPosition.y == targetPos.y)
        {
          theElement.moveTargets.RemoveAt(0);
          if (theElement.moveTargets.Count == 0)
          {
            theElement.PlayAnimation("def");
            TweenRotation.Begin(theElement.gameObject, 0.5f, Quaternion.Euler(0, 0, 0));
            if (CurrentlyMovingElements > 0)
              CurrentlyMovingElements--;
          }

          theElement.mTripletRole.OnEvent(x, y, UserEvent.E_POS, 0);
        }
      }
    }
  }

  public void UpdateTmpMovement()
  {
    // Moves temporary elements. One that lands on a hole is cascaded and removed. Otherwise it
    // replaces whatever is in the target cell, and its depth is lowered by the step it was raised.
    // The list is cleared once none is moving.
    if (mTempElements.Count > 0)
    {
      bool hasTempElement = false;
      foreach (Element theElement in mTempElements)
      {
        if (theElement == null)
          continue;

        if (theElement.moving)
        {
          hasTempElement = true;

          Transform root = theElement.root;
          CMoveInfo moveInfo = theElement.moveTargets[0];
          Vector2 targetPos = GetPos(moveInfo.dx, moveInfo.dy);
          root.localPosition = new Vector3(
            Mathf.MoveTowards(root.localPosition.x, targetPos.x, moveSpeed * Time.deltaTime),
            Mathf.MoveTowards(root.localPosition.y, targetPos.y, moveSpeed * Time.deltaTime),
            root.localPosition.z);

          if (root.localPosition.x == targetPos.x &&
              root.localPosition.y == targetPos.y)
          {
            theElement.moveTargets.RemoveAt(0);
            if (theElement.moveTargets.Count == 0)
            {
              theElement.mFrameSN = mFrameSN;
              if (CurrentlyMovingElements > 0)
                CurrentlyMovingElements--;

              if (IsInvalid(moveInfo.dx, moveInfo.dy))
              {
                theElement.Cascade(0, 0);
                theElement.OnRemove();
              }
              else
              {
                theElement.mx = moveInfo.dx;
                theElement.my = moveInfo.dy;

                UIWidget theWidget = theElement.GetComponent<UIWidget>();
                theWidget.depth = theWidget.depth - 1;

                // Removing the old element also queues PLAYING, so the arrival is checked for
                // matches.
                RemoveElementAt(moveInfo.dx, moveInfo.dy);
                mElements[moveInfo.dx, moveInfo.dy] = theElement;
              }
            }
          }
        }
      }

      if (!hasTempElement)
      {
        mTempElements.Clear();
      }
    }
  }

  public void MoveElement(int x, int y, int tox, int toy)
  {
    // Lifts the element out of the grid into the temporary list, raises its depth and starts
    // UserMove. STORY then runs the move before PLAYING.
    Element theElement = mElements[x, y];
    if (theElement == null)
    {
      return;
    }

    // 忽略本坐标移动
    if (x == tox && y == toy)
    {
      return;
    }

    // 冰淇淋容器
    if (null != mIceContainer[x])
    {
      mIceContainer[x].Play("icecreamdrop", 0, 0f);
    }

    UIWidget theWidget = theElement.GetComponent<UIWidget>();
    theWidget.depth = theWidget.depth + 1;

    mElements[x, y] = null;
    mTempElements.Add(theElement);

    theElement.UserMove(tox, toy);
    PushState(BState.STORY);
  }

  /// <summary>
  /// One pending top move, from (fx, fy) to (tx, ty). elem is filled when the moves are applied.
  /// </summary>
  class TopMove
  {
    public int fx;
    public int fy;
    public int tx;
    public int ty;

    public ElementTop elem;
  }

  List<TopMove> mTopMoves = new List<TopMove>();

  public void MoveTopElement(int x, int y, int tox, int toy)
  {
    if (x == tox && y == toy)
    {
      return;
    }

    ElementTop theElement = mElementsTop[x, y];
    if (theElement == null)
    {
      return;
    }

    // Only one pending move per source cell is kept. Later requests for the same cell are ignored.
    foreach (TopMove tm in mTopMoves)
    {
      if (tm.fx == x && tm.fy == y)
      {
        return;
      }
    }

    TopMove item = new TopMove();
    item.fx = x;
    item.fy = y;
    item.tx = tox;
    item.ty = toy;

    mTopMoves.Add(item);
    PushState(BState.STORY);
  }

  private void UpdateTopMoves()
  {
    // Works in three passes, so that chained or swapped moves all read their elements before any
    // slot is overwritten. The last pass clears a source slot only if it still holds the element
    // that moved out.
    foreach (TopMove tm in mTopMoves)
    {
      ElementTop curElement = mElementsTop[tm.fx, tm.fy];
      if (curElement == null)
      {
        continue;
      }
      tm.elem = curElement;
    }

    foreach (TopMove tm in mTopMoves)
    {
      if (tm.elem == null)
      {
        continue;
      }
      ElementTop curElement = tm.elem;
      int fx = tm.fx, fy = tm.fy;
      int tx = tm.tx, ty = tm.ty;
      mElementsTop[tx, ty] = curElement;//交换位置(不需要交换，覆盖)
      curElement.Move(tx, ty);
      curElement.PlayAnimation("move", 12, true);
      GameObject go = curElement.gameObject;
      // Points the top element along its move. From (2, 3) to (4, 3), atan(0) = 0 and 90 is added,
      // giving 90. A straight vertical move from (3, 3) to (3, 5) divides by zero, giving -90,
      // then adds 180 and 90, giving 180.
      float angle = Mathf.Atan(((float)(fy - ty)) / (fx - tx)) / Mathf.PI * 180;
      if (fx >= tx) angle += 180.0f;
      angle += 90.0f;
      if (Mathf.Abs(angle) > 180.0f)
      {
        angle -= 360f;
      }
      TweenRotation.Begin(go, 0.5f, Quaternion.Euler(0, 0, angle));
    }

    // 清理原始顶层对象
    foreach (TopMove tm in mTopMoves)
    {
      int fx = tm.fx, fy = tm.fy;
      ElementTop curElement = mElementsTop[fx, fy];
      if (curElement == null)
      {
        continue;
      }

      if (curElement == tm.elem)
      {
        mElementsTop[fx, fy] = null;
      }
    }

    mTopMoves.Clear();
  }

  /// <summary>
  /// 设置顶部对象
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="elem"></param>
  public void SetTopElement(int x, int y, ElementTop elem)
  {
    ElementTop theElement = mElementsTop[x, y];
    if (theElement == elem)
    {
      return;
    }

    // Only the grid slot is written. The element's position and mx/my are not changed.
    mElementsTop[x, y] = elem;
  }

  public void PlayAnimation(int x, int y, string anim, int framerate, bool looped)
  {
    if (IsEmpty(x, y))
    {
      return;
    }
    // Does nothing for an empty cell or one off the board.
    mElements[x, y].PlayAnimation(anim, framerate, looped);
  }

  public void PlayTopAnimation(int x, int y, string anim, int framerate, bool looped)
  {
    ElementTop theElement = GetElementTop(x, y);
    if (theElement == null)
    {
      return;
    }
    theElement.PlayAnimation(anim, framerate, looped);
  }

  public void RotateTopElement(int x, int y, float duration, int angle)
  {
    ElementTop theElement = mElementsTop[x, y];
    if (theElement == null)
    {
      return;
    }

    GameObject go = theElement.gameObject;
    // Turns the top element to an absolute angle about the z axis over the given duration.
    TweenRotation.Begin(go, duration, Quaternion.AngleAxis(angle, Vector3.forward));
  }
}
