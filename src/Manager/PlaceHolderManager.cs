/*
 * Lists placeholders through the inherited Get, either unfiltered or filtered by caller-supplied
 * name/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;

namespace PMSBL.Manager
{
    public class PlaceHolderManager : BaseParentChildEntity<PlaceHolder>
    {
        #region ctor
        public PlaceHolderManager()
        {
        }
        #endregion
        #region methods
        /// <summary>
        /// This method is used to fetch all the placeholders
        /// </summary>
        /// <returns>a List of PlaceHolder</returns>
        public List<PlaceHolder> PlaceHolderGet()
        {
            // Set on each call just before Get, as PanelistSessionManager does.
            AppendGetSetAfterProcName = true;
            return Get();
        }
        public List<PlaceHolder> PlaceHolderGet(List<KeyValuePair<String, Object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        #endregion
    }
}
