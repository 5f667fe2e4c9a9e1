/*
 * Holds a methodology's id and name, each forwarding to its own private field with no checks on
 * either value.
 */
namespace PMSBL.Entity
{
    public class Methodology : PMSBL.Entity.BaseEntity
    {
        private int _MethodologyID;
        private string _MethodologyName;

        public int MethodologyID
        {
            get { return _MethodologyID; }
            set { _MethodologyID = value; }
        }

        public string MethodologyName
        {
            get { return _MethodologyName; }
            set { _MethodologyName = value; }
        }
    }
}
