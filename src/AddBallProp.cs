/*
 * A grid pickup that, when a collider not on layer 10 enters it, adds a ball at that collider's
 * position and plays the configured hit sound; it then shows its death effect and destroys itself.
 */
using UnityEngine;
using XFramework;

public class AddBallProp : BaseProp
{
    public AddBallProp(int row,int column, GamingScene scene) : base(10002, row, column,21, scene)
    {
    }

    protected override void OnTriggerEnter2D(Collider2D obj)
    {
        if (obj.gameObject.layer != 10)
        {
            ((GamingScene)ownerScene).GetEntityManager<BallMgr>().AddNewBall(obj.gameObject.transform.position, true);
            #region  播放增加球声音
            // If no audio row exists for hitaudio, nothing is played.
            AudioRowData audioRowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(_rowData.hitaudio);
            if(audioRowData != null)
            {
                WEntry.instance.GetManager<WAudioManager>().Play(audioRowData.key);
            }
            #endregion
        }
        // Any collider that enters, on layer 10 or not, uses up the pickup.
        ShowNormalDeadEffect();
        DoDestroy();

    }

    public override void ShowNormalDeadEffect()
    {
        // The base death effect runs first, then the configured hiteffect is spawned at the
        // pickup's position.
        base.ShowNormalDeadEffect();
        #region 播放增加球的特效
        WEffect effect = new WEffect(rowData.hiteffect);
        effect.transform.position = transform.position;
        ((GamingScene)ownerScene).AddEffect(effect);
        #endregion
    }
}
