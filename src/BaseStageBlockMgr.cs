/*
 * Runs one fixed stage built from config. The level row holds two matrices, block types and block
 * numbers, which are parsed lazily. RestartGame fills the board from the bottom config rows, and
 * each turn CreateNextLineBlocks spawns the next config row until _num2WillShowRow drops below
 * zero. Blocks destroyed in one turn score as a growing chain, and the final score is turned into
 * stars against bestScore or blockCount*SCORE_RATE. After moves the board, score and balls are
 * saved to DataRecord so Deal2BackLastStep can rebuild them. Result reports go out over HTTP,
 * polled from DoUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using XFramework;
using DG.Tweening;
using UnityEngine.UI;

public class BaseStageBlockMgr : BaseBlockMgr
{
    /// <summary>
    /// Fallback points per block for the score percent when the stage has no bestScore: a 50-block
    /// stage reaches 100% at 550 points.
    /// </summary>
    private const float SCORE_RATE = 11.0f;

    //表示不同类型方块的二位数组
    private int[,] _stageTypeArray;

    //表示方块数字的二位数字
    private int[,] _stageNumArray;

    /// <summary>
    /// Level row looked up by key; while it is null, stageRowdata repeats the lookup on each
    /// access.
    /// </summary>
    protected LevelInfoRowData _stageRowdata;

    /// <summary>
    /// Index of the next config row to spawn. It counts down from maxRows-1, and below zero means
    /// every config row has been placed.
    /// </summary>
    private int _num2WillShowRow;

    /// <summary>
    /// Blocks destroyed so far in the current turn; the nth one has its score multiplied by n.
    /// </summary>
    private int _count2DeadOneTurn = 0;

    /// <summary>
    /// Repeat count from DataSingleton when playing the furthest unlocked stage, otherwise -1. A
    /// value of 3 or more turns on the difficulty reduction.
    /// </summary>
    private int _repeatTrack  = -1;

    /// <summary>
    /// Largest single award within a turn; it only appears in the abnormal-score debug report.
    /// </summary>
    private int _maxDeadScoreOneTurn = 0;

    /// <summary>
    /// Floating "+score" popups, ticked and pruned in DoUpdate.
    /// </summary>
    private List<BlockScoreComponent> _scoreCompList = new List<BlockScoreComponent>();

    public BaseStageBlockMgr(Transform parent, GamingScene scene,int key) : base(parent, scene, BlockMgrType.stageBlockMgr, key)
    {
        LevelInfoSheetData levelInfoData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<LevelInfoSheetData>();
        if (!levelInfoData.key2RowDataDict.TryGetValue(key, out _stageRowdata))
        {
            Debug.LogWarning("关卡配置的id ： " + key + "  错误！");
        }
        // Difficulty help can only apply when this is the furthest unlocked stage, where sortIndex
        // equals UnlockStageCount; RestartGame repeats this check.
        if (_stageRowdata.sortIndex == DataRecord.UnlockStageCount)
        {
            MyTools.Easy2SeeLogWhatYouWant2See("卡关，计算降低难度");
            _repeatTrack = DataSingleton.Instance.PlayerRepeatSameKeyTrack(_stageRowdata.sortIndex);
        }
        else
        {
            MyTools.Easy2SeeLogWhatYouWant2See("不是卡关，不降低难度");
            _repeatTrack = -1;
        }
    }



    protected int[,] stageTypeArray
    {
        get
        {
            if (_stageTypeArray == null)
            {
                // Parsed on first access and then cached.
                _stageTypeArray = ParseString2Array(stageRowdata.typeConfig,stageRowdata.maxRows);
            }
            return _stageTypeArray;
        }
    }

    protected int[,] stageNumArray
    {
        get
        {
            if (_stageNumArray == null)
            {
                _stageNumArray = ParseString2Array(stageRowdata.numberConfig, stageRowdata.maxRows);
            }
            return _stageNumArray;
        }
    }

    public LevelInfoRowData stageRowdata
    {
        get
        {
            if (_stageRowdata == null)
            {
                LevelInfoSheetData levelInfoData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<LevelInfoSheetData>();
                if (!levelInfoData.key2RowDataDict.TryGetValue(key, out _stageRowdata))
                {
                    Debug.LogWarning("关卡配置的id ： " + key + "  错误！");
                }
            }
            return _stageRowdata;
        }
    }

    /// <summary>
    /// Score as a fraction of bestScore, or of blockCount*SCORE_RATE when bestScore is not
    /// positive; e.g. bestScore 2000 and score 1500 give 0.75.
    /// </summary>
    protected float GetScorePercent(int score)
    {
        float scorePercent = 0.0f;
        if (stageRowdata.bestScore > 0)
        {
            scorePercent = score / (float)(stageRowdata.bestScore);
        }
        else
        {
            scorePercent = score / (stageRowdata.blockCount*SCORE_RATE);
        }

        return scorePercent;
    }

    //将字符串类型的矩阵转成方便我们热更的object，作为各个builder的参数
    protected int[,] ParseString2Array(string config,int maxRow)
    {
        // Config line i becomes array row i. The config needs at most maxRow lines, each with at
        // least maxContentColumn comma-separated integers, or indexing or int.Parse throws; rows
        // the config doesn't cover stay 0.
        int[,] target = new int[maxRow, maxContentColumn];
        string[] oneRow = config.Split('\n');
        for (int i = 0; i < oneRow.Length; i++)
        {
            string[] oneColumn = oneRow[i].Split(',');
            for (int j = 0; j < maxContentColumn; j++)
            {
                target[i, j] = int.Parse(oneColumn[j]);
            }
        }
        return target;
    }

    public override int RestartGame()
    {
        //开始挑战游戏
        DataRecord.PlayStageTrack++;    //挑战游戏的场次数++
        MagicSDKUtil.MagicOnEvent("Game_start_challenge");
        MagicSDKUtil.MagicStartLevel("Stage_" + stageRowdata.sortIndex.ToString());
        // Restart clears blocks and props and puts the parent back at its default position with no
        // downward moves. It then resets the score, the chain and the single revive before
        // rebuilding.
        DestoryAllBlocksEntity();
        DestoryAllPropsEntity();
        ResetBlocksParentTF();
        _parentDownCounter = 0;
        blocksTf.position = parentDefaultPos;
        _presentScore = 0;
        RefleshCalculateData();
        _isCanRevive = 1;
        CreateBlocksFromData();
        // The snapshot is saved first, then the ball record is overwritten with the configured
        // ballCount and no temporary balls, so a restart always begins from the config's ball
        // state.
        SaveBlocksAndBallsMessega();
        DataRecord.SaveStageBallsMessage(stageRowdata.ballCount, 0, 0);
        // Same formula as GetScorePercent; with presentScore 0 it yields 0.
        float scorePercent = 0;
        if (stageRowdata.bestScore > 0)
        {
            scorePercent = presentScore / (float)(stageRowdata.bestScore);
        }
        else
        {
            scorePercent = presentScore / (stageRowdata.blockCount*SCORE_RATE);
        }
        OnChangeScore(presentScore, scorePercent);
        // The counters for the abnormal-score report start empty on each attempt.
        deadBlockCount = 0;
        debugMessage = string.Empty;
        _isReady = true;
        if (_stageRowdata.sortIndex == DataRecord.UnlockStageCount)
        {
            _repeatTrack = DataSingleton.Instance.PlayerRepeatSameKeyTrack(_stageRowdata.sortIndex);
        }
        else
        {
            _repeatTrack = -1;
        }
        // Returns the stage's configured starting ball count.
        return stageRowdata.ballCount;
    }

    /// <summary>
    /// Fills rows 1..needCreateRows from the bottom of the config (config row maxRows-i goes to row
    /// i), leaving two content rows empty. Example: maxRows 10 and maxContentRow 9 create 7 rows
    /// from config rows 9 down to 3, leaving _num2WillShowRow at 2.
    /// </summary>
    public override void CreateBlocksFromData()
    {
        if(stageRowdata != null)
        {
            _num2WillShowRow = stageRowdata.maxRows - 1;
            int needCreateRows  = Mathf.Min(stageRowdata.maxRows,maxContentRow-2);
            for(int i = 1; i <= needCreateRows; i++)
            {
                _num2WillShowRow--;
                for(int j = 0,count = stageTypeArray.GetLength(1); j < count; j++)
                {
                    CreateEntityByInfo(stageTypeArray[stageRowdata.maxRows - i, j], stageNumArray[stageRowdata.maxRows - i, j], i, j, gamingScene);
                }
            }
            UpdateBlocksColor();
        }
        Debug.Log("num2ShowedRow = " + _num2WillShowRow);
        // Tells the UI how many config rows are still unshown.
        OnChangeConfig(_num2WillShowRow);
    }

    public override void CreateNextLineBlocks()
    {
        _isReady = false;
        // After every config row is spawned, a turn still plays the sound, resets the chain and
        // moves existing blocks down.
        if (_num2WillShowRow >= 0)
        {
            // Each cell is scaled by (1-rate) and rounded up, e.g. rate 0.15 turns 10 into
            // ceil(8.5)=9. A cell of 0 stays 0, and a positive cell stays at least 1 because rate
            // is at most 0.25.
            if (IsNeed2ReduceDifficulty() && stageRowdata.sortIndex == DataRecord.UnlockStageCount)
            {
                float rate = HelpPlayer2PassThisStage(_repeatTrack);
                MyTools.Easy2SeeLogWhatYouWant2See("开始降低玩家的难度。 rate = " + rate);
                for (int i = 0,count = stageTypeArray.GetLength(1); i < count; i++)
                {
                    int num = stageNumArray[_num2WillShowRow, i];
                    num = Mathf.CeilToInt((1.0f - rate) * num);
                    // Row maxRows - configRow continues the numbering used by
                    // CreateBlocksFromData, so config row 2 of a 10-row stage lands on row 8.
                    CreateEntityByInfo(stageTypeArray[_num2WillShowRow, i], num, stageRowdata.maxRows - _num2WillShowRow, i, gamingScene);
                }
            }
            else
            {
                for(int i = 0,count = stageTypeArray.GetLength(1); i < count; i++)
                {
                    CreateEntityByInfo(stageTypeArray[_num2WillShowRow, i], stageNumArray[_num2WillShowRow, i], stageRowdata.maxRows - _num2WillShowRow, i, gamingScene);
                }
            }
            _num2WillShowRow--;
        }
        #region 砖块下落时会发出声音
        WEntry.instance.GetManager<WAudioManager>().Play(10004);
        #endregion

        //计算死亡时加成的分数，并重置
        CalculateCrashedScore(0, Vector3.zero, true);
        UpdateBlocksColor();
        OnChangeConfig(_num2WillShowRow);
        // Props update their row state before the board moves down one line.
        for(int i = 0,count = _allPropsEntityList.Count; i < count; i++)
        {
            if(_allPropsEntityList[i] != null && !_allPropsEntityList[i].isDestroyed)
            {
                _allPropsEntityList[i].UpdateRowState();
            }
        }
        MoveBlocksDownOneLine();
    }

    protected override void Deal2ParentTFMoved()
    {
        //当所有的方块下移之后，保存当前的方块信息
        base.Deal2ParentTFMoved();
        // The snapshot is taken after the base handling of the move, so Deal2BackLastStep restores
        // the board as it stands after the move.
        SaveBlocksAndBallsMessega();
    }

    public override bool Deal2EndOfTurn(int key, out bool isGameFinished)
    {
        isGameFinished = false;
        // The stage is cleared only when no config rows remain and every block is destroyed; the
        // method always returns true.
        if(_num2WillShowRow < 0 && IsAllBlockCrashed())
        {
            isGameFinished = true;
        }
        return true;
    }

    public override bool Deal2ReviveGame(Transform transform, out bool isGameFinished)
    {
        isGameFinished = false;
        // Revive hits rows downRow, downRow+1 and downRow+2, starting from the row of the block at
        // the given transform, then uses up one revive.
        int downRow = GetEntityByTransform<BaseBlock>(transform).row;
        Debug.Log("<color=green>downRow = " + downRow + "</color>");
        HitBlocksByRow(downRow, 0,true);
        HitBlocksByRow(1 + downRow, 0,true);
        HitBlocksByRow(2 + downRow, 0,true);
        if (_num2WillShowRow < 0 && IsAllBlockCrashed())
        {
            isGameFinished = true;
        }
        else
        {
            isGameFinished = false;
        }
        _isCanRevive --;
        return true;
    }

    /// <summary>
    /// 处于主面板上，刷新主面板中与计分有关的UI信息
    /// </summary>
    protected void RefleshCalculateData()
    {
        // Resets the chain count and the per-turn maximum together.
        CalculateCrashedScore(0, Vector3.zero, true);
        _maxDeadScoreOneTurn = 0;
    }

    /// <summary>
    /// A non-reset call scores chain position times score: with score 10, the first three blocks of
    /// a turn award 10, 20 and 30, 60 in total. Each award updates the score UI and spawns a popup
    /// at position. A reset call only zeroes the chain count.
    /// </summary>
    public override void CalculateCrashedScore(int score,Vector3 position, bool isReset = false)
    {
        if (!isReset)
        {
            _count2DeadOneTurn ++;
            // Chain counts above blockCount or 64 are only logged, not clamped.
            if(_count2DeadOneTurn > stageRowdata.blockCount || _count2DeadOneTurn > 64)
            {
                MyTools.Easy2SeeLogWhatYouWant2See("啥问题？");
            }
            int tempScore = _count2DeadOneTurn * score;
            _maxDeadScoreOneTurn = Mathf.Max(tempScore, _maxDeadScoreOneTurn);
            _presentScore += tempScore;
            OnChangeScore(presentScore, GetScorePercent(presentScore));
            _scoreCompList.Add(new BlockScoreComponent(blocksTf, position, tempScore));
        }
        else
        {
            _count2DeadOneTurn = 0;
        }
        
    }

    //帮助玩家通关这一关，传入的是SortIndex的差值
    protected float HelpPlayer2PassThisStage(int track)
    {
        // Rate is 0.05 for track 3 or less and grows 0.05 for each further repeat, capped at 0.25:
        // track 5 gives 0.15, track 7 and above give 0.25.
        int changeTrack = track - 3 >= 0 ? track - 3 : 0;

        float rate = ((1 + changeTrack) * 0.05f);

        rate = rate > 0.25f ? 0.25f : rate;
        return rate;
    }

    protected int CaculateMaxScoreInLevel()
    {
        int maxScore = 33210;
        // Upper plausible score is 33210 for each started group of 9 rows, e.g. maxRows 20 gives
        // ceil(2.22)=3 groups and 99630.
        int xBlocks = Mathf.CeilToInt(stageRowdata.maxRows / 9.0f);
        int result = xBlocks * maxScore;
        MyTools.Easy2SeeLogWhatYouWant2See(" 关卡key = " + stageRowdata.key + "的可达到最高分数为 ： " + result);
        return result;
    }

    protected int CaculateMinScoreInLevel()
    {
        // Lower plausible score for a win: 10 per configured block.
        return stageRowdata.blockCount * 10;
    }

    public override void Deal2FinishedGame()
    {
        //如果当前通过的关卡是自己历史上最远玩的关卡的话 解锁历史最远关卡+1
        if (stageRowdata.sortIndex == DataRecord.UnlockStageCount)
        {
            DataRecord.UnlockStageCount++;

        }
        

        DataRecord.SetStageScoreByIndex(stageRowdata.sortIndex, _presentScore);
        int stars = 0;
        //判断玩家得到了几颗星
        float scorePercent = 0f;
        if (stageRowdata.bestScore > 0)
        {
            scorePercent = _presentScore / (float)stageRowdata.bestScore;
        }
        else
        {
            scorePercent = _presentScore / (stageRowdata.blockCount * SCORE_RATE);
        }

        // Percent 1 or more gives 3 stars, 0.70 or more gives 2, anything lower, including 0,
        // gives 1.
        if (scorePercent >= 1)
        {
            stars = 3;
        }
        else if (scorePercent >= 0.70f)
        {
            stars = 2;
        }
        else
        {
            stars = 1;
        }

        int lastStars = DataRecord.GetStageStarsByIndex(stageRowdata.sortIndex);

        //是否掉阳台探出头的小怪给特别的奖励
        int need2ShowReward = 0;
        // Stored stars only ever go up, and the reward flag is set only the first time a stage
        // reaches 3 stars.
        if (stars == 3 && lastStars < 3)
        {
            need2ShowReward = 1;
            DataRecord.SetStageStarsByIndex(stageRowdata.sortIndex, stars);
        }
        else if(stars > lastStars)
        {
            DataRecord.SetStageStarsByIndex(stageRowdata.sortIndex, stars);
        }

        int section = 0;
        if (_presentScore > 0)
        {
            // Score is reported in buckets of 50 points, e.g. 1234 gives section 24.
            section = Mathf.FloorToInt(_presentScore / 50.0f);
        }
        MagicSDKUtil.MagicFinishLevel("Stage_" + stageRowdata.sortIndex.ToString());

        //没卡关就发送通关数据，卡关的话就在MagicOnEvent里面发
        if (!IsNeed2ReduceDifficulty())
        {
            Begin2SendHTTPMessage(stageRowdata.sortIndex, section, _presentScore, 1, stageRowdata.key);
        }
        else
        {
            MagicSDKUtil.MagicOnEvent("Pass_Easy", stageRowdata.key.ToString());
        }

        DataSingleton.Instance.Deal2RepeatCheckForFinished(stageRowdata.sortIndex);
        RefleshCalculateData();

        // The result panel opens only after GamePanel has finished closing, and it receives the
        // score, stars and reward flag.
        WEntry.instance.GetManager<GameUIManager>().ClosePanel<GamePanel>(false, (WPanel panel) =>
        {
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<StapassPanel>(false, null, new int[] { _presentScore, stars, need2ShowReward });
        });
    }

    public override void Deal2FailedGame()
    {
        MagicSDKUtil.MagicFailLevel("Stage_" + stageRowdata.sortIndex.ToString());
        int section = Mathf.FloorToInt(_presentScore / 50.0f);

        // While difficulty is reduced, a failure sends no HTTP report.
        if (!IsNeed2ReduceDifficulty())
        {
            Begin2SendHTTPMessage(stageRowdata.sortIndex, section, _presentScore, 2, stageRowdata.key);
        }

        DataSingleton.Instance.Deal2RepeatCheckForFailed(stageRowdata.sortIndex);


        RefleshCalculateData();
        WEntry.instance.GetManager<GameUIManager>().ClosePanel<GamePanel>(false, (WPanel panel) =>
        {
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<StafailPanel>(false);
        });
    }

    public override void Deal2BackLastStep(out int ballCount, out int tempBallCount, out float positionX)
    {
        // Rebuilds the last saved snapshot. Balls come from the stage ball record, and each saved
        // cell is recreated at row i + saveDownCounter, which undoes the offset subtracted when
        // saving.
        DataRecord.GetStageBallsMessage(out ballCount, out tempBallCount, out positionX);
        DestoryAllBlocksEntity();
        DestoryAllPropsEntity();
        int[,] typeArray = new int[maxContentRow, maxContentColumn];
        int[,] numArray = new int[maxContentRow, maxContentColumn];
        int num2show = 0;
        int saveDownCounter = 0;
        int tempScore = 0;
        int isCanRevive = 0;
        int savedSortIndex = 0;
        int savedKey = 0;
        DataRecord.GetStageBlocksMessage(typeArray, numArray, out saveDownCounter,  out num2show, out tempScore,out isCanRevive,out savedSortIndex, out savedKey);
        _num2WillShowRow = num2show;
        _parentDownCounter = saveDownCounter;
        //如果作弊了 提交错误信息
        if (tempScore > CaculateMaxScoreInLevel())
        {
            debugMessage += "M从存档中获取的分数存在异常，疑似被破解score值" + tempScore;
        }
        _presentScore = tempScore;
        _isCanRevive = isCanRevive;
        for (int i = 0; i < typeArray.GetLength(0); i++)
        {
            for (int j = 0,count = typeArray.GetLength(1); j < count; j++)
            {
                CreateEntityByInfo(typeArray[i, j], numArray[i, j], i + saveDownCounter, j, gamingScene);
            }
        }
        // The restored board starts a fresh chain.
        CalculateCrashedScore(0, Vector3.zero, true);
        UpdateBlocksColor();
        // The parent moves down saveDownCounter block heights so the recreated rows line up with
        // their saved screen positions.
        blocksTf.position = parentDefaultPos + new Vector3(0, -saveDownCounter * blockSize.y, 0);
        _isReady = true;
    }

    //更新相关方块的数字颜色
    protected void UpdateBlocksColor()
    {
        // The highest number among live blocks is found and stored in _presentHighestNum before
        // any block is recolored.
        int highestNum = 0;
        for(int i = 0,count = _allBlocksEntityList.Count; i < count; i++)
        {
            if(!_allBlocksEntityList[i].isDestroyed)
            {
                highestNum = _allBlocksEntityList[i].number > highestNum ? _allBlocksEntityList[i].number : highestNum;
            }
        }
        _presentHighestNum = highestNum;
        for(int i = 0,count = _allBlocksEntityList.Count; i < count; i++)
        {
            if(_allBlocksEntityList[i] != null && !_allBlocksEntityList[i].isDestroyed)
            {
                _allBlocksEntityList[i].UpdateBlockColor();
            }
        }
    }


    protected bool SaveBlocksAndBallsMessega()
    {
        // Cells with no live entity stay 0 in both arrays.
        int[,] typeArray = new int[maxContentRow, maxContentColumn];
        int[,] numArray = new int[maxContentRow, maxContentColumn];
        //保存当前方块实体的信息
        {
            BaseBlock block;
            for (int i = 0, count = _allBlocksEntityList.Count; i < count; i++)
            {
                block = _allBlocksEntityList[i];
                if (block != null && !block.isDestroyed)
                {
                    //方块不在渲染区域内的话则不需要保存
                    int row = block.row - _parentDownCounter;
                    // Rows are saved relative to _parentDownCounter, and only rows 0 to
                    // maxContentRow-2 are kept.
                    if (row >= 0 && row < typeArray.GetLength(0) - 1)
                    {
                        typeArray[block.row - _parentDownCounter, block.column] = block.entityType;
                        numArray[block.row - _parentDownCounter, block.column] = block.number;
                    }
                }
            }
        }

        //保存当前道具实体的信息
        {
            BaseProp prop;
            for (int i = 0, count = _allPropsEntityList.Count; i < count; i++)
            {
                prop = _allPropsEntityList[i];
                if (prop != null && !prop.isDestroyed)
                {
                    int row = prop.row - _parentDownCounter;
                    if (row >= 0 && row < typeArray.GetLength(0) - 1)
                    {
                        typeArray[prop.row - _parentDownCounter, prop.column] = prop.entityType;
                        // Props are saved with number 0.
                        numArray[prop.row - _parentDownCounter, prop.column] = 0;
                    }
                }
            }
        }



        //保存当前球的信息 
        {
            BallMgr ballMgr = gamingScene.ballMgr;
            // Saves only the stage's own balls, without temporary extras; a count of 0 or less
            // leaves the previous ball record unchanged.
            int stageBallCount = ballMgr.ballsCount - ballMgr.tempAddBallCount;
            if (stageBallCount > 0)
            {
                Debug.Log("合理");
                DataRecord.SaveStageBallsMessage(stageBallCount, ballMgr.tempAddBallCount, ballMgr.ballCountUIPosition.x);
            }
            else
            {
                Debug.Log("不合理");
            }


        }

        // The snapshot also stores sortIndex and key, and the method returns DataRecord's save
        // result.
        return DataRecord.SaveStageBlocksMessage(typeArray, numArray, _parentDownCounter, _num2WillShowRow, _presentScore,_isCanRevive,stageRowdata.sortIndex,this.key);
    }


    protected bool ClearDataOfBlocksAndBalls()
    {
        DataRecord.ClearStageMessage();
        return true;
    }
    public override void Deal2ClearAllMsg(bool showEffect = false)
    {
        DestoryAllBlocksEntity(showEffect);
        DestoryAllPropsEntity(showEffect);
        ClearDataOfBlocksAndBalls();
        ResetBlocksParentTF();
    }

    public override void Deal2SaveGameProcess()
    {
        SaveBlocksAndBallsMessega();
    }

    public override void Deal2UpdateGameUIInfo()
    {
        OnChangeScore(presentScore, GetScorePercent(presentScore));
        OnChangeConfig(_num2WillShowRow);
    }

    public override bool Deal2JudgeGameFinished()
    {
        // Uses the same finish rule as Deal2EndOfTurn.
        return _num2WillShowRow < 0 && IsAllBlockCrashed();
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // Pending HTTP reports are polled every frame.
        SendHTTPMessageByUpdate();
        SendHTTPDebugMessageByUpdate();
        // Destroyed popups are removed in place; stepping i and count back keeps the next item
        // from being skipped and the index in range.
        for(int i = 0,count = _scoreCompList.Count; i < count; i++)
        {
            if(!_scoreCompList[i].isDestroyed)
            {
                _scoreCompList[i].DoUpdate();
            }
            else
            {
                _scoreCompList.RemoveAt(i);
                i--;
                count--;
            }
        }
    }

    //是否需要降低难度
    protected bool IsNeed2ReduceDifficulty()
    {
        // True from the third repeat on; always false when _repeatTrack is -1.
        return _repeatTrack >= 3;
    }

    #region 汇报异常数据所需要的相关变量和方法
    public override void RecieveMessageFromOthers(int type, string message)
    {
        switch (type)
        {
            case 0://汇报非正常情况下的相关参数
                // A repeated message is appended only once, each one prefixed with "M" as a
                // separator.
                if (!debugMessage.Contains(message))
                {
                    debugMessage += "M" + message;
                }
                break;
            case 1://汇报处于这一次死亡流程中死亡方块个数
                deadBlockCount++;
                break;
            case EMessageType.Stage_UI://汇报关卡开始方式
                gameBeginType = message;
                break;
        }
    }
    #endregion

    #region 汇报玩家通关情况相关资料
    /// <summary>
    /// Result report state: Begin2SendHTTPMessage fills httpUrl and sets the flag, and
    /// SendHTTPMessageByUpdate then sends the request and disposes it.
    /// </summary>
    private bool isSendHttpMsg = false;
    private WWW getData;
    private string httpUrl = string.Empty;
    /// <summary>
    /// A second channel for debug reports, armed only inside URL2SendHTTP when the score is
    /// abnormal.
    /// </summary>
    private bool isSendDebugMsg = false;
    private WWW getDebugData;
    private string debugMessageURL = string.Empty;
    private string gameBeginType = string.Empty;
    private string debugMessage = string.Empty;
    private int deadBlockCount = 0;
    /// <summary>
    /// Builds the result URL. A score above CaculateMaxScoreInLevel, or a win below
    /// CaculateMinScoreInLevel, also queues a detailed debug report. The two result URLs differ
    /// only in str_param7.
    /// </summary>
    private string URL2SendHTTP(int sortIndex, int section, int score, int winOrfail, int key)
    {

        string url = string.Empty;
        //如果出现异常话 发送两条消息
        //异常消息1
        //1.score过高
        //2.分数低于最低分数
        //异常消息2
        //详细的调试信息
        if (score > CaculateMaxScoreInLevel() || (winOrfail == 1 && score < CaculateMinScoreInLevel()))
        {
            url = GameSettings.statisticsURL + "/?game_name=" + Application.productName + "&stcs_type=2&i_param1=" + sortIndex + "&i_param2=" + section + "&i_param3=" + score + "&i_param4=" + winOrfail + "&i_param9=" + key +
        "&str_param8=" + DataSingleton.Instance.levelRowDataVerson + "&str_param7=9.99.9999";

            string errorType = "Max";
            // "Min" is reported only when the score is under the minimum; otherwise the trigger
            // was the maximum.
            if (score < CaculateMinScoreInLevel())
            {
                errorType = "Min";
            }
            isSendDebugMsg = true;
            string detailDebugMessage = "关卡ID" + key + "M错误信息" + debugMessage + "M游戏开局类型" + gameBeginType +
                "M轮次中最大的分数" + _maxDeadScoreOneTurn + "M死亡的方块数字" + deadBlockCount + 
                "M异常信息" + errorType;

            // Collected debug data is cleared once packed, so each report holds only what arrived
            // since the last one.
            debugMessage = string.Empty;
            debugMessageURL = GameSettings.statisticsURL + "/?game_name=" + Application.productName + "&stcs_type=3&str_param7=" + WWW.EscapeURL(detailDebugMessage);
            deadBlockCount = 0;
        }
        else
        {
          url = GameSettings.statisticsURL + "/?game_name=" + Application.productName + "&stcs_type=2&i_param1=" + sortIndex + "&i_param2=" + section + "&i_param3=" + score + "&i_param4=" + winOrfail + "&i_param9=" + key +
        "&str_param8=" + DataSingleton.Instance.levelRowDataVerson + "&str_param7=" + Application.version;
        }
        return url;
    }

    //开始发送http请求
    private void Begin2SendHTTPMessage(int sortIndex, int section, int score, int winOrfail, int key)
    {
        httpUrl = string.Empty;
        httpUrl = URL2SendHTTP(sortIndex, section, score, winOrfail, key);
        // A new call overwrites a request that hasn't started yet.
        isSendHttpMsg = true;
    }

    private void SendHTTPMessageByUpdate()
    {
        //如果需要发送消息的话：
        if (isSendHttpMsg)
        {
            // With no network the pending report is dropped, along with any request in flight, and
            // is not retried.
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                isSendHttpMsg = false;
                httpUrl = null;
                if(getData != null)
                {
                    getData.Dispose();
                    getData = null;
                }
            }
            else
            {
                //如果请求的地址存在 则例行发出请求
                if (!string.IsNullOrEmpty(httpUrl))
                {
                    // httpUrl is cleared right after the request is created, so later frames only
                    // poll it.
                    getData = new WWW(httpUrl);
                    httpUrl = null;
                }
                //如果请求得到了响应 那么去判定请求是否成功  并释放资源
                if (getData != null && getData.isDone)
                {

                    Debug.Log(getData.url);
                    if (getData.error != null)
                    {
                        Debug.Log(getData.error);
                        Debug.LogError("发送失败！");
                    }
                    else
                    {
                        Debug.Log(getData.text);
                        Debug.Log("<color=green>发送成功！</color>");
                    }
                    // The request is disposed after success or error alike, which ends this
                    // report.
                    getData.Dispose();
                    getData = null;
                    httpUrl = null;
                    isSendHttpMsg = false;
                }
            }

        }
        

    }


    /// <summary>
    /// Same polling flow as SendHTTPMessageByUpdate, for the debug channel.
    /// </summary>
    private void SendHTTPDebugMessageByUpdate()
    {
        //如果需要发送消息的话：
        if (isSendDebugMsg)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                debugMessageURL = null;
                isSendDebugMsg = false;
                if (getDebugData != null)
                {
                    getDebugData.Dispose();
                    getDebugData = null;
                }
            }
            else
            {
                //如果请求的地址存在 则例行发出请求
                if (!string.IsNullOrEmpty(debugMessageURL))
                {
                    getDebugData = new WWW(debugMessageURL);
                    debugMessageURL = null;
                }
                //如果请求得到了响应 那么去判定请求是否成功  并释放资源
                if (getDebugData != null && getDebugData.isDone)
                {

                    Debug.Log(getDebugData.url);
                    if (getDebugData.error != null)
                    {
                        Debug.Log(getDebugData.error);
                        Debug.LogError("发送失败！");
                    }
                    else
                    {
                        Debug.Log(getDebugData.text);
                        Debug.Log("<color=green>发送成功！</color>");
                    }
                    getDebugData.Dispose();
                    getDebugData = null;
                    debugMessageURL = null;
                    isSendDebugMsg = false;
                }
            }

        }


    }
    #endregion
}
