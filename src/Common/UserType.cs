namespace Common
{
    /// <summary>UserLogin.UserType: 0 takes the menu rights of the user's role, any other those of the user.</summary>
    public static class UserType
    {
        public const int Admin = 0;
        public const int WithRole = 0;
    }
}
namespace Common
{
    public static class UserTypeInfo
    {
        public const int Admin = 0;
    }
}
