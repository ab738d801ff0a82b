/*
 * Bomb block that, after the base death and scoring, crashes the 3x3 area around itself: rows
 * row-1 to row+1 in each of columns column-1, column and column+1.
 */
using UnityEngine;
using XFramework;

public class RoundBoomBlock : BaseBlock
{
    public RoundBoomBlock(int number, int row, int column,BaseBlockMgr blockMgr, GameScene scene) : base(number, row, column, 9, blockMgr, scene,10020)
    {
        uiInfo.gameObject.transform.localPosition = Vector3.zero;
    }

    protected override void Deal2DeadAndCalScore()
    {
        //播放死亡特效和音效
        #region 播放死亡特效
        WEffect effect = new WEffect(10007);
        effect.transform.position = transform.position;
        ((GamingScene)ownerScene).AddEffect(effect);
        #endregion
        #region 播放死亡的声音
        WEntry.instance.GetManager<WAudioManager>().Play(10011);
        #endregion
        // Base death runs before the surrounding crash.
        base.Deal2DeadAndCalScore();

        #region 炸三列
        ((GamingScene)ownerScene).CrashtBlocksByColumn(column - 1, row - 1, row + 1);
        ((GamingScene)ownerScene).CrashtBlocksByColumn(column, row - 1, row + 1);
        ((GamingScene)ownerScene).CrashtBlocksByColumn(column + 1, row - 1, row + 1);
        #endregion
    }
}
