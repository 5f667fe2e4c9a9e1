using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Amazon SES credentials and default sender/return addresses used to send email.
    /// </summary>
    [Serializable]
    public class AWSCredential : BaseEntity
    {
        public string AWSAccessKey { get; set; }
        public string AWSSecretKey { get; set; }
        public string AWSDefaultEmailSender { get; set; }
        public string AWSReturnEmail { get; set; }
    }
}
