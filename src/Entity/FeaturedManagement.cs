/*
 * Holds a question's name, category and enabled flag. GridOutput wraps a list of these with a
 * count stored apart from the list, and that count is never taken from GridList.
 */
using System.Collections.Generic;

namespace PMSBL.Entity
{
    public class FeaturedManagement
    {
        public int ID { get; set; }

        public string QuestionName { get; set; }

        public string QuestionCategory { get; set; }

        public bool IsEnabled { get; set; }
    }

    public class GridOutput
    {
       public List<FeaturedManagement> GridList { get; set; }
       public int GridCount { get; set; }
    
    }
}
