/*
 * Bomb block whose death plays its effect and sound, runs the base death and scoring, then crashes
 * every block in its column through the scene.
 */
using UnityEngine;
using XFramework;

public class ColumnBoomBlock : BaseBlock
{
    public ColumnBoomBlock(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) : base(number, row, column, 7, blockMgr, scene,10017)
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
        #endregion

        #region 播放死亡的声音
        WEntry.instance.GetManager<WAudioManager>().Play(10011);
        #endregion
        // Base death runs before the column crash.
        base.Deal2DeadAndCalScore();

        #region 炸一列
        ((GamingScene)ownerScene).CrashtBlocksByColumn(column);
        #endregion
    }
}
