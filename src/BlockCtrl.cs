/*
 * Drives one map block's visuals through three sprites. The block's own sprite is a placement hint
 * recoloured by four fixed styles. A child "GlassDeco" sprite can be swapped and toggled. A child
 * "Region" sprite shows a mask chosen from which of the eight neighbouring blocks are unlocked.
 * LoadBlockRegion builds that neighbour bitmask from MapSave and takes the first matching entry in
 * AllMapBlockMasks. The day/night methods tint only the glass and region sprites.
 */
using Data;
using DG.Tweening;
using Framework;
using UnityEngine;

public class BlockCtrl : MonoBehaviour
{

    private SpriteRenderer mSpriteRenderer;
    private SpriteRenderer glassRenderer;
    private SpriteRenderer regionRenderer;

    /// <summary>
    /// Children named exactly "GlassDeco" and "Region" must exist, since transform.Find returns
    /// null otherwise and the GetComponent call on it throws.
    /// </summary>
    private void Awake()
    {
        mSpriteRenderer = GetComponent<SpriteRenderer>();
        glassRenderer = transform.Find("GlassDeco").GetComponent<SpriteRenderer>();
        regionRenderer = transform.Find("Region").GetComponent<SpriteRenderer>();
    }

    public void ShowBlockHint()
    {
        mSpriteRenderer.enabled = true;
    }
    
    public void HideBlockHint()
    {
        mSpriteRenderer.enabled = false;
    }

    /*highLight地皮*/
    private static readonly Color BuildableSytle = "EAE1C2FF".HexColorToColor();
    private static readonly Color OccupiedStyle = "7C969EFF".HexColorToColor();
    private static readonly Color PlaceLegalStyle = "648B2EFF".HexColorToColor();
    private static readonly Color PlaceIllegalStyle = "B6402EFF".HexColorToColor();

    /// <summary>
    /// Styles only recolour the hint sprite, using colours parsed from hex once and shared by all
    /// blocks; visibility stays with ShowBlockHint and HideBlockHint.
    /// </summary>
    public void ShowBuildableStyle()
    {
        mSpriteRenderer.color = BuildableSytle;
    }
    
    public void ShowOccupiedStyle()
    {
        mSpriteRenderer.color = OccupiedStyle;
    }
    
    public void ShowPlaceLegalStyle()
    {
        mSpriteRenderer.color = PlaceLegalStyle;
    }
    
    public void ShowPlaceIllegalStyle()
    {
        mSpriteRenderer.color = PlaceIllegalStyle;
    }

    /// <summary>
    /// Only swaps the decoration sprite; whether it shows is controlled separately by
    /// ShowBlockGlass and HideBlockGlass.
    /// </summary>
    public void SetBlockRandomGlass(Sprite sprite)
    {
        glassRenderer.sprite = sprite;
    }

    public void ShowBlockGlass()
    {
        glassRenderer.enabled = true;
    }

    public void HideBlockGlass()
    {
        glassRenderer.enabled = false;
    }

    /// <summary>
    /// Ordered table: LoadBlockRegion takes the first entry whose IsBlockMaskLegal accepts the
    /// neighbour bitmask, so moving entries can change which sprite a block gets.
    /// </summary>
    private static MapBlockMask[] AllMapBlockMasks =
    {
        new(10, 80, "区域地皮_1"),
        new(18, 72, "区域地皮_2"),
        new(80, 10, "区域地皮_3"),
        new(72, 18, "区域地皮_4"),
        new(251, 4, "区域地皮_5"),
        new(254, 1, "区域地皮_6"),
        new(127, 128, "区域地皮_7"),
        new(223, 32, "区域地皮_8"),
        new(148, 8, "区域地皮_9"),
        new(224, 2, "区域地皮_10"),
        new(41, 16, "区域地皮_11"),
        new(7, 64, "区域地皮_12"),
        new(255, 0, "区域地皮_13"),
    };
    
