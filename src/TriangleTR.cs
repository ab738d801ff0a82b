/*
 * Top-right triangle block whose number label sits 0.2 right and 0.2 up from the center.
 */
using UnityEngine;
using XFramework;

/// <summary>
/// 右上直角三角形实体类
/// </summary>
public class TriangleTR : BaseBlock
{
    public TriangleTR(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) : base(number, row, column, 5, blockMgr, scene,10007)
    {
        uiInfo.gameObject.transform.localPosition = new Vector2(0.2f, 0.2f);
    }
}
