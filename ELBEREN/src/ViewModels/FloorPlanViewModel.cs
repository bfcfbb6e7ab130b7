/*
 * Supplies the floor-plan page title: the colleague-search caption when IsSearchColleage is set,
 * and the plain floor-plan caption otherwise.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ELBEREN.Utilities;

namespace ELBEREN.ViewModels
{
    public class FloorPlanViewModel : BaseViewModel, INotifyPropertyChanged
    {
        public bool IsSearchColleage { get; set; }

        /// <summary>
        /// The title is recomputed on every read. IsSearchColleage is a plain auto-property, so
        /// bindings see a new title only when they re-read this property.
        /// </summary>
        public string PageTitleText {
            get
            {
                return GetPageTitle();
            }
        }

        public FloorPlanViewModel()
        {

        }

        public string GetPageTitle()
        {
            if (IsSearchColleage)
                return GeneralConstants.CAP_FLOOR_PLAN_COLLEAGUE;

            return GeneralConstants.CAP_FLOOR_PLAN;
        }
    }
}
