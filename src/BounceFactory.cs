/*
 * Maps a gameplay type to a block manager. Only stageBlockMgr is handled, producing a
 * BaseStageBlockMgr; any other value returns false with a null manager.
 */
using UnityEngine;

/// <summary>
/// 玩法类型
/// </summary>
public enum BlockMgrType
{
    stageBlockMgr,
}

/// <summary>
/// 按玩法类型构造方块管理类
/// </summary>
public static class BounceFactory
{
    public static bool TryCreateBlockMgrByType(BlockMgrType type, Transform parent, GamingScene scene, int key, out BaseBlockMgr blockMgr)
    {
        switch (type)
        {
            case BlockMgrType.stageBlockMgr:
                blockMgr = new BaseStageBlockMgr(parent, scene, key);
                return true;
        }
        blockMgr = null;
        return false;
    }
}
