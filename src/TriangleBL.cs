/*
 * Bottom-left triangle block whose number label sits 0.2 left and 0.2 down from the center.
 */
using UnityEngine;
using XFramework;

/// <summary>
/// 左下直角三角形实体类
/// </summary>
public class TriangleBL : BaseBlock
{
    public TriangleBL(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) : base(number, row, column, 3, blockMgr, scene,10004)
    {
        uiInfo.gameObject.transform.localPosition = new Vector2(-0.2f, -0.2f);
    }
}
