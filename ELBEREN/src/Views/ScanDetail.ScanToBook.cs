// Left out of the build: the part of ScanDetail.Layout that drives the page through IScanToBook/ScanToBook,
// which belong to another version of the app and that no file here defines.
using System;
using Xamarin.Forms;

namespace ELBEREN.Views
{
	public partial class ScanDetail : ContentPage
	{
		public ScanDetail()
		{
			InitializeComponent();
			// Runs the setup below each time a view model is bound, so the frame widths it reads
			// are the widths at that moment.
			BindingContextChanged += StackLayout_BindingContextChanged;
			// Maps IScanToBook to ScanToBook so the button and picker handlers can fetch it with
			// DependencyService.Get, which hands out one shared instance created on first request.
			DependencyService.Register<IScanToBook, ScanToBook>();
		}

		private void StackLayout_BindingContextChanged(object sender, EventArgs e)
		{
            // A non-null context that does not implement IScanToBook throws InvalidCastException
            // here, and a null one skips the setup.
            scanDetailViewmodel = (IScanToBook)this.BindingContext;
			if (scanDetailViewmodel != null && (backFrame != null && flipFrame != null))
			{
                flipFrame.QuickInit(backFrame, frontFrame);
                // Before the first layout, Xamarin.Forms reports these widths as -1.
                marqueeResourceName.Behaviors.Add(new ELBEREN.Behaviors.MarqueeBehavior()
				{
					BookingTimeFrameWidth = frontFrame.Width,
					PageWidth = scanDetail.Width,
				});
				if (scanDetailViewmodel.IsProperty)
				{
					// A back frame narrower than 700 gives 13, otherwise 16: a width of 600 gives
					// 13 and 800 gives 16.
					ResourceStartTime.FontSize = backFrame.Width < 700 ? 13 : 16;
					ResourceEndTime.FontSize = backFrame.Width < 700 ? 13 : 16;
					startTimeProperty.FontSize = backFrame.Width < 700 ? 13 : 16;
					endTimeProperty.FontSize = backFrame.Width < 700 ? 13 : 16;
				}
			}
		}
		

		void btnCheckOut_Clicked(object sender, System.EventArgs e)
		{
            // Acts on the shared DependencyService instance, while IsProperty is read from the
            // bound view model.
            var getCOnfigData = DependencyService.Get<IScanToBook>();
            if (!scanDetailViewmodel.IsProperty)
				getCOnfigData.CheckIn(false);
			else
				getCOnfigData.CheckInOut();
		}
		

		void ExtendHours_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            var getCOnfigData = DependencyService.Get<IScanToBook>();
            getCOnfigData.SelectedResource.SelectedExtendHoursIndex = extendHours.SelectedIndex;
		}

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            scanDetailViewmodel.PropertySchedule();
        }
	}
}
