// Stand-in for Tacticsoft's TableViewCell: the base of a table row (MoreGameCell), found again by
// its reuse identifier.
using UnityEngine;

namespace Tacticsoft
{
    public class TableViewCell : MonoBehaviour
    {
        // A cell is identified by its type name, so a prefab and its clones match.
        public string reuseIdentifier
        {
            get { return GetType().Name; }
        }
    }
}
