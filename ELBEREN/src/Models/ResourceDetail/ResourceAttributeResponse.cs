/*
 * Describes one resource in detail: ResourceDetailResponse gathers the resource's names, property
 * and area, a ResourceType, a ResourceLocation, a list of ResourceAttribute values and a list of
 * feature icon links. Each ResourceFeatureIconResource pairs a resource id with an icon id and
 * also embeds the ResourceFeatureIcon itself, so the icon's name, image URL and tooltip can be
 * read without a second lookup.
 */
using System.Collections.Generic;
using System;
using ELBEREN.Models.ResourceDetail;

namespace ELBEREN.Models.ResourceDetail
{
    public class ResourceAttribute
    {
        public string ResourceAttributeValueId { get; set; }
        public string ResourceId { get; set; }
        public string ResourceTypeAttributeId { get; set; }
        /// <summary>
        /// Both the id above and this embedded object are kept, and nothing in the class checks
        /// that they refer to the same type attribute.
        /// </summary>
        public ResourceTypeAttribute ResourceTypeAttribute { get; set; }
        public string AttributeValue { get; set; }
        public int Version { get; set; }
        public bool IsActive { get; set; }
        public string AttributeExtraValue { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from false here and in IsDefault, and callers must
        /// decide how to treat a missing value.
        /// </summary>
        public bool? AllowOverride { get; set; }
        public bool? IsDefault { get; set; }
        public string LayoutsSetupBreakdown { get; set; }
    }
    public class ResourceDetailResponse
    {
        public string ResourceId { get; set; }
        public string ResourceTypeId { get; set; }
        public IList<ResourceAttribute> ResourceAttributes { get; set; }
        public string PropertyName { get; set; }
        public string PropertyId { get; set; }
        public ResourceType ResourceType { get; set; }
        public string AreaName { get; set; }
        public ResourceLocation ResourceLocation { get; set; }
        public string ResourceTypeName { get; set; }
        public string Name { get; set; }
        public string ImageFileUrl { get; set; }
        public bool IsActive { get; set; }
        public string DisplayName { get; set; }
        public string Notes { get; set; }
        public string ScanCode { get; set; }
        public System.Collections.Generic.IList<ResourceFeatureIconResource> ResourceFeatureIconResources { get; set; }
    }
    public class ResourceFeatureIcon
    {
        public string ResourceFeatureIconId { get; set; }
        public string FeatureIconName { get; set; }
        public string ImageFileUrl { get; set; }
        public string ToolTip { get; set; }
        public bool IsActive { get; set; }
        public string ResourceFeatureMaterialIconName { get; set; }
    }

    public class ResourceFeatureIconResource
    {
        public string ResourceFeatureIconResourceId { get; set; }
        public string ResourceId { get; set; }
        public string ResourceFeatureIconId { get; set; }
        public ResourceFeatureIcon ResourceFeatureIcon { get; set; }
    }

    public class ResourceLocation
    {
        /// <summary>
        /// Name, LocationName and AreaId are typed object, so any value shape fits, and readers
        /// must cast or convert them before using them as text.
        /// </summary>
        public object Name { get; set; }
        public string PropertyId { get; set; }
        public string ResourceId { get; set; }
        public object LocationName { get; set; }
        public string ResourceLocationId { get; set; }
        public object AreaId { get; set; }
        public int Version { get; set; }
    }
}
