/*
 * Feeds a TableView of other apps from AppItemManager.instance.cells and registers itself as the
 * data source in Start, so the table gets no rows from it before then. Cells come from the reuse
 * queue or from the prefab, and each is reset and filled from the matching app entry. Buttons on
 * the panel open a website or hide the panel.
 */
using System;
using Tacticsoft;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Supplies table rows from AppItemManager.instance.cells, one row per entry.
/// </summary>
public class MoreGameTableViewController : MonoBehaviour, ITableDataSource
{
    [SerializeField] public MoreGameCell m_cellPrefab;
    [SerializeField] public TableView m_tableView;
    public GameObject moreGameUI;

    public static MoreGameTableViewController data;

    int cellCounter;

    void Awake()
    {
    }

    void Start()
    {
        m_tableView.dataSource = this;
    }

    public void OpenWebsite()
    {
        Application.OpenURL("http://www.studio.example/");
    }

    public void CloseMoreGame()
    {
        moreGameUI.SetActive(false);
    }

    public void OnCellClicked(GameObject go)
    {
        // The clicked button must be a direct child of the MoreGameCell; only its appid is logged.
        MoreGameCell cell = go.transform.parent.gameObject.GetComponent<MoreGameCell>();
        Debug.LogFormat("--on clicked {0}", cell.appid);
    }

    #region TableView Data Source

    public int GetNumberOfRows(TableView tableView)
    {
        return AppItemManager.instance.cells.Count;
    }

    public float GetHeightForRow(TableView tableView, int row)
    {
        // Every row reports the prefab's own rect height, so all rows are the same height.
        return ((RectTransform) m_cellPrefab.transform).rect.height;
    }

    public TableViewCell GetCellForRow(TableView tableView, int row)
    {
        MoreGameCell cell = tableView.DequeueReusableCellWithIdentifier(m_cellPrefab.reuseIdentifier) as MoreGameCell;
        // The click listener is set only when a new cell is instantiated; a dequeued cell is
        // filled again with its new row.
        if (cell == null)
        {
            cell = Instantiate(m_cellPrefab);
            // cellCounter only grows, giving each newly created cell a distinct name.
            cell.name = "MoreGameCellInstance_" + ++cellCounter;
            {
                Button btn = cell.enterButton;
                btn.onClick.AddListener(() => OnCellClicked(btn.gameObject));
            }
        }
        // A row beyond the current list leaves the cell as it was dequeued or created.
        if (row < AppItemManager.instance.cells.Count)
        {
            AppItemCell appInfo = (AppItemCell) (AppItemManager.instance.cells[row]);
            cell.ResetCell();
            cell.Populate(row, appInfo);
        }


        return cell;
    }

    public void OnRowVisibilityChanged(int row, bool isVisible)
    {
        if (isVisible)
        {
            // The cell of a row that becomes visible is reset.
            MoreGameCell cell = (MoreGameCell) m_tableView.GetCellAtRow(row);
            cell.ResetCell();
        }
    }

    #endregion
}
