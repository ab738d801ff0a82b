/*
 * Level select grid. DoStart caches the back button, the scroll content and a hidden cell
 * template. Each Open rebuilds the stage buttons from levelInfoDataList and then sets the scroll
 * offset. Buttons are created only when missing and reused on later opens, while number, stars and
 * lock are refreshed every time. Clicking an unlocked stage closes the panel, and once it has
 * closed, either restores the saved game or starts a new one in the current GamingScene, then
 * opens GamePanel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 关卡选择：按 sortIndex 列出全部关卡（星数、锁定状态），点击已解锁关卡开始或继续游戏。
/// 打开参数 int[] { sortIndex } 时滚动到该关卡
/// </summary>
public class ChallengePanel : CPanel
{
    #region 变量
    const int COLUMN = 5;
    const float CELL_WIDTH = 200f;
    const float CELL_HEIGHT = 220f;
    /// <summary>
    /// 可见区域内完整显示的行数
    /// </summary>
    const int VISIBLE_ROWS = 7;

    Button _button_back;
    RectTransform _content;
    /// <summary>
    /// 未滚动时列表的位置
    /// </summary>
    Vector2 _contentPos;
    GameObject _stageTemplate;
    /// <summary>
    /// 关卡按钮，下标与 levelInfoDataList 一致
    /// </summary>
    List<Button> _stageButtons = new List<Button>();
    #endregion

    public ChallengePanel() : base("challenge_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        _button_back = GetComponentInNode<Button>("Button_back");
        _content = GetComponentInNode<RectTransform>("Content");
        // Stored once so every Open offsets from the same origin instead of accumulating scrolls.
        _contentPos = _content.anchoredPosition;
        _stageTemplate = GetComponentInNode<RectTransform>("StageTemplate").gameObject;
        _stageTemplate.SetActive(false);
        _button_back.onClick.AddListener(OnBackHome);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        Deal2RefreshStages();
        // 有参数时把该关卡所在行滚到第二行，否则从第一行开始
        int row = 0;
        if (args != null && args.Length > 0 && args[0] is int[] && (args[0] as int[]).Length > 0)
        {
            int total = (DataSingleton.Instance.levelInfoDataList.Count + COLUMN - 1) / COLUMN;
            // Example: sortIndex 23 with 60 levels gives total 12, row 22 / 5 - 1 = 3, clamp 0..5
            // keeps 3, so the level's row (index 4) shows second. With 30 levels the upper bound
            // is 0, so the list stays at the top.
            row = Mathf.Max(0, (args[0] as int[])[0] - 1) / COLUMN - 1;
            row = Mathf.Clamp(row, 0, Mathf.Max(0, total - VISIBLE_ROWS));
        }
        // Each row scrolled moves the content up one cell height.
        _content.anchoredPosition = _contentPos + new Vector2(0, row * CELL_HEIGHT);
        base.Open(direct, args);
    }

    /// <summary>
    /// 创建缺少的关卡按钮，刷新编号、星数和锁定状态
    /// </summary>
    void Deal2RefreshStages()
    {
        var levelList = DataSingleton.Instance.levelInfoDataList;
        for (int i = 0; i < levelList.Count; i++)
        {
            int sortIndex = levelList[i].sortIndex;
            int key = levelList[i].key;
            if (i >= _stageButtons.Count)
            {
                GameObject obj = Object.Instantiate(_stageTemplate, _content);
                obj.SetActive(true);
                RectTransform rectTf = obj.GetComponent<RectTransform>();
                // Five cells centred on x = 0: index 0 at -400, index 4 at 400; each grid row
                // steps down 220.
                rectTf.anchoredPosition = new Vector2((i % COLUMN - (COLUMN - 1) / 2f) * CELL_WIDTH, -(i / COLUMN) * CELL_HEIGHT);
                Button button = obj.GetComponent<Button>();
                // The closure keeps the copies made in this iteration, so each button reports its
                // own stage.
                button.onClick.AddListener(() => OnClickStage(sortIndex, key));
                _stageButtons.Add(button);
            }
            Transform tf = _stageButtons[i].transform;
            tf.gameObject.name = "Button_stage" + sortIndex;
            tf.GetComponentInChildren<Text>().text = sortIndex.ToString();
            int stars = DataRecord.GetStageStarsByIndex(sortIndex);
            for (int s = 1; s <= 3; s++)
            {
                // A stage with 2 stars shows star images 1 and 2 and hides 3.
                tf.Find("Image_star" + s).gameObject.SetActive(stars >= s);
            }
            // A negative comparison marks the stage locked, the same test OnClickStage uses to
            // ignore the click.
            tf.Find("Image_lock").gameObject.SetActive(MyTools.Easy2Compare2UnlockStageCount(sortIndex) < 0);
        }
    }

    #region 按钮事件
    protected override void OnPressBack()
    {
        base.OnPressBack();
        // The back key takes the same path as the back button.
        OnBackHome();
    }

    void OnBackHome()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel panel) =>
        {
            // HomePanel opens only in the close callback, after this panel has finished closing.
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<HomePanel>();
        });
    }

    /// <summary>
    /// 已解锁的关卡：有存档则继续，否则重新开始；锁定的关卡只响应点击音效
    /// </summary>
    void OnClickStage(int sortIndex, int key)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        if (MyTools.Easy2Compare2UnlockStageCount(sortIndex) < 0)
        {
            return;
        }
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel panel) =>
        {
            GamingScene gamingScene = WEntry.instance.GetManager<GameSceneManager>().currentScene as GamingScene;
            // A saved record for this stage key resumes the game; otherwise the stage starts
            // fresh.
            if (DataRecord.HasStageMessage(key))
            {
                gamingScene.RestoreGame(BlockMgrType.stageBlockMgr, key);
            }
            else
            {
                gamingScene.StartGame(BlockMgrType.stageBlockMgr, key);
            }
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<GamePanel>();
        });
    }
    #endregion
}
