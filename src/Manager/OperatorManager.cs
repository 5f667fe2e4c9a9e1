/*
 * Reads operator records through the base Get, filtered by question type ID, by question type name
 * or by a list the caller supplies. The reads come in two variants that differ only in the
 * AppendGetSetAfterProcName flag. The constructor sets that flag and excludes ID from the Get
 * parameters. Because the flag lives on the instance, each method sets it before calling Get, so a
 * PB call followed by a normal call on the same object still uses the right value.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using PMSDAL;
using PMSBL.Entity;
using PMSLIB;

namespace PMSBL.Manager
{
    public class OperatorManager : BaseParentChildEntity<Operator>
    {
        public OperatorManager()
        {
            AppendGetSetAfterProcName = true;
            ExcludedFieldsForGet = new string[] { "ID" };
        }

        public List<Operator> OperatorGet(int QtypeId)
        {
            AppendGetSetAfterProcName = true;
            var lst = new List<KeyValuePair<string, object>>();
            lst.Add(new KeyValuePair<string, object>("QuestionTypeId", QtypeId));
            return Get(lst);
        }
        public List<Operator> OperatorGet(string qtypeName)
        {
            AppendGetSetAfterProcName = true;
            var lst = new List<KeyValuePair<string, object>>();
            lst.Add(new KeyValuePair<string, object>("QuestionTypeName", qtypeName));
            return Get(lst);
        }

        public List<Operator> OperatorGet()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }

        public List<Operator> OperatorGet(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        public List<Operator> OperatorGetPB(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = false;
            return Get(list);
        }
        /// <summary>
        /// Works like OperatorGet(int), but sets the flag to false before the base Get runs.
        /// </summary>
        public List<Operator> OperatorGetPB(int QtypeId)
        {
            this.AppendGetSetAfterProcName = false;
            var lst = new List<KeyValuePair<string, object>>();
            lst.Add(new KeyValuePair<string, object>("QuestionTypeId", QtypeId));
            return Get(lst);
        }
    }
}
