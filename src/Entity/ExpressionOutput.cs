/*
 * Pairs an expression's text and id-text forms with the panelists it matched, kept both as an id
 * list and as raw DataRows. PanelistCount is a separate value that is never computed from either
 * list.
 */
using System;
using System.Collections.Generic;
using System.Web;
namespace PMSBL.Entity
{
    [Serializable]
    public class ExpressionOutput
    {
        public int ElementId { get; set; }
        public string ExpressionText { get; set; }
        public string ExpressionIdText { get; set; }
        public string QuestionId { get; set; }
        public string Questioncategory { get; set; }
        public int PanelistCount { get; set; }
        /// <summary>
        /// Neither list is initialized, so both read null until assigned.
        /// </summary>
        public List<int> PanelistIds { get; set; }
        public List<System.Data.DataRow> Panelists { get; set; }
    }
}
