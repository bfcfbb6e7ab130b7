// Stands in for the booking web API server, which cannot be had here: a small working replacement
// that answers every /api/... call of the app from an in-memory store seeded from seed.json.
// Start: dotnet run --project stubs/BookingServer -- --urls http://127.0.0.1:5080 (binds 127.0.0.1 only).
// Settings of the seed can be overridden at start, e.g. --Settings:Mobile_EnableSAMLSSO=True.
using System.Net;
using System.Text.Json.Nodes;
using BookingServer;
using Crypto = Elberen.Rendezvous.Cryptography;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var urls = (builder.Configuration["urls"] ?? "http://127.0.0.1:5080").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
var loopback = urls.Where(u => Uri.TryCreate(u, UriKind.Absolute, out var uri) && uri.Scheme == "http" && uri.Host == "127.0.0.1").ToArray();
foreach (var ignored in urls.Except(loopback))
{
    Console.WriteLine($"Ignored address {ignored}: this server binds to http://127.0.0.1 only.");
}
if (loopback.Length == 0)
{
    Console.WriteLine("No http://127.0.0.1:<port> address in --urls; nothing to bind.");
    return 1;
}
builder.WebHost.UseUrls(loopback);

var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"),
    builder.Configuration.GetSection("Settings").GetChildren().Select(c => new KeyValuePair<string, string>(c.Key, c.Value)));
var S = store.S;
var app = builder.Build();

// A company key that is sent must be the seeded company's; an empty one is accepted.
app.Use(async (ctx, next) =>
{
    var key = ctx.Request.Headers["CompanyKey"].ToString();
    if (ctx.Request.Path.StartsWithSegments("/api") && key.Length > 0 && key != S.Company.Key)
    {
        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }
    await next();
});

void Post(string route, Func<Body, HttpContext, object> handle) => app.MapPost(route, async ctx =>
{
    var body = await Body.Read(ctx.Request);
    object result;
    lock (store)
    {
        result = handle(body, ctx);
    }
    await Json.Write(ctx, result);
});

void Get(string route, Func<HttpContext, object> handle) => app.MapGet(route, async ctx =>
{
    object result;
    lock (store)
    {
        result = handle(ctx);
    }
    await Json.Write(ctx, result);
});

