/*
 * Bomb block whose death spawns two effects and a sound, runs the base death and scoring, then
 * crashes its whole row and then its whole column.
 */
using UnityEngine;
using XFramework;

public class DoubleBoomBlock : BaseBlock
{
    public DoubleBoomBlock(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) : base(number, row, column, 8, blockMgr, scene,10019)
    {
        uiInfo.gameObject.transform.localPosition = Vector3.zero;
    }

    protected override void Deal2DeadAndCalScore()
    {
        //播放死亡特效和音效
        #region 播放死亡特效
        WEffect effect = new WEffect(10008);
        effect.transform.position = transform.position;
        ((GamingScene)ownerScene).AddEffect(effect);

        // The effect variable is reused for the second effect, which is also placed at the block's
        // position.
        effect = new WEffect(10009);
        effect.transform.position = transform.position;
        ((GamingScene)ownerScene).AddEffect(effect);
        #endregion
        #region 播放死亡的声音
        WEntry.instance.GetManager<WAudioManager>().Play(10011);
        #endregion
        // Base death runs before the row and column crashes.
        base.Deal2DeadAndCalScore();

        #region 炸一行
        ((GamingScene)ownerScene).CrashBlocksByRow(row);
        #endregion
        #region 炸一列
        ((GamingScene)ownerScene).CrashtBlocksByColumn(column);
        #endregion
    }


}
