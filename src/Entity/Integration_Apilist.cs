/*
 * Links a sample id to a URL and an API list id.
 */
namespace PMSBL.Entity
{
    public class Integration_Apilist
    {
        public int ID { get; set; }
        public int SampleId { get; set; }
        public string Url { get; set; }
        public int ApilistId { get; set; }
    }
}
