/*
 * Plain square block with its number label centered and no special death behavior.
 */
using UnityEngine;
using XFramework;

/// <summary>
/// 正方形实体类
/// </summary>
public class SquareBlock : BaseBlock
{
    public SquareBlock(int number,int row,int column,BaseBlockMgr blockMgr, GameScene scene) : base(number,row,column,1,blockMgr,scene,10001)
    {
        uiInfo.gameObject.transform.localPosition = Vector3.zero;
    }
}
