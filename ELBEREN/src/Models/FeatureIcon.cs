/*
 * Holds a feature icon's name, image URL, tooltip and material icon name.
 */
namespace ELBEREN.Models
{
    public class FeatureIcon
    {
        public string FeatureIconName { get; set; }
        public string ImageFileUrl { get; set; }
        public string ToolTip { get; set; }
        public string ResourceFeatureMaterialIconName { get; set; }
    }
}
