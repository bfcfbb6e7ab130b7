/*
 * One home page tile stored as a lookup list item, with list and parent ids, names, version and
 * active flag; ModifiedOn is a string here rather than a DateTime.
 */
using System;

namespace ELBEREN.Models
{
    public class HomePageTiles
    {
        public string ListItemId { get; set; }
        public string ListId { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public int Version { get; set; }
        public string ModifiedOn { get; set; }
        public string ParentListID { get; set; }
        public string DisplayName { get; set; }
        public string LocaleDisplayName { get; set; }
    }
}
