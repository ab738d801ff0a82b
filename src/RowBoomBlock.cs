/*
 * Bomb block whose death plays its effect and sound, runs the base death and scoring, then crashes
 * every block in its row.
 */
using UnityEngine;
using XFramework;

/// <summary>
/// 对称炸弹实体类
/// </summary>
public class RowBoomBlock : BaseBlock
{
    public RowBoomBlock(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) : base(number, row, column, 10, blockMgr, scene,10018)
    {
        uiInfo.gameObject.transform.localPosition = Vector3.zero;
    }

    protected override void Deal2DeadAndCalScore()
    {
        //播放死亡特效和音效
        #region 播放死亡特效
        WEffect effect = new WEffect(10009);
        effect.transform.position = transform.position;
        ((GamingScene)ownerScene).AddEffect(effect);
        #endregion
        #region 播放死亡的声音
        WEntry.instance.GetManager<WAudioManager>().Play(10011);
        #endregion
        // Base death runs before the row crash.
        base.Deal2DeadAndCalScore();

        #region 炸一行
        ((GamingScene)ownerScene).CrashBlocksByRow(row);
        #endregion
    }


}
