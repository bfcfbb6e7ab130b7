// Stands in for the booking web API server: the data it is seeded with (seed.json), the state the
// app's calls change, and the booking rules (availability, holds, check-in window, stock).
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BookingServer
{
    public class Seed
    {
        public CompanyInfo Company { get; set; }
        public List<PropertyInfo> Properties { get; set; }
        public List<AreaInfo> Areas { get; set; }
        public List<NeighbourhoodInfo> Neighbourhoods { get; set; }
        public List<ResourceTypeInfo> ResourceTypes { get; set; }
        public List<ResourceInfo> Resources { get; set; }
        public List<AddOnCategoryInfo> AddOnCategories { get; set; }
        public List<AutoAddOnInfo> AutomaticAddOns { get; set; }
        public List<RoleInfo> Roles { get; set; }
        public List<UserInfo> Users { get; set; }
        public List<TeamInfo> Teams { get; set; }
        public List<VisitorInfo> Visitors { get; set; }
        public List<BookingTypeInfo> BookingTypes { get; set; }
        public List<JsonObject> BookingStatuses { get; set; }
        public List<JsonObject> WeeklyStatuses { get; set; }
        public List<JsonObject> Languages { get; set; }
        public List<LookupList> LookupLists { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        public Dictionary<string, Dictionary<string, string>> SpaceTypeSettings { get; set; }
        public Dictionary<string, Dictionary<string, string>> PropertySettings { get; set; }
        public Dictionary<string, string> BreSettings { get; set; }
        public List<HolidayInfo> Holidays { get; set; }
        public JsonObject ClientMatterConfiguration { get; set; }
        public JsonObject CodeLookupConfiguration { get; set; }
        public List<ClientMatterInfo> ClientMatters { get; set; }
        public List<CodeLookupInfo> CodeLookups { get; set; }
        public Dictionary<string, string> Images { get; set; }
    }

    public class CompanyInfo
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string WebAppVersion { get; set; }
        public string MinimumAppVersion { get; set; }
        public List<string> AppNames { get; set; }
        public bool AllowApiConfiguration { get; set; }
        public int HoldMinutes { get; set; }
    }

    public class PropertyInfo
    {
        public string PropertyId { get; set; }
        public string Name { get; set; }
        public string TimeZone { get; set; }
        public bool TwelveHourClock { get; set; }
        public string RegionId { get; set; }
        public string RegionName { get; set; }
    }

    public class AreaInfo
    {
        public string AreaId { get; set; }
        public string PropertyId { get; set; }
        public string Name { get; set; }
    }

    public class NeighbourhoodInfo
    {
        public int NeighbourhoodId { get; set; }
        public string DisplayName { get; set; }
        public string AreaId { get; set; }
        public string PropertyId { get; set; }
        public bool IsActive { get; set; }
    }

    public class ResourceTypeInfo
    {
        public string ResourceTypeId { get; set; }
        public string Name { get; set; }
        public string SpaceType { get; set; }
        public bool IsAddOn { get; set; }
        public bool AllowParticipants { get; set; }
        public bool HideExternalVisitor { get; set; }
        public bool AllowFavourites { get; set; }
        public bool IsClientMatterEnabled { get; set; }
        public bool IsCodeLookupEnabled { get; set; }
        public int FutureBookingDays { get; set; }
        /// <summary>Local "HH:mm" window bookings must keep to; null when the type has none.</summary>
        public string[] TimeFrame { get; set; }
        public List<LayoutInfo> Layouts { get; set; } = new();
        public List<AttributeInfo> Attributes { get; set; } = new();
    }

    public class LayoutInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string BookingLayoutId { get; set; }
    }

    public class AttributeInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string TypeId { get; set; }
        public int Order { get; set; }
        public List<LookupItem> Items { get; set; }
    }

    public class ResourceInfo
    {
        public string ResourceId { get; set; }
        public string Name { get; set; }
        public string ResourceTypeId { get; set; }
        public string PropertyId { get; set; }
        public string AreaId { get; set; }
        public int? NeighbourhoodId { get; set; }
        public int MinCapacity { get; set; }
        public int MaxCapacity { get; set; }
        public string ScanCode { get; set; }
        public string Description { get; set; }
        public string ImageFileUrl { get; set; }
        public int Setup { get; set; }
        public int Breakdown { get; set; }
        public decimal Price { get; set; }
        public int CouponCost { get; set; }
        public bool IsActive { get; set; } = true;
        public bool IsRequireAuth { get; set; }
        public bool DisplayOnReaderBoard { get; set; }
        public string ExchangeMailId { get; set; }
        public CheckInInfo CheckIn { get; set; } = new();
        public double[] FloorPlan { get; set; }
        public List<string> Layouts { get; set; } = new();
        public Dictionary<string, string> Attributes { get; set; } = new();
        public List<JsonObject> FeatureIcons { get; set; } = new();
    }

    public class CheckInInfo
    {
        public bool Enabled { get; set; }
        /// <summary>Minutes before the start when check-in opens.</summary>
        public int Before { get; set; }
        /// <summary>Minutes after the start when check-in closes (0: until the end).</summary>
        public int After { get; set; }
    }

    public class AddOnCategoryInfo
    {
        /// <summary>The add-on resource type the category stands for.</summary>
        public string AddOnCategoryId { get; set; }
        public string Name { get; set; }
        public List<string> Resources { get; set; }
        public List<SubCategoryInfo> SubCategories { get; set; }
    }

    public class SubCategoryInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<AddOnInfo> AddOns { get; set; }
    }

    public class AddOnInfo
    {
        public string AddOnId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public bool QuantityByUnit { get; set; }
        public bool CheckMax { get; set; }
        public int MaxQuantity { get; set; }
        public int CutOffPeriod { get; set; }
        public int Setup { get; set; }
        public int Breakdown { get; set; }
        public string Notes { get; set; }
    }

    public class AutoAddOnInfo
    {
        public int AutomaticAddonId { get; set; }
        public string AddOnId { get; set; }
        public decimal Cost { get; set; }
        public List<string> Resources { get; set; }
    }

    public class RoleInfo
    {
        public string RoleId { get; set; }
        public string Name { get; set; }
        public List<string> Functionalities { get; set; }
        public List<ResourceGroupInfo> ResourceGroups { get; set; }
    }

    public class ResourceGroupInfo
    {
        public string ResourceGroupId { get; set; }
        /// <summary>1 lets the role see the resources, 2 also lets it book them.</summary>
        public int Permission { get; set; }
        /// <summary>Resource ids; "*" for every resource.</summary>
        public List<string> Resources { get; set; }
    }

    public class UserInfo
    {
        public string AppUserId { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string JobTitle { get; set; }
        public string RoleId { get; set; }
        public string PrimaryPropertyId { get; set; }
        public string LanguagePreference { get; set; }
        /// <summary>Null until the user registers one.</summary>
        public string Password { get; set; }
        public bool IsActive { get; set; } = true;
        public int Coupons { get; set; }
        public string ProfileImageFileName { get; set; }
        public string DefaultAreaId { get; set; }
        public int? DefaultNeighbourhoodId { get; set; }
        public string DefaultRoomResourceTypeId { get; set; }
        public string DefaultDeskResourceTypeId { get; set; }
        public string DisplayName => FirstName + " " + LastName;
    }

    public class TeamInfo
    {
        public int TeamId { get; set; }
        public string Name { get; set; }
        public string ColorCode { get; set; }
        public string ManagerAppUserId { get; set; }
        public List<string> Delegates { get; set; }
        public List<string> Members { get; set; }
    }

    public class VisitorInfo
    {
        public string VisitorId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string AddedBy { get; set; }
    }

    public class BookingTypeInfo
    {
        public string BookingTypeId { get; set; }
        public string Name { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public bool ClientMatter { get; set; }
        public bool CodeLookup { get; set; }
    }

    public class LookupList
    {
        public string ListId { get; set; }
        public List<LookupItem> Items { get; set; }
    }

    public class LookupItem
    {
        public string ListItemId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public Dictionary<string, string> Locales { get; set; }
    }

    public class HolidayInfo
    {
        public string WorkingNonWorkingId { get; set; }
        public string PropertyId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }

    public class ClientMatterInfo
    {
        public int Id { get; set; }
        public string ClientNo { get; set; }
        public string ClientName { get; set; }
        public string MatterNo { get; set; }
        public string MatterName { get; set; }
        public string SpareField { get; set; }
    }

    public class CodeLookupInfo
    {
        public int Id { get; set; }
        public string Field1 { get; set; }
        public string Field2 { get; set; }
        public string Field3 { get; set; }
        public string Field4 { get; set; }
    }

    public class Booking
    {
        public string BookingId, ReferenceNumber, Title, Notes, OwnerId, BookerId, BookingTypeId;
        public int Covers;
        public bool Cancelled;
        public List<Item> Items = new();
        public List<JsonObject> Chargebacks = new();
    }

    /// <summary>A booked resource, or an add-on under one (ParentId set).</summary>
    public class Item
    {
        public string BookingItemId, ParentId, ResourceId, Layout, Notes, StatusId;
        public bool IsAddOn, Cancelled;
        public int Quantity = 1, Covers, Setup, Breakdown;
        /// <summary>0 not checked in, 2 checked in, 3 checked out.</summary>
        public int MeetingStatus;
        public decimal Price;
        public DateTime Start, Finish;
        public DateTime? CheckInTime;
        public List<Attendee> Attendees = new();
        public DateTime From => Start.AddMinutes(-Setup);
        public DateTime To => Finish.AddMinutes(Breakdown);
    }

    public record Attendee(string Id, bool IsExternal, bool IsHost);

    /// <summary>A resource held while the user completes a booking; it lapses after HoldMinutes.</summary>
    public class Hold
    {
        public string BookingId, BookingItemId, BusyId, ResourceId;
        public DateTime From, To, LastActivity;
    }

    public class Favourite
    {
        public string UserFavouritesId, UserId, PropertyId, ResourceIds;
        public int FavouriteType, Version = 1;
    }

    public class Store
    {
        public const string DeskSpace = "5315f213-e37f-4951-9ea1-746562dd0251";
        public const string Book = "0809fd93-a06f-4002-885d-35295dbea98a";
        public const string BookAddOn = "c8af34be-e535-42dc-a3e9-2ed10a2acbe1";
        public const string Admin = "ca534f78-1289-4908-9093-bae433f3043c";
        public const string OverrideCutoff = "7e68f1f6-327b-4b91-801a-a02b644d8242";
        public const string OverrideCancel = "1c296959-fbee-4cb6-a837-9005b7e4008c";
        public const string HostRole = "9856830b-ebd3-4f2a-b0eb-561c357f7e37";
        public const string Empty = "00000000-0000-0000-0000-000000000000";

        public Seed S;
        public List<Booking> Bookings = new();
        public List<Hold> Holds = new();
        public List<Favourite> Favourites = new();
        public Dictionary<(string User, DateTime Day), int> DayStatus = new();
        public Dictionary<string, (byte[] Data, string Type)> Images = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>Keys handed out by e-mail: registering a password or resetting one.</summary>
        public Dictionary<string, (string UserId, string Password, bool Reset)> MailKeys = new(StringComparer.OrdinalIgnoreCase);
        int lastReference = 100000, lastChargeback;

        public static Store Load(string path, IEnumerable<KeyValuePair<string, string>> settingOverrides)
        {
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), Json.SeedOptions);
            foreach (var o in settingOverrides.Where(o => o.Value != null))
            {
                seed.Settings[o.Key] = o.Value;
            }
            var store = new Store { S = seed };
            foreach (var image in seed.Images ?? new())
            {
                store.Images[image.Key] = (Encoding.UTF8.GetBytes(image.Value), "image/svg+xml");
            }
            // The placeholder the app asks for a resource without an image: one blank (transparent) pixel.
            store.Images["Resource/noimage.png"] = (Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII="), "image/png");
            return store;
        }

        public static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// <summary>A fixed id for seed rows that have none (settings), so they stay the same between runs.</summary>
        public static string IdOf(string text) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToString();

        public static string NewId() => Guid.NewGuid().ToString();

        public static bool IsEmptyId(string id) => string.IsNullOrWhiteSpace(id) || id == Empty;

        public DateTime Now => DateTime.UtcNow;

        public UserInfo User(string id) => S.Users.FirstOrDefault(u => Same(u.AppUserId, id));

        public UserInfo UserByName(string name) => S.Users.FirstOrDefault(u => !string.IsNullOrEmpty(name) && (Same(u.Username, name) || Same(u.Email, name)));

        public ResourceInfo Resource(string id) => S.Resources.FirstOrDefault(r => Same(r.ResourceId, id));

        public ResourceTypeInfo Type(string id) => S.ResourceTypes.FirstOrDefault(t => Same(t.ResourceTypeId, id));

        public PropertyInfo Property(string id) => S.Properties.FirstOrDefault(p => Same(p.PropertyId, id));

        public AreaInfo Area(string id) => S.Areas.FirstOrDefault(a => Same(a.AreaId, id));

        public RoleInfo Role(string id) => S.Roles.FirstOrDefault(r => Same(r.RoleId, id));

        public BookingTypeInfo BookingType(string idOrName) => S.BookingTypes.FirstOrDefault(t => Same(t.BookingTypeId, idOrName) || Same(t.Name, idOrName));

        public Booking Booking(string id) => Bookings.FirstOrDefault(b => Same(b.BookingId, id));

        public string Setting(string controlId) => S.Settings.TryGetValue(controlId, out var v) ? v : null;

        public bool Can(UserInfo user, string functionality) => user != null && (Role(user.RoleId)?.Functionalities.Any(f => Same(f, functionality)) ?? false);

        /// <summary>The role's highest permission on a resource: 0 none, 1 see, 2 book.</summary>
        public int Permission(string roleId, string resourceId) =>
            Role(roleId)?.ResourceGroups.Where(g => g.Resources.Any(r => r == "*" || Same(r, resourceId))).Select(g => g.Permission).DefaultIfEmpty(0).Max() ?? 0;

        public TimeZoneInfo Zone(string propertyId) => TimeZoneInfo.FindSystemTimeZoneById(Property(propertyId)?.TimeZone ?? "UTC");

        public DateTime ToLocal(DateTime utc, string propertyId) => TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), Zone(propertyId));

        public DateTime ToUtc(DateTime local, string propertyId) => TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), Zone(propertyId));

        public (AddOnCategoryInfo Category, AddOnInfo AddOn) AddOn(string id) =>
            S.AddOnCategories.SelectMany(c => c.SubCategories.SelectMany(s => s.AddOns).Select(a => (c, a))).FirstOrDefault(x => Same(x.a.AddOnId, id));

        public IEnumerable<AddOnCategoryInfo> CategoriesFor(string resourceId) =>
            S.AddOnCategories.Where(c => c.Resources == null || c.Resources.Any(r => Same(r, resourceId)));

        public IEnumerable<Hold> ActiveHolds => Holds.Where(h => h.LastActivity.AddMinutes(S.Company.HoldMinutes) > Now);

        public IEnumerable<(Booking B, Item I)> Live =>
            from b in Bookings where !b.Cancelled from i in b.Items where !i.Cancelled select (b, i);

        /// <summary>The bookings that take up a resource; one checked out before it started takes up no time.</summary>
        public IEnumerable<(Booking B, Item I)> Booked(string resourceId) => Live.Where(x => !x.I.IsAddOn && Same(x.I.ResourceId, resourceId) && x.I.To > x.I.From);

        /// <summary>
        /// Whether a resource is free from..to: no booking (with its set-up and break-down) and no
        /// live hold overlaps, apart from the caller's own item or hold.
        /// </summary>
        public bool IsFree(string resourceId, DateTime from, DateTime to, string ownItemId = null, string ownBookingId = null, string ownBusyId = null) =>
            !Booked(resourceId).Any(x => !Same(x.I.BookingItemId, ownItemId) && x.I.From < to && from < x.I.To)
            && !ActiveHolds.Any(h => Same(h.ResourceId, resourceId) && !(ownBookingId != null && Same(h.BookingId, ownBookingId))
                && !(ownBusyId != null && Same(h.BusyId, ownBusyId)) && h.From < to && from < h.To);

        /// <summary>Add-on units already booked in an overlapping time.</summary>
        public int InUse(string addOnId, DateTime from, DateTime to, string exceptItemId = null) =>
            Live.Where(x => x.I.IsAddOn && Same(x.I.ResourceId, addOnId) && !Same(x.I.BookingItemId, exceptItemId) && x.I.From < to && from < x.I.To).Sum(x => x.I.Quantity);

        /// <summary>
        /// How long a resource stays free from a moment on: until its next booking or hold, at
        /// most to the end of that day at the property.
        /// </summary>
        public DateTime FreeUntil(ResourceInfo r, DateTime from, string exceptItemId = null)
        {
            var endOfDay = ToUtc(ToLocal(from, r.PropertyId).Date.AddDays(1), r.PropertyId);
            var next = Booked(r.ResourceId).Where(x => !Same(x.I.BookingItemId, exceptItemId) && x.I.To > from).Select(x => x.I.From)
                .Concat(ActiveHolds.Where(h => Same(h.ResourceId, r.ResourceId) && h.To > from).Select(h => h.From))
                .Where(t => t < endOfDay).DefaultIfEmpty(endOfDay).Min();
            return next < from ? from : next;
        }

        /// <summary>
        /// Whether the times keep to the resource type's daily window at the property, when the
        /// type has one.
        /// </summary>
        public bool KeepsTimeFrame(ResourceInfo r, DateTime start, DateTime finish)
        {
            var frame = Type(r.ResourceTypeId)?.TimeFrame;
            if (frame == null)
            {
                return true;
            }
            var from = ToLocal(start, r.PropertyId);
            var to = ToLocal(finish, r.PropertyId);
            return to.Date == from.Date && from.TimeOfDay >= TimeSpan.Parse(frame[0]) && to.TimeOfDay <= TimeSpan.Parse(frame[1]);
        }

        public bool Takes(Booking b, Item i, string userId) =>
            Same(b.OwnerId, userId) || Same(b.BookerId, userId) || i.Attendees.Any(a => !a.IsExternal && Same(a.Id, userId));

        public bool MayChange(Booking b, UserInfo user) =>
            user != null && (Same(b.OwnerId, user.AppUserId) || Same(b.BookerId, user.AppUserId) || Can(user, Admin) || Can(user, OverrideCancel));

        public string NextReference() => "ELB" + ++lastReference;

        /// <summary>Stores the chargebacks the app sends with a booking, giving new ones an id.</summary>
        public void SetChargebacks(Booking b, IEnumerable<Body> chargebacks)
        {
            b.Chargebacks = new List<JsonObject>();
            foreach (var c in chargebacks.Where(c => c.Bool("IsDeletedFromDb") != true))
            {
                var o = JsonNode.Parse(c.Element.GetRawText()).AsObject();
                if ((c.Int("Id") ?? -1) <= 0)
                {
                    o["Id"] = ++lastChargeback;
                }
                o["IsNew"] = false;
                o["BookingId"] = b.BookingId;
                b.Chargebacks.Add(o);
            }
        }

        /// <summary>The AppSettings rows for the given keys (all when none): global, per space type, and whether a property overrides them.</summary>
        public IEnumerable<object> AppSettings(ICollection<string> keys, string serverUrl)
        {
            var rows = S.Settings.Select(s => (Space: (string)null, s.Key, s.Value))
                .Concat(S.SpaceTypeSettings.SelectMany(t => t.Value.Select(s => (Space: t.Key, s.Key, s.Value))));
            return rows.Where(r => keys == null || keys.Count == 0 || keys.Any(k => Same(k, r.Key))).Select(r => new
            {
                SettingId = IdOf(r.Key),
                SpaceTypeId = r.Space,
                PropertyId = (string)null,
                Type = r.Space == null ? "Global" : "SpaceType",
                Value = r.Value?.Replace("{ServerUrl}", serverUrl),
                DefaultValue = r.Value?.Replace("{ServerUrl}", serverUrl),
                IsPropertySetting = S.PropertySettings.Values.Any(p => p.ContainsKey(r.Key)),
                SettingType = r.Space == null ? 1 : 2,
                ControlId = r.Key,
                Version = 1,
                ModifiedOn = new DateTime(2024, 1, 1),
                IsNew = false
            });
        }
    }
}