    public void LoadBlockRegion(MapSave mapSave, Vector2Int blockRef)
    {
        // Bitmask of unlocked neighbours, built up one flag per neighbour; for block (0,0) on a
        // 4×3 map only the right (ID 1), bottom (ID 4) and bottom-right (ID 5) cells pass the
        // bounds tests, giving MiddleRight | BottomMiddle | BottomRight if all three are unlocked.
        byte sceneBlockRegionValue = 0;
        // Blocks are indexed row-major as x + y * Width, with y - 1 as the row above; the ID is
        // computed before the bounds test, but && short-circuits so IsBlockUnlocked only sees IDs
        // of cells inside the map.
        int topLeftBlockID = blockRef.x - 1 + (blockRef.y - 1) * mapSave.Width;
        if(blockRef.x - 1 >= 0 && blockRef.y - 1 >= 0 && mapSave.IsBlockUnlocked(topLeftBlockID))
        {
            sceneBlockRegionValue |= (byte) EMapBlockRegionID.TopLeft;
        }

        int topMiddleBlockID = blockRef.x + (blockRef.y - 1) * mapSave.Width;
        if(blockRef.y - 1 >= 0 && mapSave.IsBlockUnlocked(topMiddleBlockID))
        {
            sceneBlockRegionValue |= (byte) EMapBlockRegionID.TopMiddle;
        }

        int topRightBlockID = blockRef.x + 1 + (blockRef.y - 1) * mapSave.Width;
        if(blockRef.x + 1 < mapSave.Width && blockRef.y - 1 >= 0 && mapSave.IsBlockUnlocked(topRightBlockID))
        {
            sceneBlockRegionValue |= (byte) EMapBlockRegionID.TopRight;
        }

        // Side neighbours stay in the same row, so only the x bound is tested; without it x - 1 =
        // -1 would index the previous row's last cell.
        int middleLeftBlockID = blockRef.x - 1 + blockRef.y * mapSave.Width;
        if(blockRef.x - 1 >= 0 && mapSave.IsBlockUnlocked(middleLeftBlockID))
        {
            sceneBlockRegionValue |= (byte) EMapBlockRegionID.MiddleLeft;
        }
        
        int middleRightBlockID = blockRef.x + 1 + blockRef.y * mapSave.Width;
        if(blockRef.x + 1 < mapSave.Width && mapSave.IsBlockUnlocked(middleRightBlockID))
        {
            sceneBlockRegionValue |= (byte) EMapBlockRegionID.MiddleRight;
        }
        
        // Lower neighbours also need y + 1 below Height, otherwise the ID would run past the last
        // row.
        int bottomLeftBlockID = blockRef.x - 1 + (blockRef.y + 1) * mapSave.Width;
        if(blockRef.x - 1 >= 0 && blockRef.y + 1 < mapSave.Height && mapSave.IsBlockUnlocked(bottomLeftBlockID))
        {
            sceneBlockRegionValue |= (byte) EMapBlockRegionID.BottomLeft;
        }

        int bottomMiddleBlockID = blockRef.x + (blockRef.y + 1) * mapSave.Width;
        if(blockRef.y + 1 < mapSave.Height && mapSave.IsBlockUnlocked(bottomMiddleBlockID))
        {
            sceneBlockRegionValue |= (byte) EMapBlockRegionID.BottomMiddle;
        }

        int bottomRightBlockID = blockRef.x + 1 + (blockRef.y + 1) * mapSave.Width;
        if(blockRef.x + 1 < mapSave.Width && blockRef.y + 1 < mapSave.Height && mapSave.IsBlockUnlocked(bottomRightBlockID))
        {
            sceneBlockRegionValue |= (byte) EMapBlockRegionID.BottomRight;
        }

        /*有遮罩目标直接加载*/
        bool hasMatchMask = false;
        // The matched entry's sprite is loaded by name from "Sprites/Ground" and the loop stops at
        // that first match.
        for (int i = 0; i < AllMapBlockMasks.Length; i++)
        {
            if(AllMapBlockMasks[i].IsBlockMaskLegal(sceneBlockRegionValue))
            {
                hasMatchMask = true;
                regionRenderer.sprite = SingletonDontDestroy<ResourceManager>.Instance.LoadSpriteAsset(
                    AllMapBlockMasks[i].SpriteName,
                    "Sprites/Ground", true);
                break;
            }
        }

        /*如果没有找到匹配的遮罩目标，则清空*/
        if(!hasMatchMask)
        {
            // Clearing on no match keeps a sprite from an earlier load from staying on the block.
            regionRenderer.sprite = null;
        }
    }

    public void SwitchToDay()
    {
        // The hint sprite is left out, so its style colour is not changed by day or night.
        glassRenderer.DOColor(Usual.DaySpriteColor, Usual.SwitchDayNightDuration).SetEase(Ease.Linear);
        regionRenderer.DOColor(Usual.DaySpriteColor, Usual.SwitchDayNightDuration).SetEase(Ease.Linear);
    }
    
    public void SwitchToNight()
    {
        glassRenderer.DOColor(Usual.NightSpriteColor, Usual.SwitchDayNightDuration).SetEase(Ease.Linear);
        regionRenderer.DOColor(Usual.NightSpriteColor, Usual.SwitchDayNightDuration).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Immediate form of SwitchToDay with no tween.
    /// </summary>
    public void SetDay()
    {
        glassRenderer.color = Usual.DaySpriteColor;
        regionRenderer.color = Usual.DaySpriteColor;
    }
    
    public void SetNight()
    {
        glassRenderer.color = Usual.NightSpriteColor;
        regionRenderer.color = Usual.NightSpriteColor;
    }
}
