// Stand-in for Tacticsoft's TableViewCell: the base of a table row (MoreGameCell), found again by
// its reuse identifier.
using UnityEngine;

namespace Tacticsoft
{
    public class TableViewCell : MonoBehaviour
    {
        [SerializeField] string m_reuseIdentifier;

        // Unset, a cell is identified by its type name, so a prefab and its clones match.
        public virtual string reuseIdentifier
        {
            get { return string.IsNullOrEmpty(m_reuseIdentifier) ? GetType().Name : m_reuseIdentifier; }
            set { m_reuseIdentifier = value; }
        }
    }
}
