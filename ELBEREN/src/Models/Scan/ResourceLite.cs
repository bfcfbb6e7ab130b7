/*
 * A compact resource summary with capacity, setup and breakdown text, image, area and exchange
 * configuration fields, plus its feature icons in the flattened FeatureIconScan form.
 */
using System.Collections.Generic;

namespace ELBEREN.Models.Scan
{
    public class ResourceLite
    {
        public string ResourceId { get; set; }
        public string ResourceName { get; set; }
        public string Floor { get; set; }
        public string PropertyId { get; set; }
        public string PropertyName { get; set; }
        /// <summary>
        /// Min and max are independent ints, and nothing here enforces that MinCapacity is not
        /// above MaxCapacity.
        /// </summary>
        public int MinCapacity { get; set; }
        public int MaxCapacity { get; set; }
        public string ResourceDescription { get; set; }
        public string Setup { get; set; }
        public string Breakdown { get; set; }
        public bool AllowCurDayBkngsOnly { get; set; }
        public string ImageFileUrl { get; set; }
        public bool IsRequireAuth { get; set; }
        public bool DisplayOnReaderBoard { get; set; }
        public string AreaId { get; set; }
        public IList<FeatureIconScan> FeatureIcons { get; set; }
        public string ResourceTypeId { get; set; }
        public string ExchangeMailId { get; set; }
        public string ExchangeConfigurationName { get; set; }
    }
     
    /// <summary>
    /// Holds the same icon name, image URL, tooltip and material icon name as ResourceFeatureIcon,
    /// without its id and IsActive flag.
    /// </summary>
    public class FeatureIconScan
    {
        public string FeatureIconName { get; set; }
        public string ImageFileUrl { get; set; }
        public string ToolTip { get; set; }
        public string ResourceFeatureMaterialIconName { get; set; }
    }
}
