/*
 * Bottom-right triangle block whose number label sits 0.2 right and 0.2 down from the center.
 */
using UnityEngine;
using XFramework;

/// <summary>
/// 右下直角三角形实体类
/// </summary>
public class TriangleBR : BaseBlock
{
    public TriangleBR(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) : base(number, row, column, 4, blockMgr, scene,10005)
    {
        uiInfo.gameObject.transform.localPosition = new Vector2(0.2f, -0.2f);

    }
}
