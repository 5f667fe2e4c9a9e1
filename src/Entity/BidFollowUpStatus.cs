/*
 * Defines the two bid follow-up outcomes, numbered from one, so zero matches no member.
 */
namespace PMSBL.Entity
{
    public enum BidFollowUpStatus
    {
        Done=1,
        NotDone=2,
    }
}
