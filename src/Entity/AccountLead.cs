/*
 * Holds an account lead's numeric ID and name on a BaseEntity subclass through plain backing
 * fields, with no checks; an unassigned ID reads as 0 and the name as null.
 */
namespace PMSBL.Entity
{
    public class AccountLead : BaseEntity
    {
        int _AccountLeadID;
        string _AccountLeadName;

        public int AccountLeadID
        {
            get
            {
                return _AccountLeadID;
            }
            set
            {
                _AccountLeadID = value;
            }
        }

        public string AccountLeadName
        {
            get
            {
                return _AccountLeadName;
            }
            set
            {
                _AccountLeadName = value;
            }
        }
    }
}
