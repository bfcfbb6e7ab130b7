/*
 * One lookup list item: its id and list id, name, two extra values, optional parent item, active
 * flag, version, modification time, option name, parent list id and display names.
 * ParentListItemID is nullable while ParentListID is not, so an item with no parent list holds
 * Guid.Empty.
 */
using System;

namespace ELBEREN.Models
{
    public class LookupItemModel
    {
        public Guid ListItemId { get; set; }
        public Guid ListId { get; set; }
        public string Name { get; set; }
        public string Extra1 { get; set; }
        public string Extra2 { get; set; }
        public Guid? ParentListItemID { get; set; }
        public bool IsActive { get; set; }
        public int Version { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string OptionName { get; set; }
        public Guid ParentListID { get; set; }
        public string DisplayName { get; set; }
        public string LocaleDisplayName { get; set; }
    }
}
