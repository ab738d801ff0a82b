/*
 * Top-left triangle block whose number label sits 0.2 left and 0.2 up from the center.
 */
using UnityEngine;
using XFramework;

/// <summary>
/// 左上直角三角形实体类
/// </summary>
public class TriangleTL : BaseBlock
{
    public TriangleTL(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) : base(number, row, column, 6, blockMgr, scene,10006)
    {
        uiInfo.gameObject.transform.localPosition = new Vector2(-0.2f, 0.2f);


    }
}