string Route(HttpContext ctx, string name) => ctx.Request.RouteValues[name]?.ToString();
string ServerUrl(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";
bool Same(string a, string b) => Store.Same(a, b);
bool Like(string value, string pattern) => string.IsNullOrWhiteSpace(pattern) || (value ?? "").Contains(pattern.Trim('%', '~', ' '), StringComparison.OrdinalIgnoreCase);
string Html(string s) => WebUtility.HtmlEncode(s ?? "");

// The password arrives encrypted the way the app's login encrypts it for the server version this
// server reports (ELBEREN.Common.Mobile.Cryptography.Encrypt): new AES from 8.3.0.0, old AES from
// 8.0.0.0. Older versions used DES, which the 002 library does not serve, so they cannot log in.
string Decrypt(string cipher)
{
    var version = new Version(S.Company.WebAppVersion);
    if (string.IsNullOrEmpty(cipher))
    {
        return null;
    }
    return version >= new Version("8.3.0.0") ? Crypto.DecryptText(cipher) : version >= new Version("8.0.0.0") ? Crypto.DecryptText_Old(cipher) : null;
}

#region Server: status, version, compatibility, exception reports, settings, languages, lookups

Get("/api/Status", ctx => true);
Get("/api/Version", ctx => new { S.Company.WebAppVersion, Version = S.Company.WebAppVersion });
Get("/api/Compatibility", ctx =>
{
    string appName = ctx.Request.Query["appName"], appVersion = ctx.Request.Query["appVersion"];
    bool known = S.Company.AppNames.Any(n => Same(n, appName));
    var number = System.Text.RegularExpressions.Regex.Match(appVersion ?? "", @"^\d+(\.\d+){0,3}").Value;
    bool recent = Version.TryParse(number.Contains('.') ? number : number + ".0", out var v) && v >= new Version(S.Company.MinimumAppVersion);
    return new
    {
        Message = !known ? $"The app '{appName}' is not supported by this server." : !recent
            ? $"App version {appVersion} is not supported; the oldest this server supports is {S.Company.MinimumAppVersion}." : "The app is compatible with this server.",
        IsCompatible = known && recent, S.Company.AllowApiConfiguration
    };
});
Post("/api/Exception", (b, ctx) =>
{
    string OneLine(string s) => (s ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n");
    Console.WriteLine($"Exception report: {OneLine(b.Str("ErrorMessage"))} | context: {OneLine(b.Str("ContextMessage"))} | stack: {OneLine(b.Str("StackTrace"))}");
    return true;
});
Post("/api/Setting", (b, ctx) => store.AppSettings(b.Strs("Keys", "ControlIds", "SettingIds") ?? b.Strs(), ServerUrl(ctx)).ToList());
Post("/api/PropertySetting", (b, ctx) =>
{
    var propertyId = b.Str("PropertyId");
    var ids = b.Strs("SettingIds", "SettingIdList") ?? new List<string>();
    var overrides = S.PropertySettings.FirstOrDefault(p => Same(p.Key, propertyId)).Value ?? new Dictionary<string, string>();
    return overrides.Where(o => ids.Count == 0 || ids.Any(i => Same(i, Store.IdOf(o.Key)))).Select(o => new
    {
        PropertyId = propertyId, SettingId = Store.IdOf(o.Key), ControlId = o.Key, Type = "Property", o.Value,
        PropertySettingId = Store.IdOf(propertyId + o.Key)
    }).ToList();
});
Get("/api/Language", ctx => S.Languages);
Post("/api/lookupitem", (b, ctx) =>
{
    var locale = b.Str("Locale") ?? "en";
    var list = S.LookupLists.FirstOrDefault(l => Same(l.ListId, b.Str("ListId")));
    return (list?.Items ?? new List<LookupItem>()).Select(i => new
    {
        i.ListItemId, list.ListId, i.Name, IsActive = true, Version = 1, ModifiedOn = "2024-01-01T00:00:00", ParentListID = (string)null,
        i.DisplayName,
        LocaleDisplayName = i.Locales?.FirstOrDefault(l => Same(l.Key, locale)).Value ?? i.DisplayName
    }).ToList();
});
Get("/api/LookUpItem/WeeklyAvailabilityStatus/{language}", ctx => S.WeeklyStatuses);
Post("/api/BookingItemStatus/ByCriteria", (b, ctx) => S.BookingStatuses);

#endregion

#region Account: login, passwords, user details, roles

object UserJson(UserInfo u) => new
{
    u.RoleId, u.DisplayName, EmailAddress = u.Email, u.AppUserId, IsAuthenticated = true, Message = "Logged in.", u.PrimaryPropertyId,
    u.LanguagePreference, u.JobTitle, u.ProfileImageFileName, DefaultAreaID = u.DefaultAreaId, DefaultResourceTypeId = u.DefaultRoomResourceTypeId,
    u.DefaultNeighbourhoodId, u.DefaultRoomResourceTypeId, u.DefaultDeskResourceTypeId
};

Post("/api/Account/Login", (b, ctx) =>
{
    var user = store.UserByName(b.Str("Username", "UserName"));
    var password = Decrypt(b.Str("Password"));
    if (user == null || !user.IsActive || user.Password == null || password != user.Password)
    {
        return new { IsAuthenticated = false, Message = "The user name or password is incorrect." };
    }
    return UserJson(user);
});
Post("/api/Account/ForgotPassword", (b, ctx) =>
{
    var user = store.UserByName(b.Str("EmailAddress")) ?? store.UserByName(b.Str("Username"));
    if (user == null)
    {
        return new { IsVerified = false, ResponseMessage = "No registered user has this e-mail address or user name." };
    }
    if (user.Password == null)
    {
        return new { IsVerified = false, ResponseMessage = "Password is not registered yet, So can not request to reset password." };
    }
    var key = Guid.NewGuid().ToString("N")[..8].ToUpperInvariant();
    store.MailKeys[key] = (user.AppUserId, null, true);
    Console.WriteLine($"E-mail to {user.Email}: password reset key {key}");
    return new { IsVerified = true, ResponseMessage = $"A reset key has been sent to {user.Email}." };
});
Post("/api/Account/ResetPassword", (b, ctx) =>
{
    var password = Decrypt(b.Str("Password"));
    if (!store.MailKeys.TryGetValue(b.Str("VerificationKey") ?? "", out var k) || !k.Reset || string.IsNullOrEmpty(password))
    {
        return new { IsVerified = false, ResponseMessage = "The verification key or the new password is not valid." };
    }
    store.User(k.UserId).Password = password;
    store.MailKeys.Remove(b.Str("VerificationKey"));
    return new { IsVerified = true, ResponseMessage = "Password reset successful." };
});
Post("/api/Account/RegisterPassword", (b, ctx) =>
{
    var user = S.Users.FirstOrDefault(u => Same(u.Email, b.Str("EmailAddress")));
    var password = Decrypt(b.Str("Password"));
    if (user == null || user.Password != null || string.IsNullOrEmpty(password))
    {
        return new { IsSuccess = false, ResponseMessage = user == null ? "No user has this e-mail address." : user.Password != null ? "A password is already registered for this user." : "The password is not valid." };
    }
    var key = Guid.NewGuid().ToString("N")[..8].ToUpperInvariant();
    store.MailKeys[key] = (user.AppUserId, password, false);
    Console.WriteLine($"E-mail to {user.Email}: verification key {key}");
    return new { IsSuccess = true, ResponseMessage = $"A verification key has been sent to {user.Email}." };
});
Post("/api/Account/VerifyEmail", (b, ctx) =>
{
    if (!store.MailKeys.TryGetValue(b.Str("VerificationKey") ?? "", out var k) || k.Reset)
    {
        return new { IsVerified = false, ResponseMessage = "The verification key is not valid." };
    }
    store.User(k.UserId).Password = k.Password;
    store.MailKeys.Remove(b.Str("VerificationKey"));
    return new { IsVerified = true, ResponseMessage = "The e-mail address is verified; the password is registered." };
});
Get("/api/ADAppUser/{id}", ctx =>
{
    var u = store.User(Route(ctx, "id"));
    return u == null ? null : new
    {
        AppUserDetail = new
        {
            u.LanguagePreference, PrimaryEmailAddress = u.Email, u.DefaultAreaId, DefaultResourceTypeId = u.DefaultRoomResourceTypeId,
            u.DefaultNeighbourhoodId, u.DefaultRoomResourceTypeId, u.DefaultDeskResourceTypeId
        },
        u.RoleId, u.DisplayName, u.AppUserId, u.PrimaryPropertyId, u.IsActive
    };
});
Post("/api/RoleUserGroup", (b, ctx) =>
{
    var role = store.Role(b.Str("RoleId"));
    return role == null ? new List<object>() : new List<object>
    {
        new
        {
            UserGroupId = role.RoleId, PropertyId = b.Str("PropertyId"), role.RoleId,
            FunctionalityUserGroupList = role.Functionalities.Select(f => new { FunctionalityUserGroupId = Store.IdOf(role.RoleId + f), FunctionalityId = f, UserGroupId = role.RoleId })
        }
    };
});
Post("/api/RoleResourceGroup", (b, ctx) =>
{
    var role = store.Role(b.Str("RoleId"));
    return (role?.ResourceGroups ?? new List<ResourceGroupInfo>()).Select(g => new
    {
        role.RoleId, g.ResourceGroupId, RoleResourceGroupId = Store.IdOf(role.RoleId + g.ResourceGroupId), g.Permission,
        ResourceGroupItemList = S.Resources.Where(r => g.Resources.Any(x => x == "*" || Same(x, r.ResourceId))).Select(r => new
        {
            ResourceGroupItemId = Store.IdOf(g.ResourceGroupId + r.ResourceId), g.ResourceGroupId, r.ResourceId, r.IsActive, IsDeletedFromDb = false,
            Version = 1, IsNew = false
        })
    }).ToList();
});
Post("/api/AppUser/SearchAppUsers", (b, ctx) =>
{
    var phrase = b.Str("searchPhrase", "Name") ?? "";
    return S.Users.Where(u => u.IsActive && (phrase.Length == 0 ? b.Bool("includeAllActiveUsers", "IsActive") != false
            : (u.DisplayName + " " + u.Email).Contains(phrase, StringComparison.OrdinalIgnoreCase)))
        .Select(u => new { u.FirstName, u.LastName, u.Email, u.AppUserId, u.DisplayName }).ToList();
});
Post("/api/AppUserDetail/SaveAppUserFaviourateDetail", (b, ctx) =>
{
    var user = store.User(b.Str("AppUserId"));
    if (user != null)
    {
        user.DefaultAreaId = b.Str("DefaultAreaId");
        user.DefaultNeighbourhoodId = b.Int("DefaultNeighbourhoodId") is int n && n != 0 ? n : null;
        user.DefaultRoomResourceTypeId = b.Str("DefaultRoomResourceTypeId");
        user.DefaultDeskResourceTypeId = b.Str("DefaultDeskResourceTypeId");
    }
    return new { Result = user != null };
});

#endregion

#region Properties: time zone, areas, neighbourhoods, business rules, holidays

Get("/api/PropertyInfo/{id}", ctx =>
{
    var p = store.Property(Route(ctx, "id"));
    return p == null ? new List<object>() : new List<object> { new { p.PropertyId, p.Name, TimeZoneGMT = p.TimeZone, IsActive = true, TimeDisplay = p.TwelveHourClock } };
});
Post("/api/PropertyInfo/GetPropertyInfoListByRole", (b, ctx) =>
{
    var roleId = b.Str("RoleId");
    return S.Properties.Where(p => roleId == null || S.Resources.Any(r => Same(r.PropertyId, p.PropertyId) && store.Permission(roleId, r.ResourceId) > 0))
        .Select(p => new { p.PropertyId, p.Name, p.RegionId, p.RegionName, TimeZoneGMT = p.TimeZone }).ToList();
});
Post("/api/Area", (b, ctx) => S.Areas.Where(a => b.Bool("AllAreaInOrg") == true || b.Str("PropertyId") == null || Same(a.PropertyId, b.Str("PropertyId")))
    .Select(a => new { a.AreaId, a.Name }).ToList());
Get("/api/Neighbourhood/GetNeighbourhoodInfoList", ctx => S.Neighbourhoods);
Post("/api/BreSettings", (b, ctx) =>
{
    var ids = b.Strs("SettingIds", "ControlIds") ?? new List<string>();
    var rows = S.BreSettings.Select(s => new { ControlId = s.Key, s.Value, ResourceTypeId = (string)null })
        .Concat(S.ResourceTypes.Where(t => !t.IsAddOn).Select(t => new { ControlId = "txtResourceTypeFBL", Value = t.FutureBookingDays.ToString(), t.ResourceTypeId }));
    return rows.Where(r => ids.Count == 0 || ids.Any(i => Same(i, r.ControlId))).ToList();
});
Post("/api/WorkingNonWorking", (b, ctx) => S.Holidays.Where(h => b.Str("PropertyId") == null || Same(h.PropertyId, b.Str("PropertyId")))
    .Select(h => new { h.WorkingNonWorkingId, h.PropertyId, h.ToDate, h.FromDate, IsActive = true }).ToList());

#endregion

#region Resource types, layouts, filters, booking types

object TypeJson(ResourceTypeInfo t) => new
{
    ResourceId = (string)null, t.ResourceTypeId, ResourceTypeName = t.Name, t.SpaceType, NameByCulture = t.Name,
    IsTimeframeRestrictionActive = t.TimeFrame != null, t.AllowParticipants, t.HideExternalVisitor
};

Post("/api/ResourceType/GetResourceTypeListByPropertyIdRoleId", (b, ctx) =>
{
    string propertyId = b.Str("PropertyId"), roleId = b.Str("RoleId", "LoggedInRoleId");
    return S.ResourceTypes.Where(t => !t.IsAddOn && S.Resources.Any(r => r.IsActive && Same(r.ResourceTypeId, t.ResourceTypeId)
            && (propertyId == null || Same(r.PropertyId, propertyId)) && (roleId == null || store.Permission(roleId, r.ResourceId) > 0)))
        .Select(TypeJson).ToList();
});
Get("/api/ResourceType/{id}", ctx => S.ResourceTypes.Where(t => Same(t.ResourceTypeId, Route(ctx, "id"))).Select(TypeJson).ToList());
Post("/api/ResourceTypeInfo", (b, ctx) =>
{
    var ids = b.Strs("ResourceTypeIds");
    return S.ResourceTypes.Where(t => ids == null || ids.Count == 0 || ids.Any(i => Same(i, t.ResourceTypeId))).Select(t => new
    {
        t.ResourceTypeId, ImageFileUrl = (string)null, IsActive = true, t.IsAddOn, ResourceTypeName = t.Name, t.AllowParticipants,
        AllowSearchWebApp = true, Version = 1, DisplayName = t.Name, t.Name, NameByCulture = t.Name, t.IsCodeLookupEnabled, t.IsClientMatterEnabled
    }).ToList();
});
Post("/api/ResourceTypeAttribute/GetResourceTypeAttributeListByPropertyIdResourceTypeId", (b, ctx) =>
{
    var type = store.Type(b.Str("ResourceType", "ResourceTypeId"));
    var propertyId = b.Str("PropertyId");
    return (type?.Layouts ?? new List<LayoutInfo>())
        .Where(l => S.Resources.Any(r => Same(r.ResourceTypeId, type.ResourceTypeId) && (propertyId == null || Same(r.PropertyId, propertyId)) && r.Layouts.Any(x => Same(x, l.Id))))
        .Select(l => new { ResourceTypeAttributeId = l.Id, AttributeName = l.Name, AttributeExtraValue = l.BookingLayoutId, NameByCulture = l.Name }).ToList();
});
Post("/api/ResourceTypeAttribute/GetResourceTypeAttributeListbyCriteria", (b, ctx) =>
{
    var type = store.Type(b.Str("ResourceTypeId"));
    return (type?.Attributes ?? new List<AttributeInfo>()).Select(a => new
    {
        ResourceTypeAttributeId = a.Id, type.ResourceTypeId, AttributeName = a.Name, AttributeTypeID = a.TypeId, AttributeValue = (string)null,
        AttributeDefaultValue = (string)null, IsFilter = true, AttributeOrderValue = a.Order, IsActive = true, IsSelected = false,
        LookUpItem = a.Items?.Select(i => new { i.ListItemId, i.Name })
    }).ToList();
});
Post("/api/BookingTypeDuartion/GetBookingTypeDuration", (b, ctx) =>
{
    var t = store.BookingType(b.Str("BookingTypeName", "BookingTypeId"));
    return t == null ? new List<object>() : new List<object> { new { t.BookingTypeId, t.Min, t.Max, IsActive = "true", BookingTypeName = t.Name } };
});

#endregion

#region Resources: search, availability, details, add-ons, scan codes, images

object ResourceJson(ResourceInfo r) => new
{
    r.ResourceId, ResourceName = r.Name, PropertyName = store.Property(r.PropertyId)?.Name, r.PropertyId, r.AreaId,
    Floor = store.Area(r.AreaId)?.Name, MaxCapacity = r.MaxCapacity.ToString(), ResourceDescription = r.Description ?? "", r.ImageFileUrl, r.FeatureIcons,
    r.IsRequireAuth, Setup = (int?)r.Setup, Breakdown = (int?)r.Breakdown, r.DisplayOnReaderBoard, Interval = 15, r.Price,
    AllowCurDayBkngsOnly = false, r.ExchangeMailId, ExchangeConfigurationName = r.ExchangeMailId == null ? null : "Exchange",
    store.Type(r.ResourceTypeId)?.AllowParticipants
};

// A dynamic filter matches by its attribute type: text contains, number at least, yes/no equal,
// one choice equal, several choices all present.
bool Matches(ResourceInfo r, Body f)
{
    var value = r.Attributes.FirstOrDefault(a => Same(a.Key, f.Str("ResourceTypeAttributeId"))).Value ?? "";
    var wanted = f.Str("AttributeValue") ?? "";
    return (f.Str("AttributeDataTypeName") ?? "").ToLowerInvariant() switch
    {
        "18213794-3750-43d9-a868-7e3d843a1450" => int.TryParse(value, out var have) && int.TryParse(wanted, out var need) && have >= need,
        "39e112d4-4fba-48b3-b032-163c439da3f1" => wanted.Split(':').All(w => value.Split(':').Any(v => Same(v, w))),
        "4187a4cb-df9a-49b4-ae6d-c4ca0e314317" => value.Contains(wanted, StringComparison.OrdinalIgnoreCase),
        _ => Same(value, wanted)
    };
}

Post("/api/Resource/AvailableResourcesWithFilter", (b, ctx) =>
{
    DateTime begin = b.Date("BeginTime") ?? store.Now, end = b.Date("EndTime") ?? begin.AddHours(1);
    var roleId = b.Str("RoleId");
    var c = b.Items("PropertiesConditionCriteria").FirstOrDefault();
    var filters = b.Items("SearchResultSettingData").ToList();
    var found = S.Resources.Where(r => r.IsActive && !store.Type(r.ResourceTypeId).IsAddOn
        && (c.Str("PropertyId") is not { Length: > 0 } p || Same(r.PropertyId, p))
        && (c.Str("ResourceTypeId") is not { Length: > 0 } t || Same(r.ResourceTypeId, t))
        && (c.Str("AreaId") is not { Length: > 0 } a || Same(r.AreaId, a))
        && (c.Str("LayoutId") is not { Length: > 0 } l || r.Layouts.Any(x => Same(x, l)))
        && r.MaxCapacity >= (c.Int("Amenities") ?? 0)
        && (c.Int("NeighbourhoodId") is not int n || r.NeighbourhoodId == n)
        && (roleId == null || store.Permission(roleId, r.ResourceId) > 0)
        && filters.All(f => Matches(r, f))).ToList();
    var holds = store.ActiveHolds.Where(h => found.Any(r => Same(r.ResourceId, h.ResourceId)) && h.From < end && begin < h.To).ToList();
    var free = found.Where(r => store.IsFree(r.ResourceId, begin.AddMinutes(-r.Setup), end.AddMinutes(r.Breakdown))).ToList();
    int page = b.Int("Page") ?? 1, perPage = b.Int("ListItemPerPage") ?? free.Count;
    return new
    {
        Total = free.Count, AllResources = free.Skip((page - 1) * perPage).Take(perPage).Select(ResourceJson).ToList(),
        BlockedResourceTimings = holds.Select(h => new
        {
            h.ResourceId, BlockedFromTime = h.From, BlockedToTime = h.To, IsNew = false, h.BookingItemId, h.BusyId, h.BookingId,
            IsBlockedResource = true, LastActivityDateTime = h.LastActivity
        }).ToList()
    };
});
Post("/api/Resource/ValidateTimeFrameRestriction", (b, ctx) =>
{
    DateTime start = b.Date("StartTime", "StartDateTime") ?? store.Now, end = b.Date("EndTime", "EndDateTime") ?? start;
    return new
    {
        ResourceIds = (b.Strs("ResourceIds") ?? new List<string>()).Where(id => store.Resource(id) is { } r && !store.KeepsTimeFrame(r, start, end)).ToList()
    };
});
Post("/api/Resource/AddonsForResource", (b, ctx) =>
{
    var r = store.Resource(b.Str("ResourceId"));
    return new
    {
        r?.PropertyId, r?.ResourceId,
        AddOnCategories = (r == null ? new List<AddOnCategoryInfo>() : store.CategoriesFor(r.ResourceId)).Select(c => new
        {
            c.AddOnCategoryId, AddOnCategoryName = c.Name,
            AddOnSubCategories = c.SubCategories.Select(s => new
            {
                SubCategoryId = s.Id, SubCategory = s.Name,
                AllowedAddons = s.AddOns.Select(a => new
                {
                    a.AddOnId, AddOnName = a.Name, a.QuantityByUnit, a.Notes, AutoPopulateNotes = a.Notes != null, a.Price, a.CheckMax, a.MaxQuantity,
                    a.CutOffPeriod, CutOffTime = (string)null, CutOffTimeUTC = (string)null, AddHoursForWeekend = a.CutOffPeriod > 0,
                    Setup = (int?)a.Setup, Breakdown = (int?)a.Breakdown
                })
            })
        }).ToList()
    };
});
List<AutoAddOnInfo> AutoAddOns(string resourceId) => S.AutomaticAddOns.Where(a => a.Resources.Any(r => Same(r, resourceId))).ToList();
Get("/api/Resource/CheckResourceHasAutomaticAddons/{id}", ctx => new { Result = AutoAddOns(Route(ctx, "id")).Count > 0 });
Post("/api/Resource/AutomaticAddonsbyResource", (b, ctx) =>
{
    var resourceId = b.Str("ResourceId");
    var autos = AutoAddOns(resourceId).Select(a => (Auto: a, Found: store.AddOn(a.AddOnId))).Where(x => x.Found.AddOn != null).ToList();
    return new
    {
        AutomaticAddonList = autos.Select(x => new
        {
            x.Auto.AutomaticAddonId, AutomaticAddonName = x.Found.AddOn.Name, IsActive = true, x.Auto.Cost, DefaultStartTime = (string)null,
            IsAvailableByRoom = true, IsAvailableByLayout = false, IsAvailableByBookingType = false, ParentResourceId = resourceId,
            ResourceId = x.Found.AddOn.AddOnId, ResourceTypeId = x.Found.Category.AddOnCategoryId, AddonCategoryId = x.Found.Category.AddOnCategoryId,
            SetupMinutes = (int?)x.Found.AddOn.Setup, BreakdownMinutes = (int?)x.Found.AddOn.Breakdown
        }).ToList(),
        AllowedAddOns = autos.Select(x => new
        {
            x.Found.AddOn.AddOnId, AddOnName = x.Found.AddOn.Name, x.Found.AddOn.QuantityByUnit, x.Found.AddOn.Notes, Price = (double)x.Auto.Cost,
            x.Found.AddOn.CheckMax, x.Found.AddOn.MaxQuantity, x.Found.AddOn.CutOffPeriod, Setup = x.Found.AddOn.Setup,
            Breakdown = x.Found.AddOn.Breakdown, IsClientMatterEnabled = store.Type(x.Found.Category.AddOnCategoryId)?.IsClientMatterEnabled ?? false,
            IsCodeLookupEnabled = store.Type(x.Found.Category.AddOnCategoryId)?.IsCodeLookupEnabled ?? false
        }).ToList()
    };
});
Post("/api/Resource/GetResourcesAndArea", (b, ctx) =>
{
    string propertyId = b.Str("PropertyId"), roleId = b.Str("RoleId");
    return S.Resources.Where(r => r.IsActive && !store.Type(r.ResourceTypeId).IsAddOn && (propertyId == null || Same(r.PropertyId, propertyId))
            && (roleId == null || store.Permission(roleId, r.ResourceId) > 0))
        .Select(r => new
        {
            r.ResourceId, r.AreaId, DisplayName = r.Name, AreaName = store.Area(r.AreaId)?.Name, r.ResourceTypeId,
            ResourceTypeAttributeId = r.Layouts.FirstOrDefault(), r.NeighbourhoodId, store.Type(r.ResourceTypeId).AllowFavourites
        }).ToList();
});
Get("/api/ResourceOnlyInfo/{id}", ctx =>
{
    var r = store.Resource(Route(ctx, "id"));
    return r == null || !r.IsActive ? null : new { r.Name, DisplayName = r.Name, ResourceTypeName = store.Type(r.ResourceTypeId).Name, r.ResourceTypeId, r.ResourceId };
});
Post("/api/Resource/SearchResourceNameList", (b, ctx) => S.Resources
    .Where(r => !store.Type(r.ResourceTypeId).IsAddOn && r.Name.Contains(b.Str("searchPhrase", "Name") ?? "", StringComparison.OrdinalIgnoreCase))
    .Select(r => new { r.ResourceId, r.Name }).ToList());
Post("/api/Resource", (b, ctx) =>
{
    var r = store.Resource(b.Str("ResourceId"));
    if (r == null)
    {
        return new List<object>();
    }
    var type = store.Type(r.ResourceTypeId);
    var area = store.Area(r.AreaId);
    var attributes = new[] { (Id: "capacity", Name: "Capacity", TypeId: "c6fbcec1-08e0-46d9-b363-bad92701678f", Value: $"{r.MinCapacity}:{r.MaxCapacity}") }
        .Concat(type.Attributes.Select(a => (a.Id, a.Name, a.TypeId, Value: r.Attributes.FirstOrDefault(x => Same(x.Key, a.Id)).Value)));
    return new List<object>
    {
        new
        {
            r.ResourceId, r.ResourceTypeId,
            ResourceAttributes = attributes.Select(a => new
            {
                ResourceAttributeValueId = Store.IdOf(r.ResourceId + a.Id), r.ResourceId, ResourceTypeAttributeId = a.Id,
                ResourceTypeAttribute = new { ResourceTypeAttributeId = a.Id, AttributeName = a.Name, AttributeTypeID = a.TypeId },
                AttributeValue = a.Value, Version = 1, IsActive = true
            }),
            PropertyName = store.Property(r.PropertyId)?.Name, r.PropertyId, ResourceType = TypeJson(type), AreaName = area?.Name,
            ResourceLocation = new { Name = area?.Name, r.PropertyId, r.ResourceId, LocationName = area?.Name, ResourceLocationId = Store.IdOf("location" + r.ResourceId), r.AreaId, Version = 1 },
            ResourceTypeName = type.Name, r.Name, r.ImageFileUrl, r.IsActive, DisplayName = r.Name, Notes = r.Description, r.ScanCode,
            ResourceFeatureIconResources = r.FeatureIcons.Select(i => new
            {
                ResourceFeatureIconResourceId = Store.IdOf(r.ResourceId + i["FeatureIconName"]), r.ResourceId,
                ResourceFeatureIconId = Store.IdOf(i["FeatureIconName"]?.ToString() ?? ""), ResourceFeatureIcon = i
            })
        }
    };
});
// A scan code must be new: an empty, unknown or duplicate one is answered with null.
Post("/api/Resource/SaveResourceScanCodeAndImage", (b, ctx) =>
{
    var r = store.Resource(b.Str("resourceId"));
    var code = b.Str("newScanCode", "ScanCode")?.Trim();
    if (r == null || string.IsNullOrEmpty(code) || S.Resources.Any(x => x != r && Same(x.ScanCode, code)))
    {
        return null;
    }
    r.ScanCode = code;
    return new { r.ResourceId, r.ScanCode };
});
app.MapPost("/api/Resource/{id}/UploadImage", async ctx =>
{
    byte[] data;
    string name = null;
    if (ctx.Request.HasFormContentType)
    {
        var file = (await ctx.Request.ReadFormAsync()).Files["file"];
        using var ms = new MemoryStream();
        await (file?.OpenReadStream() ?? Stream.Null).CopyToAsync(ms);
        data = ms.ToArray();
        name = file?.FileName;
    }
    else
    {
        using var ms = new MemoryStream();
        await ctx.Request.Body.CopyToAsync(ms);
        data = ms.ToArray();
        if (System.Net.Http.Headers.ContentDispositionHeaderValue.TryParse(ctx.Request.Headers.ContentDisposition.ToString(), out var cd))
        {
            name = cd.FileName?.Trim('"');
        }
    }
    string answer;
    lock (store)
    {
        var r = store.Resource(Route(ctx, "id"));
        if (r == null || data.Length == 0)
        {
            answer = r == null ? "Resource not found" : "The image is empty";
        }
        else
        {
            var file = $"{r.ResourceId}{Path.GetExtension(name ?? ".jpg")}";
            store.Images["Resource/" + file] = (data, Path.GetExtension(file).ToLowerInvariant() == ".png" ? "image/png" : "image/jpeg");
            r.ImageFileUrl = file;
            answer = "Image upload successfully";
        }
    }
    await Json.Write(ctx, answer);
});
app.MapGet("/api/Image/{**path}", (HttpContext ctx) =>
{
    lock (store)
    {
        return store.Images.TryGetValue(Route(ctx, "path") ?? "", out var image) ? Results.Bytes(image.Data, image.Type) : Results.NotFound();
    }
});

#endregion

#region Holds, availability of add-ons, free/busy, digital coupons

// Holds are all or nothing: when one resource is taken, nothing is held and the list comes back empty.
Post("/api/BlockResource/SaveBlockResourceList", (b, ctx) =>
{
    var asked = b.Items().Select(x => new Hold
    {
        BookingId = Store.IsEmptyId(x.Str("BookingId")) ? Store.NewId() : x.Str("BookingId"),
        BookingItemId = Store.IsEmptyId(x.Str("BookingItemId")) ? Store.NewId() : x.Str("BookingItemId"),
        BusyId = Store.IsEmptyId(x.Str("BusyId")) ? Store.NewId() : x.Str("BusyId"), ResourceId = x.Str("ResourceId"),
        From = x.Date("StartWithSetUpUTC", "StartUTC", "BlockedFromTime") ?? default,
        To = x.Date("FinishWithBreakDownUTC", "FinishUTC", "BlockedToTime") ?? default, LastActivity = store.Now
    }).ToList();
    bool ok = asked.Count > 0 && asked.All(h => store.Resource(h.ResourceId) is { IsActive: true } && h.To > h.From && h.To > store.Now
        && store.IsFree(h.ResourceId, h.From, h.To, ownBookingId: h.BookingId, ownBusyId: h.BusyId)
        && asked.Count(o => Same(o.ResourceId, h.ResourceId) && o.From < h.To && h.From < o.To) == 1);
    if (!ok)
    {
        return new List<object>();
    }
    store.Holds.RemoveAll(h => asked.Any(a => Same(a.BookingItemId, h.BookingItemId)));
    store.Holds.AddRange(asked);
    return asked.Select(h => new
    {
        h.ResourceId, BlockedFromTime = h.From, BlockedToTime = h.To, IsNew = false, h.BookingItemId, h.BusyId, h.BookingId,
        BookingItemStatusId = S.Settings["ddlMobileDefaultStatus"], IsBlockedResource = true, LastActivityDateTime = h.LastActivity,
        StartWithSetUpUTC = h.From, FinishWithBreakDownUTC = h.To, TimeZoneInfoId = "UTC"
    }).ToList();
});
Post("/api/ResourceAvailability/ResourceAvailabilityByDatetime", (b, ctx) =>
{
    var asked = b.IsArray ? b.Items().ToList() : new List<Body> { b };
    var answers = new List<object>();
    for (int i = 0; i < asked.Count; i++)
    {
        var x = asked[i];
        var addOn = store.AddOn(x.Str("resourceID")).AddOn;
        DateTime from = x.Date("requestStartDateTime") ?? store.Now, to = x.Date("requestFinishWithBreakDownUTC", "requestEndDateTime") ?? from;
        int alsoAsked = asked.Take(i).Where(o => Same(o.Str("resourceID"), x.Str("resourceID"))).Sum(o => o.Int("quantity") ?? 0);
        bool enough = addOn != null && (!addOn.CheckMax || store.InUse(addOn.AddOnId, from, to) + alsoAsked + (x.Int("quantity") ?? 1) <= addOn.MaxQuantity);
        answers.Add(new { Key = x.Str("resourceID"), Value = enough });
    }
    return new { AvailableResourceIds = answers };
});
// Mailbox free/busy comes from this server's own bookings of the resource with that mailbox.
Post("/api/FreeBusy", (b, ctx) =>
{
    DateTime from = b.Date("startDateTime", "StartTime") ?? store.Now, to = b.Date("endDateTime", "EndTime") ?? from.AddDays(1);
    return b["participants"].Keys.Concat(b["MailIdsWithMeetingAttendeeTypes"].Keys).Select(mail =>
    {
        var r = S.Resources.FirstOrDefault(x => Same(x.ExchangeMailId, mail));
        return new
        {
            EmailId = mail,
            ErrorMessage = r == null ? $"No mailbox {mail}." : null,
            FreeBusyInformationList = r == null ? new List<object>() : store.Booked(r.ResourceId).Where(x => x.I.From < to && from < x.I.To)
                .Select(x => (object)new { EndTime = x.I.To, StartDate = x.I.From, UserStatus = "Busy" }).ToList(),
            IsError = r == null
        };
    }).ToList();
});
// With the tenant's digital coupons turned on, the user needs as many coupons as the resources cost.
Post("/api/DigitalCouponManagement/GetDigitalCouponValidationResultForNewBooking", (b, ctx) =>
{
    if (!bool.TryParse(store.Setting("rbnEnableTenantDCFunctionality"), out var on) || !on)
    {
        return new { ErrorCode = 0 };
    }
    var user = store.User(b.Str("RequestedUserId"));
    var cost = b["ApplicableBooking"].Keys.Sum(id => store.Resource(id)?.CouponCost ?? 0);
    return new { ErrorCode = user != null && user.Coupons >= cost ? 0 : 2 };
});

#endregion

#region Bookings: create, my bookings, cancel, services, colleagues

object ItemJson(Booking b, Item i)
{
    var r = store.Resource(i.ResourceId);
    var t = store.Type(r.ResourceTypeId);
    var p = store.Property(r.PropertyId);
    var area = store.Area(r.AreaId);
    return new
    {
        r.ResourceId, ResourceName = r.Name, PropertyName = p?.Name, r.PropertyId, r.AreaId, AreaName = area?.Name, Floor = area?.Name,
        MaxCapacity = r.MaxCapacity.ToString(), r.ImageFileUrl, r.FeatureIcons, r.IsRequireAuth, Setup = (int?)i.Setup, Breakdown = (int?)i.Breakdown,
        r.DisplayOnReaderBoard, t.AllowParticipants, r.ExchangeMailId, b.BookingId, i.BookingItemId, BookingTitle = b.Title,
        RefrenceNumber = b.ReferenceNumber, StartWithSetUpTime = i.From, FinishWithBreakDownTime = i.To, SetupTime = (long)i.Setup,
        BreakdownTime = (long)i.Breakdown, r.ScanCode, Notes = r.Description, PrimaryLocationId = p?.PropertyId, r.ResourceTypeId,
        ResourceTypeName = t.Name,
        Status = S.BookingStatuses.FirstOrDefault(s => Same(s["BookingItemStatusId"]?.ToString(), i.StatusId))?["DisplayName"]?.ToString(),
        Covers = i.Covers, i.MeetingStatus, IsFloorPlanEnabled = r.FloorPlan != null, FloorPlanXCoordinate = r.FloorPlan?[0] ?? 0,
        FloorPlanYCoordinate = r.FloorPlan?[1] ?? 0, BookingNotes = b.Notes, TimeZoneGMT = p?.TimeZone, b.BookingTypeId,
        BookingType = store.BookingType(b.BookingTypeId)?.Name, BookingStatus = i.StatusId, CreatedBy = b.BookerId,
        EnableCheckInCheckOut = r.CheckIn.Enabled, DefaultCheckInTimeStart = r.CheckIn.Before, DefaultCheckInTimeEnd = r.CheckIn.After
    };
}

object BookingJson(Booking b)
{
    var mains = b.Items.Where(i => !i.IsAddOn && !i.Cancelled).ToList();
    var shown = mains.Count > 0 ? mains : b.Items.Where(i => !i.IsAddOn).ToList();
    var addOns = b.Items.Where(i => i.IsAddOn && !i.Cancelled && mains.Any(m => Same(m.BookingItemId, i.ParentId))).ToList();
    return new
    {
        b.BookingId, b.ReferenceNumber, WasBookingProcessed = true, ErrorCode = 0, b.Title, b.Notes, SpecialRequest = (string)null,
        BookingDate = shown.Min(i => i.Start).Date,
        StartTime = shown.Min(i => i.Start),
        EndTime = shown.Max(i => i.Finish),
        BookingStatus = shown.First().StatusId, BookingType = store.BookingType(b.BookingTypeId)?.Name, b.BookingTypeId, CreatedBy = b.BookerId,
        Covers = (long)b.Covers, IsPrivate = false, Cancelled = b.Cancelled,
        Resources = new { ResourceItems = mains.Select(i => ItemJson(b, i)).ToList() },
        AddOns = new
        {
            AddOnItems = addOns.Select(i =>
            {
                var found = store.AddOn(i.ResourceId);
                return new
                {
                    i.BookingItemId, ResourceTypeId = found.Category?.AddOnCategoryId, ParentBookingItemId = i.ParentId,
                    ResourceTypeName = found.Category?.Name, ResourceName = found.AddOn?.Name, ResourceQuantity = i.Quantity, i.Price, i.Notes
                };
            }).ToList()
        },
        Attendees = new
        {
            AttendeeItems = mains.SelectMany(i => i.Attendees.Select(a =>
            {
                var u = a.IsExternal ? null : store.User(a.Id);
                var v = a.IsExternal ? S.Visitors.FirstOrDefault(x => Same(x.VisitorId, a.Id)) : null;
                return new
                {
                    AppUserId = a.Id, AttendeeType = a.IsExternal ? 0L : 1L, EmailAddress = u?.Email ?? v?.Email, a.IsExternal,
                    Name = u?.DisplayName ?? (v == null ? null : $"{v.FirstName} {v.LastName}"),
                    PropertyName = store.Property(store.Resource(i.ResourceId).PropertyId)?.Name, i.ResourceId,
                    ResourceName = store.Resource(i.ResourceId).Name, BookingRole = a.IsHost ? "Host" : "Attendee"
                };
            })).ToList()
        }
    };
}

object Failed(int errorCode, string message) => new { BookingId = (string)null, ReferenceNumber = (string)null, WasBookingProcessed = false, ErrorCode = errorCode, Message = message };

// Booking error codes: 1 request not valid, 2 resource not free, 3 not allowed, 4 add-on stock
// short, 5 more people than the resource holds, 7 booking already over.
(Booking Booking, int Error, string Message) CreateBooking(Body b)
{
    var owner = store.User(b.Str("OwnerId", "BookerId", "CreatedBy"));
    if (owner == null)
    {
        return (null, 1, "Unknown user.");
    }
    if (!store.Can(owner, Store.Book))
    {
        return (null, 3, "The user may not book.");
    }
    var bookingId = Store.IsEmptyId(b.Str("BookingId")) || store.Booking(b.Str("BookingId")) != null ? Store.NewId() : b.Str("BookingId");
    var requested = b.Items("BookingItems").ToList();
    var mains = requested.Where(x => Store.IsEmptyId(x.Str("ParentBookingItemId"))).ToList();
    if (mains.Count == 0)
    {
        return (null, 1, "No resource to book.");
    }
    var booking = new Booking
    {
        BookingId = bookingId, Title = b.Str("Title"), Notes = b.Str("Notes"), OwnerId = owner.AppUserId,
        BookerId = store.User(b.Str("BookerId"))?.AppUserId ?? owner.AppUserId,
        BookingTypeId = store.BookingType(b.Str("BookingType"))?.BookingTypeId ?? store.Setting("Mobile_DefaultBookingType"),
        Covers = b.Int("Covers") ?? 1
    };
    var ids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    var busyIds = requested.Select(x => x.Str("BusyId")).Where(x => !Store.IsEmptyId(x)).ToList();
    foreach (var x in mains)
    {
        var r = store.Resource(x.Str("ResourceId"));
        DateTime? start = x.Date("Start") ?? b.Date("StartTime"), finish = x.Date("Finish") ?? b.Date("EndTime");
        if (r == null || !r.IsActive || store.Type(r.ResourceTypeId).IsAddOn || start == null || finish == null || finish <= start)
        {
            return (null, 1, "The resource or the times are not valid.");
        }
        if (store.Permission(owner.RoleId, r.ResourceId) < 2)
        {
            return (null, 3, $"The user may not book {r.Name}.");
        }
        if (finish <= store.Now)
        {
            return (null, 7, "The time is already over.");
        }
        var item = new Item
        {
            BookingItemId = Store.IsEmptyId(x.Str("BookingItemId")) || ids.ContainsKey(x.Str("BookingItemId")) ? Store.NewId() : x.Str("BookingItemId"),
            ResourceId = r.ResourceId, Start = start.Value, Finish = finish.Value,
            Setup = (int)Math.Max(0, (start.Value - (x.Date("StartWithSetUpTime") ?? start.Value)).TotalMinutes),
            Breakdown = (int)Math.Max(0, ((x.Date("FinishWithBreakDownTime") ?? finish.Value) - finish.Value).TotalMinutes),
            Covers = x.Int("Covers") ?? booking.Covers, Layout = x.Str("Layout"), Notes = x.Str("Notes"), Price = x.Dec("Price") ?? r.Price,
            StatusId = r.IsRequireAuth ? store.Setting("ddlMobileDefaultRequireAuthStatus") : store.Setting("ddlMobileDefaultStatus")
        };
        if (item.Covers > r.MaxCapacity && bool.TryParse(S.BreSettings.GetValueOrDefault("radNotMoreThanCovers"), out var strict) && strict)
        {
            return (null, 5, $"{r.Name} holds at most {r.MaxCapacity} people.");
        }
        if (!store.KeepsTimeFrame(r, item.Start, item.Finish))
        {
            return (null, 3, $"{r.Name} can only be booked within its daily time frame.");
        }
        if (!store.IsFree(r.ResourceId, item.From, item.To, ownBookingId: bookingId, ownBusyId: x.Str("BusyId"))
            || booking.Items.Any(o => Same(o.ResourceId, r.ResourceId) && o.From < item.To && item.From < o.To))
        {
            return (null, 2, $"{r.Name} is not free at that time.");
        }
        foreach (var a in x.Items("BookingItemAttendees"))
        {
            bool external = a.Bool("IsExternal") == true;
            var id = external ? a.Items("AttendeeVisitor").FirstOrDefault().Str("VisitorId") ?? a.Str("ForeignSystemContactId")
                : a.Items("AppUser").FirstOrDefault().Str("AppUserId") ?? a.Str("ForeignSystemContactId");
            if (!string.IsNullOrEmpty(id) && !item.Attendees.Any(o => Same(o.Id, id)))
            {
                item.Attendees.Add(new Attendee(id, external, Same(a.Str("BookingRoleId"), Store.HostRole)));
            }
        }
        if (!item.Attendees.Any(a => a.IsHost))
        {
            item.Attendees.RemoveAll(a => Same(a.Id, owner.AppUserId));
            item.Attendees.Insert(0, new Attendee(owner.AppUserId, false, true));
        }
        ids[x.Str("BookingItemId") ?? item.BookingItemId] = item.BookingItemId;
        booking.Items.Add(item);
    }
    foreach (var x in requested.Except(mains))
    {
        var (error, message) = AddAddOn(booking, x, ids.GetValueOrDefault(x.Str("ParentBookingItemId")), owner);
        if (error != 0)
        {
            return (null, error, message);
        }
    }
    booking.ReferenceNumber = store.NextReference();
    store.SetChargebacks(booking, b.Items("Chargebacks"));
    store.Holds.RemoveAll(h => Same(h.BookingId, bookingId) || busyIds.Any(id => Same(id, h.BusyId)));
    store.Bookings.Add(booking);
    return (booking, 0, null);
}

// Adds one add-on item under a booked resource, if the user may and enough units are left.
(int Error, string Message) AddAddOn(Booking booking, Body x, string parentId, UserInfo user)
{
    var parent = booking.Items.FirstOrDefault(i => !i.IsAddOn && !i.Cancelled && Same(i.BookingItemId, parentId));
    var (category, addOn) = store.AddOn(x.Str("ResourceId"));
    if (parent == null || addOn == null || !store.CategoriesFor(parent.ResourceId).Contains(category))
    {
        return (1, "The add-on or the resource it belongs to is not valid.");
    }
    if (!store.Can(user, Store.BookAddOn) && x.Bool("IsAutomaticAddon") != true)
    {
        return (3, "The user may not book add-ons.");
    }
    var start = x.Date("Start", "StartTimeUTC") ?? parent.Start;
    if (addOn.CutOffPeriod > 0 && store.Now > start.AddHours(-addOn.CutOffPeriod) && !store.Can(user, Store.OverrideCutoff))
    {
        return (3, $"{addOn.Name} must be ordered {addOn.CutOffPeriod} hours ahead.");
    }
    var item = new Item
    {
        BookingItemId = Store.IsEmptyId(x.Str("BookingItemId")) || booking.Items.Any(i => Same(i.BookingItemId, x.Str("BookingItemId"))) ? Store.NewId() : x.Str("BookingItemId"),
        ParentId = parent.BookingItemId, ResourceId = addOn.AddOnId, IsAddOn = true, Quantity = Math.Max(1, x.Int("ResourceQuantity") ?? 1),
        Price = x.Dec("Price") ?? addOn.Price, Notes = x.Str("Notes"), Start = start, Finish = x.Date("Finish", "FinishTimeUTC") ?? parent.Finish,
        StatusId = parent.StatusId
    };
    item.Setup = (int)Math.Max(0, (item.Start - (x.Date("StartWithSetUpTime", "StartWithSetUpTimeUTC") ?? item.Start)).TotalMinutes);
    item.Breakdown = (int)Math.Max(0, ((x.Date("FinishWithBreakDownTime", "FinishWithBreakDownTimeUTC") ?? item.Finish) - item.Finish).TotalMinutes);
    int alsoHere = booking.Items.Where(i => i.IsAddOn && !i.Cancelled && Same(i.ResourceId, addOn.AddOnId) && i.From < item.To && item.From < i.To).Sum(i => i.Quantity);
    if (addOn.CheckMax && store.InUse(addOn.AddOnId, item.From, item.To) + (store.Bookings.Contains(booking) ? 0 : alsoHere) + item.Quantity > addOn.MaxQuantity)
    {
        return (4, $"Not enough {addOn.Name} left at that time.");
    }
    booking.Items.Add(item);
    return (0, null);
}

Post("/api/booking", (b, ctx) =>
{
    var (booking, error, message) = CreateBooking(b);
    return booking == null ? Failed(error, message) : BookingJson(booking);
});
Post("/api/booking/cancelbooking", (b, ctx) =>
{
    var booking = store.Booking(b.Str("BookingId"));
    var user = store.User(b.Str("APPUSERID", "UserId"));
    if (booking == null)
    {
        return Failed(1, "No such booking to cancel.");
    }
    if (booking.Cancelled)
    {
        return Failed(6, "The booking is already cancelled.");
    }
    if (!store.MayChange(booking, user))
    {
        return Failed(3, "The user may not cancel this booking.");
    }
    if (booking.Items.Where(i => !i.Cancelled && !i.IsAddOn).All(i => i.Finish <= store.Now))
    {
        return Failed(7, "The booking is already over.");
    }
    booking.Cancelled = true;
    booking.Items.ForEach(i => i.Cancelled = true);
    return BookingJson(booking);
});
Post("/api/Booking/CancelSingleResource", (b, ctx) =>
{
    var booking = store.Booking(b.Str("BookingId"));
    var item = booking?.Items.FirstOrDefault(i => !i.IsAddOn && !i.Cancelled && Same(i.BookingItemId, b.Str("BOOKINGITEMID")));
    if (booking == null || booking.Cancelled || item == null)
    {
        return Failed(1, "No such booked resource to cancel.");
    }
    if (!store.MayChange(booking, store.User(b.Str("APPUSERID", "UserId"))))
    {
        return Failed(3, "The user may not cancel this booking.");
    }
    if (item.Finish <= store.Now)
    {
        return Failed(7, "The booking is already over.");
    }
    booking.Items.Where(i => i == item || Same(i.ParentId, item.BookingItemId)).ToList().ForEach(i => i.Cancelled = true);
    booking.Cancelled = booking.Items.All(i => i.Cancelled || i.IsAddOn);
    return BookingJson(booking);
});
Post("/api/Booking/MyBooking", (b, ctx) =>
{
    var bookingId = b.Str("bookingId");
    if (bookingId != null)
    {
        var one = store.Booking(bookingId);
        return new { Bookings = one == null ? new List<object>() : new List<object> { BookingJson(one) }, Total = one == null ? 0 : 1 };
    }
    var userId = b.Str("UserId", "AppUserId");
    DateTime from = b.Date("StartDateTime") ?? DateTime.MinValue, to = b.Date("EndDateTime") ?? DateTime.MaxValue;
    var mine = store.Bookings.Where(x => !x.Cancelled && x.Items.Any(i => !i.IsAddOn && !i.Cancelled && store.Takes(x, i, userId) && i.Finish > from && i.Start < to))
        .OrderBy(x => x.Items.Where(i => !i.Cancelled).Min(i => i.Start)).ToList();
    return new { Bookings = mine.Select(BookingJson).ToList(), Total = (long)mine.Count };
});
// Service items come in three shapes: a changed quantity, a cancelled item, or a new add-on.
Post("/api/Booking/UpdateServiceItem", (b, ctx) =>
{
    var booking = store.Booking(b.Str("BookingId"));
    var user = store.User(b.Str("UserId"));
    if (booking == null || booking.Cancelled)
    {
        return Failed(1, "No such booking.");
    }
    if (!store.MayChange(booking, user))
    {
        return Failed(3, "The user may not change this booking.");
    }
    var items = b.Items("ServiceItems").ToList();
    var changes = items.Where(x => !x.Has("ResourceId", "ParentBookingItemId"))
        .Select(x => (Item: booking.Items.FirstOrDefault(i => i.IsAddOn && !i.Cancelled && Same(i.BookingItemId, x.Str("BookingItemId"))), Body: x)).ToList();
    if (changes.Any(c => c.Item == null))
    {
        return Failed(1, "No such service item.");
    }
    var saved = changes.Select(c => (c.Item, c.Item.Cancelled, c.Item.Quantity)).ToList();
    var count = booking.Items.Count;
    object Undo(int error, string message)
    {
        saved.ForEach(x => (x.Item.Cancelled, x.Item.Quantity) = (x.Cancelled, x.Quantity));
        booking.Items.RemoveRange(count, booking.Items.Count - count);
        return Failed(error, message);
    }
    foreach (var (item, x) in changes)
    {
        item.Cancelled = x.Bool("IsCancelled") == true;
        item.Quantity = Math.Max(1, x.Int("ResourceQuantity") ?? item.Quantity);
    }
    foreach (var item in changes.Select(c => c.Item).Where(i => !i.Cancelled))
    {
        var addOn = store.AddOn(item.ResourceId).AddOn;
        if (addOn.CheckMax && store.InUse(addOn.AddOnId, item.From, item.To) > addOn.MaxQuantity)
        {
            return Undo(4, $"Not enough {addOn.Name} left at that time.");
        }
    }
    foreach (var x in items.Where(x => x.Has("ResourceId", "ParentBookingItemId")))
    {
        var (error, message) = AddAddOn(booking, x, x.Str("ParentBookingItemId"), user);
        if (error != 0)
        {
            return Undo(error, message);
        }
    }
    booking.Title = b.Str("Title") ?? booking.Title;
    booking.Notes = b.Str("Notes") ?? booking.Notes;
    if (b.Has("Chargebacks"))
    {
        store.SetChargebacks(booking, b.Items("Chargebacks"));
    }
    return BookingJson(booking);
});
Post("/api/Booking/ColleagueBookingItemSearch", (b, ctx) =>
{
    DateTime from = b.Date("StartDate") ?? store.Now, to = b.Date("EndDate") ?? from.AddHours(1);
    var userId = b.Str("UserId");
    return store.Live.Where(x => !x.I.IsAddOn && store.Takes(x.B, x.I, userId) && x.I.Start < to && from < x.I.Finish)
        .Select(x => store.Resource(x.I.ResourceId))
        .Where(r => b.Str("PropertyId") == null || Same(r.PropertyId, b.Str("PropertyId")))
        .Select(r => store.Area(r.AreaId)).Where(a => a != null).Distinct()
        .Select(a => new { a.AreaId, AreaName = a.Name }).ToList();
});

#endregion

#region Scanning: scan code, check-in/out, book now, extend

object Lite(ResourceInfo r) => new
{
    r.ResourceId, ResourceName = r.Name, Floor = store.Area(r.AreaId)?.Name, r.PropertyId, PropertyName = store.Property(r.PropertyId)?.Name,
    r.MinCapacity, r.MaxCapacity, ResourceDescription = r.Description, Setup = r.Setup.ToString(), Breakdown = r.Breakdown.ToString(),
    AllowCurDayBkngsOnly = false, r.ImageFileUrl, r.IsRequireAuth, r.DisplayOnReaderBoard, r.AreaId, r.FeatureIcons, r.ResourceTypeId,
    r.ExchangeMailId, ExchangeConfigurationName = r.ExchangeMailId == null ? null : "Exchange"
};

// Response types: 1 unknown code, 2 booking to check in, 3 someone else's booking, 4 free to book
// now, 5 checked in (check out or extend), 6 check-in not allowed, 7 check-out not allowed,
// 8 the role may not book it, 9 resource not active.
Post("/api/Booking/ScanResourceForCheckInCheckout", (b, ctx) =>
{
    var code = b.Str("ScanCode");
    var r = S.Resources.FirstOrDefault(x => Same(x.ScanCode, code?.Trim()));
    var user = store.User(b.Str("AppUserId"));
    var now = store.Now;
    object Answer(int type, string message, Booking booking = null, Item item = null, DateTime? freeFrom = null)
    {
        var until = r == null ? now : store.FreeUntil(r, freeFrom ?? now, item?.BookingItemId);
        return new
        {
            booking?.BookingId, item?.BookingItemId, booking?.ReferenceNumber, ScanCode = code, StartTime = item?.Start, FinishTime = item?.Finish,
            CheckInTime = item?.CheckInTime, Message = message, CreatedBy = booking?.BookerId, BookingResponseType = type,
            ResourceLite = r == null ? null : Lite(r), ResourceAvailableForNextMinutes = (int)Math.Max(0, (until - (freeFrom ?? now)).TotalMinutes),
            AvailableUptoDateTime = until
        };
    }
    if (r == null)
    {
        return Answer(1, "No resource has this scan code.");
    }
    if (!r.IsActive)
    {
        return Answer(9, "The resource is not active.");
    }
    if (user == null || store.Permission(user.RoleId, r.ResourceId) < 2)
    {
        return Answer(8, "The user's role may not book this resource.");
    }
    var current = store.Booked(r.ResourceId).Where(x => x.I.MeetingStatus != 3 && x.I.Start.AddMinutes(-r.CheckIn.Before) <= now && now < x.I.Finish)
        .OrderBy(x => x.I.Start).FirstOrDefault();
    if (current.B == null)
    {
        return Answer(4, "No booking now; the resource is free.");
    }
    if (!store.Takes(current.B, current.I, user.AppUserId))
    {
        return Answer(3, "The resource is booked by someone else.", current.B, current.I);
    }
    if (current.I.MeetingStatus == 2)
    {
        return Answer(r.CheckIn.Enabled ? 5 : 7, "Checked in.", current.B, current.I, current.I.Finish);
    }
    bool late = r.CheckIn.After > 0 && now >= current.I.Start.AddMinutes(r.CheckIn.After);
    return Answer(r.CheckIn.Enabled && !late ? 2 : 6, late ? "The check-in time is over." : "Booking found.", current.B, current.I);
});

// Check-in/out error codes follow the app's CheckInCheckOutResponseTypeEnum (0 is success).
(Booking B, Item I, int Error, string Message) FindForCheck(Body b)
{
    var found = store.Live.FirstOrDefault(x => !x.I.IsAddOn && Same(x.I.BookingItemId, b.Str("BookingItemId")));
    var addOn = store.Live.Any(x => x.I.IsAddOn && Same(x.I.BookingItemId, b.Str("BookingItemId")));
    var user = store.User(b.Str("AppUserId"));
    return found.B == null ? (null, null, addOn ? 5 : 2, addOn ? "This is an add-on." : "No such booking.")
        : user == null ? (null, null, 3, "Unknown user.")
        : !store.Takes(found.B, found.I, user.AppUserId) ? (null, null, 1, "The booking belongs to someone else.")
        : !store.Resource(found.I.ResourceId).CheckIn.Enabled ? (null, null, 1, "Check-in is not used for this resource.")
        : (found.B, found.I, 0, null);
}

Post("/api/Booking/CheckIn", (b, ctx) =>
{
    var (booking, item, error, message) = FindForCheck(b);
    if (error != 0)
    {
        return new { Message = message, ErrorCode = error };
    }
    var window = store.Resource(item.ResourceId).CheckIn;
    var now = store.Now;
    (error, message) = item.MeetingStatus == 2 ? (9, "Already checked in.") : item.MeetingStatus == 3 ? (10, "Already checked out.")
        : now < item.Start.AddMinutes(-window.Before) ? (6, $"Check-in opens {window.Before} minutes before the start.")
        : now >= item.Finish || (window.After > 0 && now >= item.Start.AddMinutes(window.After)) ? (11, "The check-in time is over.") : (0, (string)null);
    if (error == 0)
    {
        item.MeetingStatus = 2;
        item.CheckInTime = now;
    }
    return new { Message = message, ErrorCode = error };
});
// Checking out ends the booking now, which frees the rest of the time.
Post("/api/Booking/CheckOut", (b, ctx) =>
{
    var (booking, item, error, message) = FindForCheck(b);
    if (error == 0)
    {
        (error, message) = item.MeetingStatus == 0 ? (8, "Not checked in yet.") : item.MeetingStatus == 3 ? (10, "Already checked out.") : (0, (string)null);
    }
    if (error == 0)
    {
        item.MeetingStatus = 3;
        var now = store.Now;
        item.Finish = now < item.Start ? item.Start : now < item.Finish ? now : item.Finish;
        item.Breakdown = 0;
    }
    return new { Message = message, ErrorCode = error };
});
Post("/api/Booking/CreateBooking", (b, ctx) =>
{
    var user = store.UserByName(b.Str("Attendee")) ?? store.User(b.Str("AppUserId"));
    var request = new JsonObject
    {
        ["BookingId"] = Store.NewId(), ["Title"] = b.Str("Subject"), ["Notes"] = b.Str("Description"), ["OwnerId"] = user?.AppUserId, ["Covers"] = 1,
        ["BookingItems"] = new JsonArray(new JsonObject
        {
            ["ResourceId"] = b.Str("ResourceId"), ["Start"] = b.Str("StartTime"), ["Finish"] = b.Str("EndTime"), ["Covers"] = 1
        })
    };
    var (booking, error, message) = CreateBooking(new Body(System.Text.Json.JsonDocument.Parse(request.ToJsonString()).RootElement));
    return new { booking?.BookingId, booking?.ReferenceNumber, WasBookingProcessed = booking != null, ErrorCode = error, Message = message };
});
Post("/api/Booking/ExtendBooking", (b, ctx) =>
{
    var booking = store.Booking(b.Str("BookingId"));
    var item = booking?.Items.FirstOrDefault(i => !i.IsAddOn && !i.Cancelled && Same(i.ResourceId, b.Str("ResourceId")) && i.MeetingStatus != 3 && i.Finish > store.Now);
    var end = b.Date("EndTime");
    bool ok = item != null && !booking.Cancelled && end > item.Finish && store.Takes(booking, item, b.Str("AppUserId"))
        && store.IsFree(item.ResourceId, item.From, end.Value.AddMinutes(item.Breakdown), ownItemId: item.BookingItemId);
    if (ok)
    {
        item.Finish = end.Value;
    }
    return new { booking?.BookingId, booking?.ReferenceNumber, WasBookingProcessed = ok };
});

#endregion

#region Chargebacks: client/matter and code lookups

Get("/api/Chargeback/GetClientMatterConfiguration", ctx => S.ClientMatterConfiguration);
Get("/api/Chargeback/GetCodeLookupConfiguration", ctx => S.CodeLookupConfiguration);
Post("/api/Chargeback/GetClientMatterMasterRecords", (b, ctx) => S.ClientMatters.Where(c => Like(c.ClientNo, b.Str("ClientNoLike", "ClientNo"))
    && Like(c.ClientName, b.Str("ClientNameLike", "ClientName")) && Like(c.MatterNo, b.Str("MatterNoLike", "MatterNo"))
    && Like(c.MatterName, b.Str("MatterNameLike", "MatterName")) && Like(c.SpareField, b.Str("SpareFieldLike", "SpareField"))).ToList());
Post("/api/Chargeback/GetCodeLookupMasterRecords", (b, ctx) => S.CodeLookups.Where(c => Like(c.Field1, b.Str("Field1Like", "Field1"))
    && Like(c.Field2, b.Str("Field2Like", "Field2")) && Like(c.Field3, b.Str("Field3Like", "Field3")) && Like(c.Field4, b.Str("Field4Like", "Field4"))).ToList());
// A lookup applies when its feature is on and the booking type, or a charged add-on type, uses it.
Post("/api/Chargeback/CheckIfChargebackLookupsConfiguredForBookingType", (b, ctx) =>
{
    var type = store.BookingType(b.Str("BookingTypeId"));
    var addOnTypes = (b.Strs("LstResourceTypeIds") ?? new List<string>()).Select(store.Type).Where(t => t != null).ToList();
    bool charged = (b.Dec("TotalCost") ?? 0) > 0;
    bool clientMatterOn = S.ClientMatterConfiguration["FeatureEnabled"]?.GetValue<bool>() == true;
    bool codeLookupOn = S.CodeLookupConfiguration["FeatureEnabled"]?.GetValue<bool>() == true;
    return new
    {
        IsAnyBookingTypeConfiguredForClientMatter = clientMatterOn && S.BookingTypes.Any(t => t.ClientMatter),
        IsAnyBookingTypeConfiguredForCodeLookup = codeLookupOn && S.BookingTypes.Any(t => t.CodeLookup),
        IsBookingTypeConfiguredForClientMatter = clientMatterOn && (type?.ClientMatter == true || charged && addOnTypes.Any(t => t.IsClientMatterEnabled)),
        IsBookingTypeConfiguredForCodeLookup = codeLookupOn && (type?.CodeLookup == true || charged && addOnTypes.Any(t => t.IsCodeLookupEnabled))
    };
});
Get("/api/Chargeback/GetChargebacksForBooking/{id}", ctx => store.Booking(Route(ctx, "id"))?.Chargebacks ?? new List<JsonObject>());

#endregion

#region Favourites and visitors

object FavouriteJson(Favourite f) => new
{
    f.UserFavouritesId, ForeignSystemContactId = f.UserId, f.PropertyId, ResourceTypeId = (string)null, f.Version, f.ResourceIds, f.FavouriteType,
    DepartmentId = (string)null, AreaId = (string)null, IsNew = false, NeighbourhoodId = (int?)null
};

Post("/api/UserFavourites", (b, ctx) => store.Favourites.Where(f => Same(f.UserId, b.Str("ForeignSystemContactId"))
    && (b.Str("SelectedProperty", "PropertyId") == null || Same(f.PropertyId, b.Str("SelectedProperty", "PropertyId")))).Select(FavouriteJson).ToList());
// Only resources that exist and whose type allows favourites are kept, in the order given.
Post("/api/UserFavourites/SaveUserFavourites", (b, ctx) => b.Items().Where(x => store.User(x.Str("ForeignSystemContactId")) != null).Select(x =>
{
    var f = store.Favourites.FirstOrDefault(o => Same(o.UserFavouritesId, x.Str("UserFavouritesId")))
        ?? store.Favourites.FirstOrDefault(o => Same(o.UserId, x.Str("ForeignSystemContactId")) && Same(o.PropertyId, x.Str("PropertyId")));
    if (f == null)
    {
        store.Favourites.Add(f = new Favourite { UserFavouritesId = Store.NewId(), UserId = x.Str("ForeignSystemContactId"), PropertyId = x.Str("PropertyId"), Version = 0 });
    }
    f.FavouriteType = x.Int("FavouriteType") ?? f.FavouriteType;
    f.ResourceIds = string.Join(",", (x.Str("ResourceIds") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
        .Where(id => store.Resource(id) is { } r && store.Type(r.ResourceTypeId).AllowFavourites).Distinct(StringComparer.OrdinalIgnoreCase));
    f.Version++;
    return FavouriteJson(f);
}).ToList());
// A visitor needs a first and a last name; one with a known e-mail address is the same visitor.
Post("/api/Visitor/SaveVisitor", (b, ctx) =>
{
    string first = b.Str("FirstName")?.Trim(), last = b.Str("LastName")?.Trim(), email = b.Str("Email")?.Trim();
    if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(last) || !string.IsNullOrEmpty(email) && !email.Contains('@'))
    {
        return null;
    }
    var v = string.IsNullOrEmpty(email) ? null : S.Visitors.FirstOrDefault(x => Same(x.Email, email));
    if (v == null)
    {
        S.Visitors.Add(v = new VisitorInfo { VisitorId = Store.NewId(), FirstName = first, LastName = last, CompanyName = b.Str("CompanyName"), Email = email, AddedBy = b.Str("LoggedInUserId") });
    }
    return new { v.VisitorId, v.FirstName, v.LastName, v.CompanyName, v.Email };
});
Post("/api/Visitor/GetVisitorNameList", (b, ctx) =>
{
    var phrase = b.Str("searchPhrase") ?? "";
    return new
    {
        dicVisitor = S.Visitors.Where(v => $"{v.FirstName} {v.LastName} {v.CompanyName} {v.Email}".Contains(phrase, StringComparison.OrdinalIgnoreCase))
            .ToDictionary(v => v.VisitorId, v => $"{v.LastName} {v.FirstName}" + (string.IsNullOrEmpty(v.CompanyName) ? "" : $" - ({v.CompanyName})") + (string.IsNullOrEmpty(v.Email) ? "" : $" - {v.Email}"))
    };
});

#endregion

#region Weekly status (EmployeeBooking)

Dictionary<DayOfWeek, int> Week(string userId, DateTime start) =>
    Enumerable.Range(0, 7).Select(i => start.Date.AddDays(i)).ToDictionary(d => d.DayOfWeek, d => store.DayStatus.GetValueOrDefault((userId.ToLowerInvariant(), d)));

Post("/api/EmployeeBooking/UserAvailability", (b, ctx) =>
{
    var user = store.User(b.Str("AppUserId"));
    var start = b.Date("StartDate") ?? store.Now.Date;
    if (user == null)
    {
        return null;
    }
    var w = Week(user.AppUserId, start);
    var team = S.Teams.FirstOrDefault(t => Same(t.ManagerAppUserId, user.AppUserId) || t.Members.Concat(t.Delegates).Any(m => Same(m, user.AppUserId)));
    return new
    {
        user.AppUserId, AppUserDisplayName = user.DisplayName, AppUserProfileImageFileName = user.ProfileImageFileName, Monday = w[DayOfWeek.Monday],
        Tuesday = w[DayOfWeek.Tuesday], Wednesday = w[DayOfWeek.Wednesday], Thursday = w[DayOfWeek.Thursday], Friday = w[DayOfWeek.Friday],
        Saturday = w[DayOfWeek.Saturday], Sunday = w[DayOfWeek.Sunday],
        Team = new
        {
            TeamId = team?.TeamId ?? 0, TeamName = team?.Name, team?.ManagerAppUserId, TeamColorCode = team?.ColorCode,
            TeamDelegateManager = (team?.Delegates ?? new List<string>()).Select(store.User).Where(u => u != null).Select(u => new
            {
                team.TeamId, DelegateManagerAppUserId = u.AppUserId, DelegateManagerDisplayName = u.DisplayName, DelegateManagerJobTitle = u.JobTitle,
                DelegateManagerProfileImageFileName = u.ProfileImageFileName
            }).ToList(),
            TeamMember = (team?.Members ?? new List<string>()).Select(store.User).Where(u => u != null).Select(u =>
            {
                var m = Week(u.AppUserId, start);
                return new
                {
                    team.TeamId, TeamMemberAppUserId = u.AppUserId, TeamMemberFirstName = u.FirstName, TeamMemberLastName = u.LastName,
                    TeamMemberDisplayName = u.DisplayName, TeamMemberJobTitle = u.JobTitle, TeamMemberProfileImageFileName = u.ProfileImageFileName,
                    TeamMemberEmailAddress = u.Email, TeamMemberPropertyId = u.PrimaryPropertyId,
                    TeamMemberPropertyName = store.Property(u.PrimaryPropertyId)?.Name, Monday = m[DayOfWeek.Monday], Tuesday = m[DayOfWeek.Tuesday],
                    Wednesday = m[DayOfWeek.Wednesday], Thursday = m[DayOfWeek.Thursday], Friday = m[DayOfWeek.Friday],
                    Saturday = m[DayOfWeek.Saturday], Sunday = m[DayOfWeek.Sunday]
                };
            }).ToList()
        }
    };
});
Post("/api/EmployeeBooking/SaveDailyAvailabilityStatus", (b, ctx) =>
{
    var user = store.User(b.Str("AppUserId"));
    var from = b.Date("StatusDate")?.Date;
    var to = b.Date("StatusRangeEndDate")?.Date ?? from;
    var status = b.Int("StatusId") ?? -1;
    bool ok = user != null && from != null && to >= from && (to - from).Value.TotalDays <= 366
        && S.WeeklyStatuses.Any(s => s["StatusId"]?.GetValue<int>() == status);
    for (var d = from; ok && d <= to; d = d.Value.AddDays(1))
    {
        store.DayStatus[(user.AppUserId.ToLowerInvariant(), d.Value)] = status;
    }
    return new { Result = ok };
});

#endregion

#region Web pages the settings point at: floor plan and single sign-on

// The floor plan lists the user's property by area for a time (default the next hour, at the
// property); a free space posts the FloorPlanToMobile JSON to the app through invokeCSharpAction.
app.MapGet("/FloorPlan", (HttpContext ctx) =>
{
    lock (store)
    {
        var q = ctx.Request.Query;
        var user = store.User(q["AppUserId"]);
        if (user == null)
        {
            return Results.Content("<html><body>Unknown user.</body></html>", "text/html");
        }
        var property = store.Property(user.PrimaryPropertyId);
        var localNow = store.ToLocal(store.Now, property.PropertyId);
        var day = DateTime.TryParse(q["BookedDate"], out var d) ? d.Date : localNow.Date;
        var startLocal = TimeSpan.TryParse(q["from"], out var f) ? day + f : day == localNow.Date ? localNow.Date.AddHours(localNow.Hour + 1) : day.AddHours(9);
        var endLocal = TimeSpan.TryParse(q["to"], out var t) && day + t > startLocal ? day + t : startLocal.AddHours(1);
        DateTime from = store.ToUtc(startLocal, property.PropertyId), to = store.ToUtc(endLocal, property.PropertyId);
        var html = new System.Text.StringBuilder($"<html><head><meta name='viewport' content='width=device-width'><title>Floor plan</title></head><body><h3>{Html(property.Name)}: {startLocal:yyyy-MM-dd HH:mm}–{endLocal:HH:mm}</h3>");
        foreach (var area in S.Areas.Where(a => Same(a.PropertyId, property.PropertyId)))
        {
            html.Append($"<h4>{Html(area.Name)}</h4><ul>");
            foreach (var r in S.Resources.Where(r => r.IsActive && Same(r.AreaId, area.AreaId) && !store.Type(r.ResourceTypeId).IsAddOn && store.Permission(user.RoleId, r.ResourceId) > 0))
            {
                var type = store.Type(r.ResourceTypeId);
                var taken = store.Booked(r.ResourceId).FirstOrDefault(x => x.I.From < to && from < x.I.To);
                var mark = Same(r.ResourceId, q["ResourceId"]) ? " (your booking)" : "";
                html.Append($"<li>{Html(r.Name)} – {Html(type.Name)}, {r.MaxCapacity} seat(s){mark}: ");
                var why = taken.B != null ? $"booked by {store.User(taken.B.OwnerId)?.DisplayName}"
                    : !store.IsFree(r.ResourceId, from.AddMinutes(-r.Setup), to.AddMinutes(r.Breakdown)) ? "held"
                    : store.Permission(user.RoleId, r.ResourceId) < 2 ? "not bookable by you" : !store.KeepsTimeFrame(r, from, to) ? "not bookable at this time" : null;
                if (why != null)
                {
                    html.Append(Html(why)).Append("</li>");
                    continue;
                }
                var choice = System.Text.Json.JsonSerializer.Serialize(new
                {
                    Title = "", property.PropertyId, r.ResourceId, StartDatetime = from, EndDatetime = to, Covers = Math.Max(1, r.MinCapacity),
                    r.AreaId, LayoutId = r.Layouts.FirstOrDefault(), BookingItemStatusId = store.Setting("ddlMobileDefaultStatus"),
                    PrimaryLocationId = property.PropertyId, BookingStatus = store.Setting("ddlMobileDefaultStatus"),
                    BookingType = store.Setting("Mobile_DefaultBookingType"), UITypeId = "48075600-d350-4587-8652-a4b13e30b4d8", r.ResourceTypeId,
                    FPAttendees = new[] { new { FirstName = user.DisplayName, Id = user.AppUserId, UserType = "AppUser", IsVisible = true } },
                    AreaName = area.Name, PropertyName = property.Name, IsDesk = type.SpaceType == Store.DeskSpace,
                    LayoutSearchId = r.Layouts.FirstOrDefault(), type.AllowParticipants, Service = store.CategoriesFor(r.ResourceId).Any(),
                    IsHideExternalVisitor = type.HideExternalVisitor
                }, Json.Options);
                html.Append($"<button data-fp=\"{Html(choice)}\" onclick=\"invokeCSharpAction(this.dataset.fp)\">Book</button></li>");
            }
            html.Append("</ul>");
        }
        return Results.Content(html.Append("</body></html>").ToString(), "text/html");
    }
});
// Single sign-on: a plain sign-in form; on success it sends the browser to SAML20Authentication
// with the user's id, which the app's web view reads.
string SignInForm(string message) => "<html><head><meta name='viewport' content='width=device-width'><title>Sign in</title></head><body>"
    + $"<form method='post' action='/saml/login'><p>{Html(message)}</p><input name='username' placeholder='User name'><input name='password' type='password' placeholder='Password'>"
    + "<button type='submit'>Sign in</button></form></body></html>";
app.MapGet("/saml/login", () => Results.Content(SignInForm("Sign in to continue."), "text/html"));
app.MapPost("/saml/login", async (HttpContext ctx) =>
{
    var form = await ctx.Request.ReadFormAsync();
    lock (store)
    {
        var user = store.UserByName(form["username"]);
        return user != null && user.IsActive && user.Password != null && user.Password == form["password"]
            ? Results.Redirect($"{ServerUrl(ctx)}/SAML20Authentication?AppUserId={user.AppUserId}")
            : Results.Content(SignInForm("The user name or password is incorrect."), "text/html");
    }
});
app.MapGet("/SAML20Authentication", (HttpContext ctx) => Results.Content($"<html><body>Signed in ({Html(ctx.Request.Query["AppUserId"])}).</body></html>", "text/html"));

#endregion

Console.WriteLine($"Booking server stand-in for {S.Company.Name} (company key {S.Company.Key}) listening on {string.Join(", ", loopback)}");
app.Run();
return 0;
