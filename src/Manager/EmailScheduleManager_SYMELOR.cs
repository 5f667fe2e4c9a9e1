/*
 * Saves email schedule entities through the shared base class. The constructor puts IsActive and
 * IsEmailScheduled in both the save and get exclusion lists. EmailScheduleForPESave replaces the
 * save exclusion list with the batch, frequency, weekday and time fields plus IsActive, then calls
 * Save, so IsEmailScheduled is no longer in that list on this path.
 */
using System.Collections.Generic;
using System.Linq;
using PMSBL.Entity;

namespace PMSBL.Manager
{
    public class EmailScheduleManager_SYMELOR : BaseParentChildEntity<EmailSchedule_SYMELOR>
    {
        public EmailScheduleManager_SYMELOR()
        {
            //// Set the Save Excluded Fields
            List<string> Fields = new List<string>() { "IsActive", "IsEmailScheduled" };

            ExcludedFieldsForSave = Fields.ToArray();
            ExcludedFieldsForGet = Fields.ToArray();
        }

        public bool EmailScheduleForPESave(EmailSchedule_SYMELOR emailSchedule_SYMELOR)
        {
            //// Expects this set for AfterSave event.
            AppendGetSetAfterProcName = true;
            //// Set the Save Excluded Fields
            List<string> Fields = new List<string>() 
            { "EmailPerBatch",
                "FrequencyInMinutes" , 
                "SendOnMonday",
             "SendOnTuesday",
             "SendOnWednesday",
             "SendOnThursday",
             "SendOnFriday",
             "SendOnSaturday",
             "SendOnSunday",
             "TimeFrame",
             "FromTime",
             "ToTime",
             "IsActive"
                };
             
            // This assignment stays on the instance, so any later Save through the same manager
            // also uses this list instead of the constructor's.
            ExcludedFieldsForSave = Fields.ToArray();
            //// To update IsEmailScheduled
            if (Save(emailSchedule_SYMELOR, ExcludedFieldsForSave) == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

    }
}
