/*
 * Sets up the game at startup. Awake turns off collisions for the listed layer pairs and creates
 * the UI manager. Start loads the home level into GamingScene through MainSceneLoader and then
 * opens HomePanel.
 */
using UnityEngine;

/// <summary>
/// 游戏入口：设置物理层、注册界面管理器并加载首个场景
/// </summary>
public class GameEntry : WEntry
{
    /// <summary>
    /// 互不碰撞的物理层对：小球(12,13,15)穿过下墙(9)且互不碰撞；道具(14)不碰墙(8,9)、方块(11)与道具
    /// </summary>
    private static readonly int[] IGNORE_LAYER_PAIRS = { 12, 9, 13, 9, 12, 12, 12, 13, 13, 13, 15, 15, 12, 15, 13, 15, 14, 8, 14, 9, 14, 11, 14, 14 };

    protected override void Awake()
    {
        base.Awake();
        // The array is read as consecutive pairs, so its length must stay even.
        for (int i = 0; i < IGNORE_LAYER_PAIRS.Length; i += 2)
        {
            Physics2D.IgnoreLayerCollision(IGNORE_LAYER_PAIRS[i], IGNORE_LAYER_PAIRS[i + 1]);
        }
        GetManager<GameUIManager>();
    }

    protected override void Start()
    {
        base.Start();
        LoadingStateArgs loadingStateArgs = new LoadingStateArgs(GetLogic<MainSceneLoader>(), new object[] { GetLogic<GamingScene>(), EnumLevel.HomeLevel }, typeof(GamingState), null, (bool isSuccess) =>
        {
            GetManager<GameUIManager>().OpenPanel<HomePanel>(false, null);
        });
        gameMachine.Enter<WLoadingState>(loadingStateArgs);
    }
}
