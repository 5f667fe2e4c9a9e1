/*
 * Read wrappers over the inherited Get for question categories, each setting
 * AppendGetSetAfterProcName first. The parameterless QuestionCategoryGet and
 * QuestionCategoryExternalSampleGet run identical code.
 */
namespace PMSBL.Manager
{
    using System;
    using System.Collections.Generic;
    using PMSBL.Entity;

    public class QuestionCategoryManager : BaseParentChildEntity<QuestionCategory>
    {
        public List<QuestionCategory> QuestionCategoryGet()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }
	    public List<QuestionCategory> QuestionCategoryExternalSampleGet()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }
        public List<QuestionCategory> QuestionCategoryGet(List<KeyValuePair<string, Object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }
    }
}
