/*
 * Loads the signed-in user's details from the API by Shared.Instance.AppUserId. When the account
 * is active, it stores them as the shared User that other view models read, such as the
 * DisplayName used when stamping deletions.
 */
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ELBEREN.ViewModels
{
	public class SAML2AuthenticationModel : BaseViewModel
	{
		public SAML2AuthenticationModel(IApiHelper apiHelper)
		{
			this._client = apiHelper;
		}
		public async Task GetUserDetails()
		{

			try
			{
				// Because of ConfigureAwait(false), the code after this await may run off the UI
				// thread.
				UserDetailsModel data = await _client.GetJsonAsync<UserDetailsModel>($"/api/ADAppUser/" + Shared.Instance.AppUserId).ConfigureAwait(false);

				if (data != null)
				{
					// A null or inactive result leaves Shared.Instance.User as it was.
					if (data.IsActive)
					{
						// A null DisplayName or AppUserDetail throws here, so no user is set.
						var user = new User()
						{
							RoleId = data.RoleId.ToString(),
							DisplayName = data.DisplayName.ToString(),
							EmailAddress = data.AppUserDetail.PrimaryEmailAddress,
							AppUserId = data.AppUserId,
							IsAuthenticated = true,
							PrimaryPropertyId = data.PrimaryPropertyId,
							LanguagePreference = data.AppUserDetail.LanguagePreference,
							IsAdmin = false,
							DefaultAreaID = data.AppUserDetail.DefaultAreaId,
							DefaultNeighbourhoodId = data.AppUserDetail.DefaultNeighbourhoodId,
							DefaultRoomResourceTypeId = data.AppUserDetail.DefaultRoomResourceTypeId,
							DefaultDeskResourceTypeId = data.AppUserDetail.DefaultDeskResourceTypeId
						};
						Shared.Instance.User = user;
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged, and callers cannot tell success from failure except by
				// checking Shared.Instance.User.
				Crashes.TrackError(ex);
			}
		}

	}
}
