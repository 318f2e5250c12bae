// Stand-in for Tacticsoft's ITableDataSource: what a TableView asks its data source.
namespace Tacticsoft
{
    public interface ITableDataSource
    {
        int GetNumberOfRows(TableView tableView);

        float GetHeightForRow(TableView tableView, int row);

        TableViewCell GetCellForRow(TableView tableView, int row);
    }
}
