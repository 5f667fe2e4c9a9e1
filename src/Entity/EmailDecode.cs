/*
 * Holds an email address alongside an encoded form of it and three retention flags, with each
 * property reading and writing its own private field.
 */
namespace PMSBL.Entity
{
    public class EmailDecode
    {
        private string email;
        private string encodedMail;
        /// <summary>
        /// The three retention flags are independent booleans; nothing in the class stops more than
        /// one of them from being true at once, and each defaults to false.
        /// </summary>
        private bool thirtyDaysRetention;
        private bool sixtyDaysRetention;
        private bool ninetyDaysRetention;
        //30,60,90
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        public string EncodedMail
        {
            get { return encodedMail; }
            set { encodedMail = value; }
        }
        public bool ThirtyDaysRetention
        {
            get { return thirtyDaysRetention; }
            set { thirtyDaysRetention = value; }
        }
        public bool SixtyDaysRetention
        {
            get { return sixtyDaysRetention; }
            set { sixtyDaysRetention = value; }
        }
        public bool NinetyDaysRetention
        {
            get { return ninetyDaysRetention; }
            set { ninetyDaysRetention = value; }
        }
    }
}
