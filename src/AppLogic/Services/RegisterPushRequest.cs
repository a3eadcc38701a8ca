/*
 * The local CMS service accepts it only if Hash equals PasswordHash of Device, PushToken, App,
 * AppId and BranchId concatenated.
 */
namespace MobileCMS_DTO.Objects
{
    public class RegisterPushRequest
    {
        public int AppId { get; set; }
        public string PushToken { get; set; }
        public string Device { get; set; }
        public int BranchId { get; set; }
        public string App { get; set; }
        public string Hash { get; set; }
    }
}
