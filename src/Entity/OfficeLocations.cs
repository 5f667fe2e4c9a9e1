/*
 * Holds an office location name and the account entity id it belongs to, each stored in its own
 * private field.
 */
namespace PMSBL.Entity
{
    public class OfficeLocations : PMSBL.Entity.BaseEntity
    {
        private string _officeLocation;
        private int _accountentityid;
        public int AccountEntityId 
        {
            get { return _accountentityid; }
            set { _accountentityid = value; }
        }
        public string OfficeLocation
        {
            get { return _officeLocation; }
            set { _officeLocation = value; }
        }
    }
}
