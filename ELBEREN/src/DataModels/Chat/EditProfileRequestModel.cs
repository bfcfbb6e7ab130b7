/*
 * Pairs a name string with an image string in settable properties, with no validation.
 */
namespace ELBEREN.DataModels.Chat
{
    public class EditProfileRequestModel
    {
        public string Name { get; set; }
        public string Image { get; set; }
    }
}
