/*
 * Holds an origin parent's id and name, each forwarding to its own private field with no checks on
 * either value.
 */
namespace PMSBL.Entity
{
    public class OriginParent : PMSBL.Entity.BaseEntity
    {
        private int _OriginParentID;
        private string _OriginParentName;
        public int OriginParentID
        {
            get { return _OriginParentID; }
            set { _OriginParentID = value; }
        }
        public string OriginParentName
        {
            get { return _OriginParentName; }
            set { _OriginParentName = value; }
        }
    }
}
