/*
 * Builds and updates the editor's scene view of a map. It covers a grid of block objects, pooled
 * decoration sprites, building hint objects, and a ground tile layer whose sprite for each cell
 * depends on its eight neighbours. Init must run first, because it caches the child roots these
 * objects are parented under. LoadAllBlocks and LoadAllBlockRegion must run before the block and
 * region show, hide, highlight and change methods, because they create the dictionaries those
 * methods read. Map size, block states, region visibility and the decoration and building lists
 * all come from the MapEditor singleton.
 */
using Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapEditorEnvironmentManager : Singleton<MapEditorEnvironmentManager>
{
    #region 地块相关
    public GameObject blockPrefab;
    private Transform blockRoot;

    /// <summary>
    /// Keyed by grid coordinate (column, row). It stays null until LoadAllBlocks creates it.
    /// </summary>
    private Dictionary<Vector2Int, BlockCtrl> allShowingBlocks;

    /// <summary>
    /// 初始化地块根节点
    /// </summary>
    public void Init()
    {
        // Each step caches a child found by path under this object, so the children Block,
        // Decoration, Decoration/DecoPlaceHint, Building and BlockRegion are expected to exist.
        InitBlock();
        InitDecoration();
        InitDecoPlaceHint();
        InitBuilding();
        InitBlockRegion();
    }

    private void InitBlock()
    {
        blockRoot = transform.Find("Block");
    }

    /// <summary>
    /// 加载地图所有地块
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void LoadAllBlocks(int width,int height)
    {
        // The capacity is width*height because exactly one entry is added per cell. A new
        // dictionary replaces any earlier one.
        allShowingBlocks = new Dictionary<Vector2Int, BlockCtrl>(width * height);
        for (int h = 0; h < height; h++)
        {
            for (int w = 0; w < width; w++)
            {
                Vector2Int refPos = new Vector2Int(w, h);
                BlockCtrl blockCtrl = Instantiate(blockPrefab, blockRoot).GetComponent<BlockCtrl>();
                // Blocks are centred in their cell. With a BlockSize of 1, cell (2,3) sits at
                // (2.5, 0, 3.5).
                blockCtrl.transform.position = new Vector3((w + 0.5f) * EnvironmentManager.BlockSize, 0, (h + 0.5f) * EnvironmentManager.BlockSize);

                allShowingBlocks.Add(refPos, blockCtrl);

                // Random.Range with int bounds excludes the maximum, so each block gets one of the
                // grass sprites numbered 1 to 8.
                blockCtrl.SetBlockRandomGlass(Resources.Load<Sprite>(string.Format("Sprites/Glass/草_{0}", UnityEngine.Random.Range(1, 9))));
                //显示地块的状态
                int blockIndex = h * width + w;
                // The state index is row-major, h*width+w, so in a 10-wide map cell (3,2) is index
                // 23. A true state shows the buildable style and false shows the occupied style.
                if(Singleton<MapEditor>.Instance.GetEditBlockStat(blockIndex))
                {
                    blockCtrl.ShowBuildableStyle();
                }
                else
                {
                    blockCtrl.ShowOccupiedStyle();
                }
            }
        }
    }

    /// <summary>
    /// 显示全部的地块Hint
    /// </summary>
    public void ShowAllBlockHint()
    {
        // Needs LoadAllBlocks to have run, since it walks every entry of allShowingBlocks.
        foreach (var item in allShowingBlocks)
        {
            item.Value.ShowBlockHint();
        }
    }
    /// <summary>
    /// 隐藏全部的地块Hint
    /// </summary>
    public void HideAllBlockHint()
    {
        foreach (var item in allShowingBlocks)
        {
            item.Value.HideBlockHint();
        }
    }

    /// <summary>
    /// 高亮地块
    /// </summary>
    /// <param name="refPos">需要高亮的地块</param>
    public void HighlightBlock(Vector2Int refPos)
    {
        // The indexer throws KeyNotFoundException for a coordinate outside the loaded grid.
        // CancelHighlightBlock does not remember the earlier style; it restores buildable or
        // occupied from the stat its caller passes.
        allShowingBlocks[refPos].ShowPlaceIllegalStyle();
    }

    /// <summary>
    /// 关闭高亮地块
    /// </summary>
    /// <param name="refPos"></param>
    /// <param name="stat">是否可建造</param>
    public void CancelHighlightBlock(Vector2Int refPos,bool stat)
    {
        BlockCtrl blockCtrl=allShowingBlocks[refPos];
        if (stat)
        {
            blockCtrl.ShowBuildableStyle();
        }
        else
        {
            blockCtrl.ShowOccupiedStyle();
        }
    }
    #endregion

    #region 装饰品相关
    /// <summary>
    /// Keyed by the decoration's data object. A removed entry gives its renderer to
    /// allDecorationPool instead of destroying it.
    /// </summary>
    private Dictionary<DecorationData, SpriteRenderer> allShowingDecorations=new Dictionary<DecorationData, SpriteRenderer>();
    private Queue<SpriteRenderer> allDecorationPool = new Queue<SpriteRenderer>();

    public GameObject buildingHintPrefab;
    private Transform buildingRoot;
    private Dictionary<RegionBuildData, GameObject> allShowingBuildings = new Dictionary<RegionBuildData, GameObject>(10);

    private Transform decorationRoot;
    //放置装饰品时用于提示的渲染器
    private SpriteRenderer decoPlaceHint;
    /// <summary>
    /// Handle of the follow-mouse coroutine, kept so EndDecoPlaceHint can stop it.
    /// </summary>
    private Coroutine decoPlaceHintCor;
    /// <summary>
    /// 初始化装饰品根节点
    /// </summary>
    private void InitDecoration()
    {
        decorationRoot = transform.Find("Decoration");
    }

    /// <summary>
    /// 添加新装饰品
    /// </summary>
    /// <param name="decorationData"></param>
    public void AddNewDecoration(DecorationData decorationData)
    {
        DecorationData data =decorationData;
        SpriteRenderer spriteRenderer=GetDecoRenderer();
        spriteRenderer.transform.position =new Vector3(data.WorldPosX,0,data.WorldPosZ);
        spriteRenderer.sprite =Resources.Load<Sprite>("Sprites/Decoration/" + data.DecorationName);

        // Add throws ArgumentException if this data is already shown. The last step leaves the new
        // decoration highlighted blue until CancelHighlightDecoration.
        allShowingDecorations.Add(data, spriteRenderer);
        AutoSetDecorationSortingOrder(spriteRenderer, data.WorldPosZ);
        HighlightDecoration(decorationData);
    }

    /// <summary>
    /// 改变装饰品的位置
    /// </summary>
    /// <param name="decorationData"></param>
    public void ChangeDecorationPosition(DecorationData decorationData)
    {
        SpriteRenderer spriteRenderer;
        // Data that is not shown is ignored. The sorting order is recomputed because it depends on
        // z.
        if (allShowingDecorations.TryGetValue(decorationData,out spriteRenderer))
        {
            spriteRenderer.transform.position = new Vector3(decorationData.WorldPosX, 0, decorationData.WorldPosZ);
            AutoSetDecorationSortingOrder(spriteRenderer, decorationData.WorldPosZ);
        }
    }

    /// <summary>
    /// 获取鼠标所选的装饰品数据
    /// </summary>
    /// <returns></returns>
    public DecorationData GetCurrentMouseChosenDecoration(Vector3 worldGroundPos)
    {
        if (allShowingDecorations.Count == 0)
            return null;

        foreach(var item in allShowingDecorations)
        {
            Vector2 spriteSize = item.Value.size;

            // The hit test works on the ground plane. x must lie strictly within half the sprite
            // width of WorldPosX. z must lie strictly between WorldPosZ and WorldPosZ plus the
            // sprite height divided by sin 40° (about 0.643), so a height of 2 covers about 3.11
            // units of z. The first match in dictionary order is returned, not the one drawn in
            // front, and null means nothing was hit.
            if (worldGroundPos.x < item.Key.WorldPosX + spriteSize.x / 2 &&
                worldGroundPos.x > item.Key.WorldPosX - spriteSize.x / 2 &&
                worldGroundPos.z < item.Key.WorldPosZ + spriteSize.y / Mathf.Sin(40 * Mathf.Deg2Rad) &&
                worldGroundPos.z > item.Key.WorldPosZ)
            {
                return item.Key;
            }
        }
        return null;
    }

    public void HighlightDecoration(DecorationData data)
    {
        SpriteRenderer spriteRenderer;
        if (allShowingDecorations.TryGetValue(data,out spriteRenderer))
        {
            // Blue marks the selected decoration. Data that is not shown is ignored, as in
            // CancelHighlightDecoration.
            spriteRenderer.color = Color.blue;
        }
    }

    public void CancelHighlightDecoration(DecorationData data)
    {
        SpriteRenderer spriteRenderer;
        if (allShowingDecorations.TryGetValue(data, out spriteRenderer))
        {
            spriteRenderer.color = Color.white;
        }
    }

    /// <summary>
    /// 加载所有的装饰品
    /// </summary>
    public void LoadAllDecorations()
    {
        // Unlike AddNewDecoration, loaded decorations are not highlighted. A data object that
        // appears twice in the list would make Add throw.
        var alldatas=Singleton<MapEditor>.Instance.CurrentMapData.GetAllDecorationDatas();
        for(int i=0;i<alldatas.Count;i++)
        {
            var data=alldatas[i];
            SpriteRenderer spriteRenderer = GetDecoRenderer();
            spriteRenderer.transform.position = new Vector3(data.WorldPosX, 0, data.WorldPosZ);
            spriteRenderer.sprite = Resources.Load<Sprite>("Sprites/Decoration/" + data.DecorationName);

            allShowingDecorations.Add(data, spriteRenderer);
            AutoSetDecorationSortingOrder(spriteRenderer, data.WorldPosZ);
        }
    }

    private void AutoSetDecorationSortingOrder(SpriteRenderer spriteRenderer,float worldZ)
    {
        // Lower z gets a higher order, so it draws in front. A z of 12.7 truncates to 12 and gives
        // order 78, while z 3 gives 87. Decorations within the same whole unit of z share an
        // order.
        spriteRenderer.sortingOrder = 90 - (int)(worldZ);
    }
    private SpriteRenderer GetDecoRenderer()
    {
        // Pooled renderers keep the rotation, parent and sorting layer they got at creation, so
        // only reactivation is needed. The caller then sets position, sprite and order.
        if(allDecorationPool.Count>0)
        {
            var renderer=allDecorationPool.Dequeue();
            renderer.gameObject.SetActive(true);
            return renderer;
        }
        // New objects are tilted 40° about x, the same angle used by GetOffZ and the hit test.
        // They are drawn on the "Building" sorting layer.
        var decorationObj = new GameObject("Decoration") { transform = { rotation = Quaternion.Euler(40, 0, 0) } };
        decorationObj.transform.SetParent(decorationRoot);
        var spriteRenderer=decorationObj.AddComponent<SpriteRenderer>();
        spriteRenderer.sortingLayerName = "Building";
        return spriteRenderer;
    }

    public void RecycleDeocration(DecorationData decorationData)
    {
        SpriteRenderer spriteRenderer;
        if (allShowingDecorations.TryGetValue(decorationData, out spriteRenderer))
        {
            // The colour is reset so a blue highlight does not carry over when the renderer is
            // reused from the pool. Data that is not shown is ignored.
            spriteRenderer.color = Color.white;
            spriteRenderer.gameObject.SetActive(false);
            allDecorationPool.Enqueue(spriteRenderer);
            allShowingDecorations.Remove(decorationData);
        }
    }

    /// <summary>
    /// 初始化装饰品的Hint
    /// </summary>
    private void InitDecoPlaceHint()
    {
        decoPlaceHint = transform.Find("Decoration/DecoPlaceHint").GetComponent<SpriteRenderer>();
    }

    public void StartDecoPlaceHint(string decoName)
    {
        decoPlaceHint.gameObject.SetActive(true);
        decoPlaceHint.sprite = Resources.Load<Sprite>("Sprites/Decoration/" + decoName);
        // The coroutine keeps running until EndDecoPlaceHint stops it through decoPlaceHintCor.
        decoPlaceHintCor = StartCoroutine(DecoPlaceHint_IE());
    }

    private IEnumerator DecoPlaceHint_IE()
    {
        while (true)
        {
            // The mouse is converted to a world point with no depth added. It is then moved
            // forward in z by GetOffZ of its height, which carries it down a 40° slope to y = 0.
            // The hint follows that ground point every frame.
            Vector3 mousePosInWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 decoHintPos = new Vector3(mousePosInWorldPos.x,0,mousePosInWorldPos.z+MapEditorCameraController.GetOffZ(mousePosInWorldPos.y));

            decoPlaceHint.transform.position=decoHintPos;
            yield return null;
        }
    }
    public void ChangePlaceDeco(string decoName)
    {
        // Swaps only the sprite. The running coroutine keeps moving the same renderer.
        decoPlaceHint.sprite = Resources.Load<Sprite>("Sprites/Decoration/" + decoName);
    }

    public void EndDecoPlaceHint()
    {
        // Pairs with StartDecoPlaceHint. The hint renderer is hidden, not destroyed, and the next
        // start reuses it.
        StopCoroutine(decoPlaceHintCor);
        decoPlaceHint.gameObject.SetActive(false);
    }

    /// <summary>
    /// 初始化建筑的根节点
    /// </summary>
    private void InitBuilding()
    {
        buildingRoot=transform.Find("Building");
    }

    /// <summary>
    /// 加载地图的所有建筑
    /// </summary>
    public void LoadAllBuildings()
    {
        //遍历该地图数据地所有区域的建筑数据
        var allBuildingDatas = Singleton<MapEditor>.Instance.CurrentMapData.GetAllBuildingDatas();
        // Walks the array of building lists in order and adds a hint for each entry through
        // AddBuilding.
        for(int i=0;i<allBuildingDatas.Length;i++)
        {
            for(int j=0;j<allBuildingDatas[i].Count;j++)
            {
                AddBuilding(allBuildingDatas[i][j]);
            }
        }
    }

    /// <summary>
    /// 添加新建筑
    /// </summary>
    /// <param name="buildData"></param>
    public void AddBuilding(RegionBuildData buildData)
    {
        // The placement size comes from the building definition looked up by code, while the
        // position comes from the region data.
        BuildingData buildData_building=Singleton<MapEditor>.Instance.GetBuildingData(buildData.BuildingCode);

        GameObject buildingHintObj = Instantiate(buildingHintPrefab, buildingRoot);
        // Unlike blocks, buildings sit at the cell corner without the +0.5 offset, so RefPos (2,3)
        // with BlockSize 1 gives (2, 0, 3). Scale x and y come from the first two PlaceData
        // entries.
        buildingHintObj.transform.position = new Vector3(buildData.RefPosX * EnvironmentManager.BlockSize, 0,
            buildData.RefPosY * EnvironmentManager.BlockSize);
        buildingHintObj.transform.localScale = new Vector3(buildData_building.PlaceData[0], buildData_building.PlaceData[1], 1);

        // Add throws if this data object already has a hint.
        allShowingBuildings.Add(buildData, buildingHintObj);
    }

    /// <summary>
    /// 改变建筑位置
    /// </summary>
    /// <param name="buildData"></param>
    public void ChangeBuildingPosition(RegionBuildData buildData)
    {
        GameObject buildingHintObj;
        if (allShowingBuildings.TryGetValue(buildData,out buildingHintObj))
        {
            // Uses the same corner formula as AddBuilding. Data without a shown hint is ignored.
            buildingHintObj.transform.position = new Vector3(buildData.RefPosX * EnvironmentManager.BlockSize, 0,
                buildData.RefPosY * EnvironmentManager.BlockSize);
        }
    }

    /// <summary>
    /// 移除建筑
    /// </summary>
    /// <param name="buildData"></param>
    public void RemoveBuilding(RegionBuildData buildData)
    {
        GameObject buildingHintObj;
        if (allShowingBuildings.TryGetValue(buildData, out buildingHintObj))
        {
            // DestroyImmediate removes the object at once instead of at the end of the frame.
            // Building hints are not pooled, unlike decorations.
            DestroyImmediate(buildingHintObj);
            allShowingBuildings.Remove(buildData);
        }

    }
    #endregion

    #region 地块颜色播放器造作
    public GameObject BlockRegionPrefab;
    private Transform blockRegionRoot;
    /// <summary>
    /// Keyed by grid coordinate. It stays null until LoadAllBlockRegion creates it.
    /// </summary>
    private Dictionary<Vector2Int, SpriteRenderer> allShowingBlockRegions;

    // 地面图块（背景）
    public Sprite NoRegionBlockSprite;

    // 图块对应表
    private MapBlockMask[] AllMapBlockMasks = new MapBlockMask[]{
            new MapBlockMask(10, 80, "区域地皮_1"),
            new MapBlockMask(18, 72, "区域地皮_2"),
            new MapBlockMask(80, 10, "区域地皮_3"),
            new MapBlockMask(72, 18, "区域地皮_4"),
            new MapBlockMask(251, 4, "区域地皮_5"),
            new MapBlockMask(254, 1, "区域地皮_6"),
            new MapBlockMask(127, 128, "区域地皮_7"),
            new MapBlockMask(223, 32, "区域地皮_8"),
            new MapBlockMask(148, 8, "区域地皮_9"),
            new MapBlockMask(224, 2, "区域地皮_10"),
            new MapBlockMask(41, 16, "区域地皮_11"),
            new MapBlockMask(7, 64, "区域地皮_12"),
            new MapBlockMask(255, 0, "区域地皮_13")
        };

    private void InitBlockRegion()
    {
        blockRegionRoot=transform.Find("BlockRegion");
    }

    /// <summary>
    /// 加载所有地块区域
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void LoadAllBlockRegion(int width,int height)
    {
        // Creates one ground tile per cell, at the cell centre like the blocks, and gives each its
        // sprite from the current region data at once.
        allShowingBlockRegions = new Dictionary<Vector2Int, SpriteRenderer>(width * height);
        for (int h = 0; h < height; h++)
        {
            for (int w = 0; w < width; w++)
            {
                Vector2Int refPos = new Vector2Int(w, h);
                SpriteRenderer spriteRenderer = Instantiate(BlockRegionPrefab, blockRegionRoot).GetComponent<SpriteRenderer>();
                spriteRenderer.transform.position = new Vector3((w + 0.5f) * EnvironmentManager.BlockSize, 0, (h + 0.5f) * EnvironmentManager.BlockSize);

                allShowingBlockRegions.Add(refPos, spriteRenderer);
                SetBlockRegionRendererIsSupposeToBe(spriteRenderer, new Vector2Int(w,h));
            }
        }
    }

    /// <summary>
    /// 刷新全部地块
    /// </summary>
    public void RepaintAllBlockRegion()
    {
        // Recomputes every tile from the current data. ChangeBlockRegion does the smaller
        // nine-cell update for a single change.
        foreach(var item in allShowingBlockRegions)
        {
            SetBlockRegionRendererIsSupposeToBe(item.Value, item.Key);
        }
    }

    /// <summary>
    /// 设置spriteRenderer和当前blockRef 匹配的图片
    /// </summary>
    /// <param name="spriteRenderer"></param>
    /// <param name="blockRef"></param>
    public void SetBlockRegionRendererIsSupposeToBe(SpriteRenderer spriteRenderer, Vector2Int blockRef)
    {
        // 确定地块模式
        // 
        // 128, 64, 32
        // 16, ~, 8
        //  4,  2, 1

        int blockIndex = blockRef.x+blockRef.y* Singleton<MapEditor>.Instance.CurrentMapData.Width;
        // The index is row-major, x + y*Width. A cell whose own region cannot render gets the
        // background sprite, and its neighbours are not examined.
        if (!Singleton<MapEditor>.Instance.IsCurrentRegionCanRender(blockIndex))
        {
            spriteRenderer.sprite = NoRegionBlockSprite;
            return;
        }

        // Each renderable neighbour sets its bit from the grid above, and the grid's top row is y
        // - 1. Neighbours off the map count as not renderable, because each check tests bounds
        // before calling IsCurrentRegionCanRender. For example, a cell whose only renderable
        // neighbours are to its right, below and below-right gets 8|2|1 = 11.
        byte maskValue = 0;

        // 128 
        int t128index = blockRef.x - 1 + (blockRef.y - 1) * Singleton<MapEditor>.Instance.CurrentMapData.Width;
        if (blockRef.x - 1 >= 0 && blockRef.y - 1 >= 0 &&
            Singleton<MapEditor>.Instance.IsCurrentRegionCanRender(t128index))
        {
            maskValue |= (byte)EMapBlockRegionID.TopLeft;
        }
        // 64
        int t64index = blockRef.x + (blockRef.y - 1) * Singleton<MapEditor>.Instance.CurrentMapData.Width;
        if (blockRef.y - 1 >= 0 &&
            Singleton<MapEditor>.Instance.IsCurrentRegionCanRender(t64index))
        {
            maskValue |= (byte)EMapBlockRegionID.TopMiddle;
        }
        // 32
        int t32index = blockRef.x + 1 + (blockRef.y - 1) * Singleton<MapEditor>.Instance.CurrentMapData.Width;
        if (blockRef.x + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Width && blockRef.y - 1 >= 0 &&
            Singleton<MapEditor>.Instance.IsCurrentRegionCanRender(t32index))
        {
            maskValue |= (byte)EMapBlockRegionID.TopRight;
        }
        // 16
        int t16index = blockRef.x - 1 + blockRef.y * Singleton<MapEditor>.Instance.CurrentMapData.Width;
        if (blockRef.x - 1 >= 0 &&
            Singleton<MapEditor>.Instance.IsCurrentRegionCanRender(t16index))
        {
            maskValue |= (byte)EMapBlockRegionID.MiddleLeft;
        }
        // 8
        int t8index = blockRef.x + 1 + blockRef.y * Singleton<MapEditor>.Instance.CurrentMapData.Width;
        if (blockRef.x + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Width &&
            Singleton<MapEditor>.Instance.IsCurrentRegionCanRender(t8index))
        {
            maskValue |= (byte)EMapBlockRegionID.MiddleRight;
        }
        // 4
        int t4index = blockRef.x - 1 + (blockRef.y + 1) * Singleton<MapEditor>.Instance.CurrentMapData.Width;
        if (blockRef.x - 1 >= 0 && blockRef.y + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Height &&
            Singleton<MapEditor>.Instance.IsCurrentRegionCanRender(t4index))
        {
            maskValue |= (byte)EMapBlockRegionID.BottomLeft;
        }
        // 2
        int t2index = blockRef.x + (blockRef.y + 1) * Singleton<MapEditor>.Instance.CurrentMapData.Width;
        if (blockRef.y + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Height &&
            Singleton<MapEditor>.Instance.IsCurrentRegionCanRender(t2index))
        {
            maskValue |= (byte)EMapBlockRegionID.BottomMiddle;
        }
        // 1
        int t1index = blockRef.x + 1 + (blockRef.y + 1) * Singleton<MapEditor>.Instance.CurrentMapData.Width;
        if (blockRef.x + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Width && blockRef.y + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Height &&
            Singleton<MapEditor>.Instance.IsCurrentRegionCanRender(t1index))
        {
            maskValue |= (byte)EMapBlockRegionID.BottomRight;
        }


        // Entries of AllMapBlockMasks are tried in array order, and the first whose
        // IsBlockMaskLegal accepts the mask wins. Reordering the table can therefore change which
        // sprite appears. The sprite name is loaded from Sprites/Ground, and if no entry accepts
        // the mask the background sprite is used.
        bool find = false;
        //设置对应图片给spriteRenderer
        for (int i = 0; i < AllMapBlockMasks.Length; i++)
        {
            if (AllMapBlockMasks[i].IsBlockMaskLegal(maskValue))
            {
                find = true;
                spriteRenderer.sprite = Resources.Load<Sprite>("Sprites/Ground/" + AllMapBlockMasks[i].SpriteName);
                break;
            }
        }
        if (!find)
        {
            spriteRenderer.sprite = NoRegionBlockSprite;
        }
    }


    /// <summary>
    /// 通过地块坐标，刷新该地块和其周围的所有地块
    /// </summary>
    /// <param name="blockRef"></param>
    public void ChangeBlockRegion(Vector2Int blockRef)
    {
        // Changing one cell's region alters the neighbour masks of the eight cells around it. So
        // the cell and each in-bounds neighbour are recomputed, and the bounds checks keep the
        // dictionary indexer from throwing at map edges.
        SetBlockRegionRendererIsSupposeToBe(allShowingBlockRegions[blockRef], blockRef);

        if (blockRef.x - 1 >= 0 && blockRef.y - 1 >= 0)
        {
            Vector2Int tmpvector = new Vector2Int(blockRef.x - 1, blockRef.y - 1);
            SetBlockRegionRendererIsSupposeToBe(allShowingBlockRegions[tmpvector], tmpvector);
        }

        if (blockRef.y - 1 >= 0)
        {
            Vector2Int tmpvector = new Vector2Int(blockRef.x, blockRef.y - 1);
            SetBlockRegionRendererIsSupposeToBe(allShowingBlockRegions[tmpvector], tmpvector);
        }

        if (blockRef.x + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Width && blockRef.y - 1 >= 0)
        {
            Vector2Int tmpvector = new Vector2Int(blockRef.x + 1, blockRef.y - 1);
            SetBlockRegionRendererIsSupposeToBe(allShowingBlockRegions[tmpvector], tmpvector);
        }

        if (blockRef.x - 1 >= 0)
        {
            Vector2Int tmpvector = new Vector2Int(blockRef.x - 1, blockRef.y);
            SetBlockRegionRendererIsSupposeToBe(allShowingBlockRegions[tmpvector], tmpvector);
        }

        if (blockRef.x + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Width)
        {
            Vector2Int tmpvector = new Vector2Int(blockRef.x + 1, blockRef.y);
            SetBlockRegionRendererIsSupposeToBe(allShowingBlockRegions[tmpvector], tmpvector);
        }

        if (blockRef.x - 1 >= 0 && blockRef.y + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Height)
        {
            Vector2Int tmpvector = new Vector2Int(blockRef.x - 1, blockRef.y + 1);
            SetBlockRegionRendererIsSupposeToBe(allShowingBlockRegions[tmpvector], tmpvector);
        }

        if (blockRef.y + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Height)
        {
            Vector2Int tmpvector = new Vector2Int(blockRef.x, blockRef.y + 1);
            SetBlockRegionRendererIsSupposeToBe(allShowingBlockRegions[tmpvector], tmpvector);
        }

        if (blockRef.x + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Width && blockRef.y + 1 < Singleton<MapEditor>.Instance.CurrentMapData.Height)
        {
            Vector2Int tmpvector = new Vector2Int(blockRef.x + 1, blockRef.y + 1);
            SetBlockRegionRendererIsSupposeToBe(allShowingBlockRegions[tmpvector], tmpvector);
        }
    }

    /// <summary>
    /// 显示所有地块的色块
    /// </summary>
    public void ShowAllBlockRegionHint()
    {
        foreach(var item in allShowingBlockRegions)
        {
            // Toggles only the renderer's enabled flag, so the sprites are kept and reappear
            // unchanged.
            item.Value.enabled = true;
        }
    }

    /// <summary>
    /// 隐藏所有地块的色块
    /// </summary>
    public void HideAllBlockRegionHint()
    {
        foreach (var item in allShowingBlockRegions)
        {
            item.Value.enabled = false;
        }
    }
    #endregion
}
