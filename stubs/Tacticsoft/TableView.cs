// Stand-in for Tacticsoft's TableView: asks its data source for the row count and a cell per row
// (every row is shown, there is no scrolling), parents the cells under itself one below the other,
// keeps them by row and hands the cells of the previous load back for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace Tacticsoft
{
    public class TableView : MonoBehaviour
    {
        ITableDataSource m_dataSource;
        readonly List<TableViewCell> m_rows = new List<TableViewCell>();
        readonly List<TableViewCell> m_unused = new List<TableViewCell>();

        public ITableDataSource dataSource
        {
            get { return m_dataSource; }
            set
            {
                m_dataSource = value;
                ReloadData();
            }
        }

        void ReloadData()
        {
            foreach (TableViewCell cell in m_rows)
            {
                if (cell != null)
                {
                    cell.gameObject.SetActive(false);
                    m_unused.Add(cell);
                }
            }
            m_rows.Clear();
            if (m_dataSource == null)
            {
                return;
            }
            int count = m_dataSource.GetNumberOfRows(this);
            float top = 0f;
            for (int row = 0; row < count; row++)
            {
                float height = m_dataSource.GetHeightForRow(this, row);
                TableViewCell cell = m_dataSource.GetCellForRow(this, row);
                m_unused.Remove(cell);
                m_rows.Add(cell);
                if (cell != null)
                {
                    cell.transform.SetParent(transform, false);
                    cell.transform.localPosition = new Vector3(0f, -top, 0f);
                    cell.gameObject.SetActive(true);
                }
                top += height;
            }
        }

        public TableViewCell DequeueReusableCellWithIdentifier(string reuseIdentifier)
        {
            for (int i = 0; i < m_unused.Count; i++)
            {
                TableViewCell cell = m_unused[i];
                if (cell != null && cell.reuseIdentifier == reuseIdentifier)
                {
                    m_unused.RemoveAt(i);
                    return cell;
                }
            }
            return null;
        }

        public TableViewCell GetCellAtRow(int row)
        {
            if (row < 0 || row >= m_rows.Count)
            {
                return null;
            }
            return m_rows[row];
        }
    }
}
