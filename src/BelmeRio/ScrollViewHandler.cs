/*
 * Virtualizes a Unity ScrollRect list for a Lua-side controller, so that only cells whose lines
 * fall in the visible range plus one extra line sit in the content, using pooled clones from
 * ResourceManager. Init re-anchors the content and works out how many cells fit, then fills the
 * pool at once or over several frames before InitFin subscribes to scrolling and calls
 * AfterInitCallback. After SetCellCount, each scroll change maps the content offset to a line
 * index, and CheckItemStatus activates in-range cells and releases the rest, reporting each to
 * ActiveCellCallback or UnactiveCellCallback. When asyncActiveAndUnactiveCellCount is positive,
 * activations before FirstNotice are queued in waitForActive and drained a few per frame by the
 * UpdateCell coroutine. m_itemStatus maps each cell index to its assigned item or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELTools;
using LuaInterface;
using UnityEngine.UI;

namespace BelmeRio
{
    /// <summary>
    /// Requires a ScrollRect on the same object; the handler reads its direction and content each
    /// time, and Init sets the content's anchors, pivot and size itself.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollViewHandler : MonoBehaviour
    {
        /// <summary>
        /// Cell width along x; added to cellWidthSpace it is the step between lines when scrolling
        /// horizontally, or between columns when scrolling vertically.
        /// </summary>
        [ReadOnly] [Tooltip("[ 100 ] 锚点到滚动方向最远的格子偏移水平距离")]
        public float cellWidth;

        /// <summary>
        /// Cell height along y; added to cellHeightSpace it is the step between lines when
        /// scrolling vertically.
        /// </summary>
        [ReadOnly] [Tooltip("[ 100 ] 锚点到滚动方向最远的格子偏移垂直距离")]
        public float cellHeight;

        [ReadOnly] [Tooltip("[0] 每一列在x方向上的间隔")]
        public float cellWidthSpace;

        [ReadOnly] [Tooltip("[0] 每一行在y方向上的间隔")]
        public float cellHeightSpace;

        /// <summary>
        /// Acts as left padding: it is added to every cell's x and to the content width, and
        /// subtracted in ScrollTo's horizontal target.
        /// </summary>
        [ReadOnly] [Tooltip("[0] 滚动方向的偏移设置")]
        public float maskAdjustX;

        /// <summary>
        /// Acts as top padding: it is subtracted from every cell's y and added to the content
        /// height and to ScrollTo's vertical target.
        /// </summary>
        [ReadOnly] [Tooltip("[0] 垂直滚动方向的偏移设置")]
        public float maskAdjustY;

        /// <summary>
        /// Only enlarges the content size; cell positions do not use it.
        /// </summary>
        [ReadOnly] [Tooltip("[ (0, 0) ] 格子的生成顺序位移")]
        public Vector2 spacing;

        // 最大可见格子数
        [ReadOnly] [InspectorTag(InspectorTagAttribute.TagColor.Orange, "最大可见格子数")]
        private int maxShowCellCount;

        // 每一行最多容纳cell个数量
        [Tooltip("[ 3 ] 每一行最多容纳cell个数量")]
        public int perLineMaxCount;

        // 当前列索引
        [ReadOnly]
        [InspectorTag(InspectorTagAttribute.TagColor.Orange, "当前列索引")]
        private int curPerLineIndex = -1;

        // cell Prefab
        [SerializeField] private GameObject prefabItemModel;

        /// <summary>
        /// Total reported through SetCellCount; m_itemStatus and waitForActive grow to it but never
        /// shrink, so slots at or above it are released when CheckItemStatus visits them.
        /// </summary>
        [ReadOnly]
        // 总数量
        [InspectorTag(InspectorTagAttribute.TagColor.Orange, "总数量")]
        private int m_curCellCount;

        // cell对象池
        private List<ScrollViewHandlerItem> prefabItemPool = new List<ScrollViewHandlerItem>();

        // prefab资源名称
        private string poolItemBundleName;

        /// <summary>
        /// Set with poolItemBundleName by LinkToResMgr; CreateNewItem uses both for every clone.
        /// </summary>
        private string poolItemAssetName;

        // 滑动组件
        private ScrollRect scrollRect;

        // 滑动组件 - content
        private RectTransform content;

        /// <summary>
        /// When a child Mask exists, its rect size rather than the ScrollRect's sizeDelta is the
        /// visible length.
        /// </summary>
        private Mask mask;

        /// <summary>
        /// Once true, ReadyToActiveCell activates cells immediately instead of queueing them.
        /// </summary>
        private bool noticedFirst;

        /// <summary>
        /// Set by Init for a positive startIndex; the next UpdateContentSize scrolls to
        /// startLineIndex once and clears it.
        /// </summary>
        private bool isFirstTime;

        private int startLineIndex;

        /// <summary>
        /// Every callback is looked up on this table by name and called with the table as its first
        /// argument.
        /// </summary>
        private LuaTable m_luaClass;

        /// <summary>
        /// When true, SetupClonePool builds the pool over several frames, m_initCloneSpeed clones
        /// per frame.
        /// </summary>
        public bool m_asyncInitClonePool = true;

        public int m_initCloneSpeed = 2;

        private int m_clonePoolCapacity;

        private int m_alreadyCreated;

        private bool inited = false;

        /// <summary>
        /// Every clone made by CreateNewItem; inactive entries are free for reuse, active ones are
        /// bound to a cell.
        /// </summary>
        private List<ScrollViewHandlerItem> m_privatePool = new List<ScrollViewHandlerItem>();

        /// <summary>
        /// Set by ActiveItem when a further inactive item remains after the one taken, and by
        /// UnactiveItem.
        /// </summary>
        private bool hasUnactiveItem;
        
        /// <summary>
        /// Indexed by cell index; holds the item showing that cell, or null.
        /// </summary>
        private List<ScrollViewHandlerItem> m_itemStatus = new List<ScrollViewHandlerItem>();

        /// <summary>
        /// End index of the first range computed before FirstNotice; activating a cell at or past
        /// it sends FirstNotice.
        /// </summary>
        private int? firstNoticeIdx;
        /// <summary>
        /// Per-index flags for cells waiting for UpdateCell to activate them.
        /// </summary>
        private List<bool> waitForActive = new List<bool>();
        /// <summary>
        /// Maximum queued cells activated per frame; zero or less turns off both the queue and the
        /// UpdateCell coroutine.
        /// </summary>
        [SerializeField]
        private int asyncActiveAndUnactiveCellCount = 1;
        /// <summary>
        /// Overwritten by UpdateContentSize: true when the content is no longer than the view, and
        /// then CheckItemStatus keeps every cell below the count.
        /// </summary>
        [SerializeField]
        private bool miniContent;

        private Coroutine m_updateCo;

        private ScrollViewHandler()
        {
        }
        
        /// <summary>
        /// Logs an error but still returns null when Init has not stored a table.
        /// </summary>
        public LuaTable LuaClass
        {
            get
            {
                if (m_luaClass == null)
                {
                    Debug.LogError("None lua class");
                }

                return m_luaClass;
            }
        }
        
        /// <summary>
        /// Visible length along the scroll axis: height, or width when horizontal, read from the
        /// child Mask's rect, else from the ScrollRect's sizeDelta; recomputed on each read.
        /// </summary>
        private float ScrollViewLength
        {
            get
            {
                var viewLength = -1f;
                if (viewLength < 0)
                {
                    if (mask != null)
                    {
                        viewLength = mask.GetComponent<RectTransform>().rect.height;
                        if (scrollRect.horizontal)
                        {
                            viewLength = mask.GetComponent<RectTransform>().rect.width;
                        }
                    }
                    else
                    {
                        viewLength = scrollRect.GetComponent<RectTransform>().sizeDelta.y;
                        if (scrollRect.horizontal)
                        {
                            viewLength = scrollRect.GetComponent<RectTransform>().sizeDelta.x;
                        }
                    }
                }

                return viewLength;
            }
        }

        /// <summary>
        /// Entry point from Lua. It stores the table, resets the content, computes how many cells
        /// can show, and then prepares the pool. capacity only applies when clones come from
        /// ResourceManager via abName and assetName, and startIndex is a cell to bring into view
        /// first. perLineMaxCount and the cell sizes must be set beforehand, since it divides by
        /// them.
        /// </summary>
        public void Init(LuaTable luaClass, string abName, string assetName, int capacity, int startIndex)
        {
            if (inited)
                return;

            m_luaClass = luaClass;

            scrollRect = GetComponent<ScrollRect>();
            content = scrollRect.content;
            mask = GetComponentInChildren<Mask>();

            // Clears old listeners, and InitFin adds OnValueChanged back only after the pool is
            // ready, so scrolling never asks for cells before then.
            scrollRect.onValueChanged.RemoveAllListeners();

            if (startIndex > 0)
            {
                // Converts a cell index into a zero-based line index, e.g. startIndex 7 with 3 per
                // line gives ceil(7/3) = 3, minus one = line 2.
                startLineIndex = Mathf.Max(Mathf.CeilToInt((float)startIndex / perLineMaxCount), 1);
                startLineIndex = startLineIndex - 1;
                // Consumed by the next UpdateContentSize, which SetCellCount triggers.
                isFirstTime = true;
            }

            // A top-left anchor and pivot make anchoredPosition.y grow positive as the list
            // scrolls down and x go negative as it scrolls right, which GetCurScrollPerLineIndex
            // and ScrollTo rely on.
            content.anchoredPosition = new Vector2(0, 0);
            content.anchorMin = new Vector2(0, 1);
            content.anchorMax = new Vector2(0, 1);
            content.sizeDelta = new Vector2(0, 0);
            content.pivot = new Vector2(0, 1);

            //最大可见格子数 = （ 可视区域长度 / 格子大小 ） 向上取整
            if (scrollRect.horizontal)
            {
                // The extra line covers partly shown lines at the edges; e.g. length 500, cell 100
                // and space 10 gives ceil(4.545 + 1) = 6 lines, times 3 per line = 18 cells.
                maxShowCellCount = Mathf.CeilToInt(ScrollViewLength / (cellWidth + cellWidthSpace) + 1) * perLineMaxCount;
            }
            else
            {
                maxShowCellCount = Mathf.CeilToInt(ScrollViewLength / (cellHeight + cellHeightSpace) + 1) * perLineMaxCount;
            }

            // With a serialized prefab, only the pool list is reset and InitFin runs at once;
            // otherwise clones come from ResourceManager.
            if (prefabItemModel != null)
            {
                InitPrefabPool();
                InitFin();
            }
            else
            {
                LinkToResMgr(abName, assetName, capacity);
            }
        }

        /// <summary>
        /// Clones the bundle asset with this object as requester, makes sure it has a
        /// ScrollViewHandlerItem and records it in m_privatePool; logs and returns null when the
        /// clone fails.
        /// </summary>
        private ScrollViewHandlerItem CreateNewItem()
        {
            var go = ResourceManager.Instance.CloneAsset(poolItemBundleName, poolItemAssetName, gameObject);
            if (go == null)
            {
                Debug.LogError($"初始化滑动列表失败，找不到资源{poolItemBundleName} -> {poolItemAssetName}");
                return null;
            }

            var script = go.GetComponent<ScrollViewHandlerItem>();
            if (!script)
                script = go.AddComponent<ScrollViewHandlerItem>();

            m_privatePool.Add(script);

            return script;
        }

        /// <summary>
        /// Records the asset source, then fills the pool either across frames or in one loop;
        /// InitFin runs only after the pool loop ends.
        /// </summary>
        private void LinkToResMgr(string abName, string assetName, int capacity)
        {
            poolItemBundleName = abName;
            poolItemAssetName = assetName;
            m_clonePoolCapacity = capacity;

            if (m_asyncInitClonePool)
            {
                StartCoroutine(SetupClonePool());
            }
            else
            {
                for (var i = 0; i < m_clonePoolCapacity; i++)
                {
                    CreateNewItem();
                }

                InitFin();
            }
        }


        /// <summary>
        /// Takes the first inactive pooled item, or clones a new one if none is free, and activates
        /// it; the scan continues past the chosen item only to set hasUnactiveItem.
        /// </summary>
        private ScrollViewHandlerItem ActiveItem()
        {
            ScrollViewHandlerItem item = null;
            hasUnactiveItem = false;
            for (int i = 0; i < m_privatePool.Count; i++)
            {
                if (item == null)
                {
                    if (!m_privatePool[i].gameObject.activeSelf)
                    {
                        item = m_privatePool[i];
                    }
                }
                else
                {
                    if (!m_privatePool[i].gameObject.activeSelf)
                    {
                        hasUnactiveItem = true;
                        break;
                    }
                }
            }

            if (item == null)
                item = CreateNewItem();

            item.gameObject.SetActive(true);

            return item;
        }

        /// <summary>
        /// Releasing only deactivates the item; it stays under content, and ActiveItem finds it
        /// again by activeSelf.
        /// </summary>
        private void UnactiveItem(ScrollViewHandlerItem item)
        {
            item.gameObject.SetActive(false);
            hasUnactiveItem = true;
        }


        private void InitPrefabPool()
        {
            prefabItemPool = new List<ScrollViewHandlerItem>();
        }

        /// <summary>
        /// Called whenever the total changes. It resizes the content, grows the per-index lists to
        /// the new count, and forces a full refresh, so every visible cell is re-reported or
        /// queued. It must follow Init, since it uses scrollRect and content.
        /// </summary>
        public void SetCellCount(int count)
        {            
            m_curCellCount = count;
            UpdateContentSize();
            if (m_curCellCount > m_itemStatus.Count)
            {
                var offset = m_curCellCount - m_itemStatus.Count;
                for (var i = 0; i < offset; i++)
                {
                    m_itemStatus.Add(null);
                }
            }
            
            // Queue flags exist only when async activation is on, because ReadyToActiveCell uses
            // them only then.
            if (asyncActiveAndUnactiveCellCount > 0 && m_curCellCount > waitForActive.Count)
            {
                var offset = m_curCellCount - waitForActive.Count;
                for (var i = 0; i < offset; i++)
                {
                    waitForActive.Add(false);
                }
            }

            if (scrollRect == null || content == null)
            {
                Debug.LogError("[ScrollViewHandler] 初始化不正确:");
                return;
            }

            CheckItemStatus(true);
        }

        /// <summary>
        /// Listener added by InitFin; unforced checks return early unless the line index changed.
        /// </summary>
        private void OnValueChanged(Vector2 data)
        {
            CheckItemStatus();
        }

        /// <summary>
        /// Computes the visible index range from the current line. In that range it activates or
        /// queues cells that are missing, that hold another index, or that need refreshing because
        /// enforceRefresh is set. Outside it, it releases cells to the pool after telling Lua. Only
        /// indices below m_itemStatus.Count are visited.
        /// </summary>
        private void CheckItemStatus(bool enforceRefresh = false)
        {
            var newPerLineIndex = GetCurScrollPerLineIndex();
            //列数没变，就不需要其它操作了（向上滚动时，需关注当前列数的数量是否达到设置的上限）
            if (newPerLineIndex == curPerLineIndex && !enforceRefresh)
                return;

            // An empty list never activates a cell, so FirstNotice is sent here directly, once.
            if (!noticedFirst && m_curCellCount == 0)
            {
                noticedFirst = true;
                ((LuaFunction)m_luaClass["FirstNotice"]).Call<LuaTable>(m_luaClass);
            }
            
            curPerLineIndex = newPerLineIndex;
            var startIndex = curPerLineIndex * perLineMaxCount;

            // 顶底部超出可视范围
            int endIdx = Mathf.Min(startIndex + maxShowCellCount - 1, m_curCellCount - 1);
            // Only the first range seen before FirstNotice is recorded; later scrolls do not move
            // it.
            if (!noticedFirst)
            {
                if (!firstNoticeIdx.HasValue)
                {
                    firstNoticeIdx = endIdx;
                }
            }
            for (int i = 0; i < m_itemStatus.Count; i++)
            {
                // 第一层循环，遍历
                if (i >= startIndex && i <= endIdx)
                {
                    var item = m_itemStatus[i];
                    // An item holding another index goes through ActiveCell again, which keeps it
                    // and rebinds it to i.
                    if (enforceRefresh || item == null || item.index != i)
                    {
                        ReadyToActiveCell(i);
                    }
                    continue;
                }
                else
                {
                    // When the whole content fits in view, cells below the count stay active even
                    // outside the computed range.
                    if (miniContent && i < m_curCellCount)
                        continue;
                    
                    // Clearing a pending flag stops UpdateCell from activating a cell that
                    // scrolled away before its turn.
                    if (waitForActive != null && waitForActive.Count > i && waitForActive[i])
                    {
                        waitForActive[i] = false;
                    }

                    if (m_itemStatus[i] != null)
                    {
                        // The item is deactivated before UnactiveCellCallback, so Lua receives an
                        // inactive GameObject; the slot is cleared afterwards.
                        UnactiveItem(m_itemStatus[i]);
                        ((LuaFunction)m_luaClass["UnactiveCellCallback"]).Call<LuaTable, GameObject, int>(m_luaClass,  m_itemStatus[i].gameObject, i);
                        
                        m_itemStatus[i] = null;
                    }
                }
            }
        }

        private int GetCurScrollPerLineIndex()
        {
            if (scrollRect.vertical)
            {
                var curHeight = Mathf.Max(content.anchoredPosition.y, 0);
                return Mathf.FloorToInt(curHeight / (cellHeight + cellHeightSpace));
            }
            if (scrollRect.horizontal)
            {
                var curWidth = Mathf.Abs(Mathf.Min(content.anchoredPosition.x, 0));
                return Mathf.FloorToInt(curWidth / (cellWidth + cellWidthSpace));
            }

            return 0;
        }
        /// <summary>
        /// Moves the content so the cell's line starts the view, clamped so the view never passes
        /// the content end, then forces a refresh.
        /// </summary>
        public void ScrollTo(int cellIdx,bool anim)
        {
            cellIdx = Mathf.Clamp(cellIdx, 0, m_curCellCount-1);
            var lineIdx = cellIdx / perLineMaxCount;
            if (scrollRect.horizontal)
            {
                // Content no longer than the view cannot scroll, so it is reset to the start.
                if (ScrollViewLength >= content.sizeDelta.x)
                {
                    content.anchoredPosition = Vector2.zero;
                }
                else
                {
                    var posX = -maskAdjustX - cellWidthSpace * lineIdx - lineIdx * cellWidth;

                    // Clamps so the content's right edge meets the view's right edge.
                    if ((-posX + ScrollViewLength) > content.sizeDelta.x)
                    {
                        posX = -(content.sizeDelta.x - ScrollViewLength);
                    }

                    content.anchoredPosition = new Vector2(posX, 0);
                }
            }
            else
            {
                if (ScrollViewLength >= content.sizeDelta.y)
                {
                    content.anchoredPosition = Vector2.zero;
                }
                else
                {
                    var posY = maskAdjustY + cellHeightSpace * lineIdx + lineIdx * cellHeight;
                    if ((posY + ScrollViewLength)  > content.sizeDelta.y)
                    {
                        posY = content.sizeDelta.y - ScrollViewLength;
                    }

                    content.anchoredPosition = new Vector2(0, posY);
                }
            }
            CheckItemStatus(true);
        }

        /// <summary>
        /// Along the scroll axis the content is lines × cell + (lines − 1) × space plus padding and
        /// spacing, and across it holds perLineMaxCount cells. At least one line is counted even
        /// for zero cells. It also applies the one-time start position.
        /// </summary>
        private void UpdateContentSize()
        {
            // E.g. 10 cells at 3 per line gives 4 lines; vertically the height is 4 × 100 + 3 × 10
            // = 430 with no padding.
            var curLineCount = Mathf.Max(Mathf.CeilToInt((float)m_curCellCount / perLineMaxCount), 1);

            if (scrollRect.vertical)
            {
                var contentWidth = maskAdjustX + cellWidth * perLineMaxCount +
                                   cellWidthSpace * (perLineMaxCount - 1) + spacing.x;
                var contentHeight = maskAdjustY + cellHeight * curLineCount +
                                    cellHeightSpace * (curLineCount - 1) + spacing.y;

                content.sizeDelta = new Vector2(contentWidth, contentHeight);

                // The start offset is clamped as in ScrollTo: content shorter than the view stays
                // at zero, and a start near the end stops where the last line meets the view's
                // bottom.
                if (isFirstTime)
                {
                    if (content.sizeDelta.y < ScrollViewLength)
                    {
                        content.anchoredPosition = new Vector2(0, 0);
                    }
                    else if ((startLineIndex * (cellHeight + cellHeightSpace) + ScrollViewLength) > content.sizeDelta.y)
                    {
                        content.anchoredPosition =
                            new Vector2(0, content.sizeDelta.y - ScrollViewLength);
                    }
                    else
                    {
                        content.anchoredPosition = new Vector2(0, startLineIndex * (cellHeight + cellHeightSpace));

                    }
                    isFirstTime = false;
                }
                else if (content.anchoredPosition.y + ScrollViewLength > content.sizeDelta.y + 10)
                {
                    // When the list shrinks so the offset passes the content end by more than 10
                    // units, the view jumps back to the top.
                    content.anchoredPosition = Vector2.zero;
                }

                miniContent = content.sizeDelta.y <= ScrollViewLength;
            }

            else if (scrollRect.horizontal)
            {
                var contentWidth = maskAdjustX + cellWidth * curLineCount +
                                   cellWidthSpace * (curLineCount - 1) + spacing.x;
                var contentHeight = maskAdjustY + cellHeight * perLineMaxCount +
                                    cellHeightSpace * (perLineMaxCount - 1) + spacing.y;

                content.sizeDelta = new Vector2(contentWidth, contentHeight);

                if (isFirstTime)
                {
                    if (content.sizeDelta.x < ScrollViewLength)
                    {
                        content.anchoredPosition = new Vector2(0, 0);
                    }
                    else if ((startLineIndex * (cellWidth + cellWidthSpace) + ScrollViewLength) > content.sizeDelta.x)
                    {
                        content.anchoredPosition = new Vector2(-1 * (content.sizeDelta.x - ScrollViewLength), 0);
                    }
                    else
                    {
                        content.anchoredPosition = new Vector2(-1 * startLineIndex * (cellWidth + cellWidthSpace), 0);

                    }
                    isFirstTime = false;
                }
                else if (-content.anchoredPosition.x + ScrollViewLength > content.sizeDelta.x + 10)
                {
                    content.anchoredPosition = Vector2.zero;
                }
                
                miniContent = content.sizeDelta.x <= ScrollViewLength;
            }
        }

        /// <summary>
        /// Returns the GameObject currently showing that cell, or null when the index is out of
        /// range or the cell is not active, including while it is still queued.
        /// </summary>
        public GameObject GetItemByIndex(int index)
        {
            if (index < 0 || index >= m_itemStatus.Count)
                return null;

            return m_itemStatus[index] == null ? null : m_itemStatus[index].gameObject;
        }

        /// <summary>
        /// Stops the queue, reports each still-bound cell to UnactiveCellCallback without
        /// deactivating it, strips the item components and returns this object's clones via
        /// ReturnAllByRequester.
        /// </summary>
        void OnDestroy()
        {
            if (scrollRect)
                scrollRect.onValueChanged.RemoveAllListeners();

            if (m_updateCo != null)
            {
                StopCoroutine(m_updateCo);
                waitForActive.Clear();
            }

            for (var i = 0; i < m_itemStatus.Count; i++)
            {
                if (m_itemStatus[i] != null)
                {
                    ((LuaFunction)m_luaClass["UnactiveCellCallback"]).Call<LuaTable, GameObject, int>(m_luaClass,  m_itemStatus[i].gameObject, i);
                    m_itemStatus[i] = null;
                }
            }

            if (prefabItemPool != null)
            {
                prefabItemPool.Clear();
                prefabItemPool = null;
            }

            // Destroy here removes only the ScrollViewHandlerItem component, not its GameObject.
            foreach (var item in m_privatePool)
            {
                var script = item.GetComponent<ScrollViewHandlerItem>();
                if (script != null)
                    Destroy(script);
            }

            ResourceManager.Instance.ReturnAllByRequester(gameObject, true, true);

            content = null;
            scrollRect = null;
            prefabItemModel = null;
        }

        //准备阶段  创建许多在联合里待着的空脚本，不要小看这个过程，这会造成严重的卡顿
        private IEnumerator SetupClonePool()
        {
            // Creates whole batches per frame, so the count can pass capacity: capacity 5 at speed
            // 2 makes 6 clones over three frames.
            m_alreadyCreated = 0;
            while (m_alreadyCreated < m_clonePoolCapacity)
            {
                for (int i = 0; i < m_initCloneSpeed; i++)
                {
                    CreateNewItem();
                    m_alreadyCreated++;
                }
                yield return null;
            }
            Debug.LogWarning("SetupClonePool");
            InitFin();
        }

        /// <summary>
        /// The final step for both pool paths: scrolling only triggers CheckItemStatus from here
        /// on, and inited is set after AfterInitCallback returns.
        /// </summary>
        private void InitFin()
        {
            scrollRect.onValueChanged.AddListener(OnValueChanged);
            
            ((LuaFunction)m_luaClass["AfterInitCallback"]).Call<LuaTable>(m_luaClass);
            inited = true;
        }

        /// <summary>
        /// Deactivating the GameObject stops its coroutines, so the queue drainer is restarted on
        /// every enable.
        /// </summary>
        private void OnEnable()
        {
            if (asyncActiveAndUnactiveCellCount > 0)
            {
                if (m_updateCo != null)
                {
                    StopCoroutine(m_updateCo);
                    m_updateCo = null;
                }
                m_updateCo = StartCoroutine(UpdateCell());
            }
        }

        /// <summary>
        /// Each frame it scans waitForActive from index 0 and activates up to
        /// asyncActiveAndUnactiveCellCount flagged cells, lowest first; e.g. with a count of 1 and
        /// flags at 3, 4 and 5, the cells appear over three frames.
        /// </summary>
        private IEnumerator UpdateCell()
        {
            while (true)
            {
                var times = asyncActiveAndUnactiveCellCount;
                for (int i = 0; i < waitForActive.Count; i++)
                {
                    if (waitForActive[i])
                    {
                        waitForActive[i] = false;
                        ActiveCell(i);
                        if (--times <= 0)
                            break;
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Cells are queued only before FirstNotice and only when the per-frame count is positive;
        /// otherwise they activate at once.
        /// </summary>
        private void ReadyToActiveCell(int idx)
        {
            if (asyncActiveAndUnactiveCellCount <= 0 || noticedFirst)
            {
                ActiveCell(idx);
            }
            else
            {
                if (waitForActive == null || waitForActive.Count <= idx)
                {
                    Debug.LogError("错误，待激活索引出错啦！");
                    return;
                }

                waitForActive[idx] = true;
            }
        }
        
        /// <summary>
        /// Binds cell i to an item, reusing the one in its slot or one from the pool, positions it
        /// by line and slot, and calls ActiveCellCallback; it also sends FirstNotice once the
        /// recorded first-range end is reached.
        /// </summary>
        private void ActiveCell(int i)
        {
            var cell = m_itemStatus[i];
            if (!cell)
                cell = ActiveItem();
            cell.index = i;
            cell.name = i.ToString();
            m_itemStatus[i] = cell;
            cell.transform.SetParent(content);

            var curLineIndex = Mathf.FloorToInt(i * 1.0f / perLineMaxCount);
            var perLineIndex = i % perLineMaxCount;
            if (scrollRect.horizontal)
            {
                cell.transform.localPosition = new Vector2(maskAdjustX + curLineIndex * (cellWidth + cellWidthSpace),
                    -maskAdjustY - perLineIndex * (cellHeight + cellHeightSpace));
            }
            else
            {
                cell.transform.localPosition = new Vector2(maskAdjustX + perLineIndex * (cellWidth + cellWidthSpace),
                    -maskAdjustY - curLineIndex * (cellHeight + cellHeightSpace));
            }

            // SetParent keeps the world transform by default, so local scale is reset to one.
            cell.transform.localScale = Vector3.one;

            if (m_luaClass != null)
            {
                ((LuaFunction)m_luaClass["ActiveCellCallback"]).Call<LuaTable, GameObject, int>(m_luaClass, cell.gameObject, i);
            }

            if (!noticedFirst)
            {
                //  如果最晚第一个满足条件（items）的item被加载了，
                //  那么与第一个同行的其他cell也都绝对被添加到content里了
                //  同时保证第一通知会在active的时候调用
                if (firstNoticeIdx.HasValue && i >= firstNoticeIdx.Value)
                {
                    noticedFirst = true;
                    ((LuaFunction)m_luaClass["FirstNotice"]).Call<LuaTable>(m_luaClass);
                }
            }
        }
    }
}
